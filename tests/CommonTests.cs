/*
 * Checks stand-alone helpers: how Common classifies blob type codes as containers, viewers and
 * valid types, how a colour bitmap converts to bitonal, and the error a document list gives for a
 * path it cannot open.
 */
using System.Drawing;
using DbArchiveLib;
using Xunit;

public class CommonTests
{
    /// <summary>
    /// Bare codes are included: 2 is valid but neither a container nor given a viewer, and 1000 is
    /// valid and gets the generic viewer.
    /// </summary>
    [Theory]
    [InlineData(DbArchiveIF.TIFF, true, 0)]
    [InlineData(DbArchiveIF.TTIFF, true, 0)]
    [InlineData(DbArchiveIF.CTIFF, true, 0)]
    [InlineData(DbArchiveIF.TJPEG, true, 0)]
    [InlineData(2, false, 0)]
    [InlineData(DbArchiveIF.JPEG, false, 0)]
    [InlineData(DbArchiveIF.PDF, false, (int)DbArchiveIF.BlobViewers.VIEWER_GENERIC)]
    [InlineData(DbArchiveIF.HTML, false, (int)DbArchiveIF.BlobViewers.VIEWER_GENERIC)]
    [InlineData(1000, false, (int)DbArchiveIF.BlobViewers.VIEWER_GENERIC)]
    [InlineData(DbArchiveIF.TEXT, false, (int)DbArchiveIF.BlobViewers.VIEWER_TEXT)]
    public void ClassifiesBlobTypes(int type, bool container, int viewer)
    {
        Assert.Equal(container, Common.BLOBIsContainer(type));
        Assert.Equal(viewer, Common.BLOBViewer(type));
        Assert.True(Common.BLOBValid(type));
    }

    [Fact]
    public void UnknownTypeIsNotValid()
    {
        Assert.False(Common.BLOBValid(500));
    }

    [Fact]
    public void BitonalConversionWeighsRedGreenAndBlue()
    {
        using (var colour = new Bitmap(2, 1))
        {
            // This yellow averages 133, above a 128 midpoint, yet it is expected black beside
            // white, so the conversion is not a plain average of the channels.
            colour.SetPixel(0, 0, Color.FromArgb(200, 200, 0));
            colour.SetPixel(1, 0, Color.White);
            using (Bitmap bitonal = new DbWebQCommon.ImageProcessor().ConvertToBitonal(colour))
                Assert.Equal(new[] { Color.Black.ToArgb(), Color.White.ToArgb() }, new[] { bitonal.GetPixel(0, 0).ToArgb(), bitonal.GetPixel(1, 0).ToArgb() });
        }
    }

    [Fact]
    public void DocumentListFileThatCannotBeOpenedIsReportedAsAnError()
    {
        string err = "";
        // An empty path cannot be opened; LoadPages returns false and err starts with "dl read. ".
        Assert.False(new V1DocumentList.DListBase().LoadPages("", ref err));
        Assert.StartsWith("dl read. ", err);
    }
}
