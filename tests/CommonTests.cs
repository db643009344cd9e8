using DbArchiveLib;
using Xunit;

public class CommonTests
{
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
}
