/*
 * Loads a two-page TIFF straight into uctlImageViewer on a shown form and checks that page count
 * and dimensions follow PageIdx. MultiPage is set before loading, and RefreshImage is called after
 * changing PageIdx before the new page's size is read.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DbImageViewer;
using Xunit;

public class ImageViewerTests
{
    [Fact]
    public void ShowsFirstPageOfTwoPageTiffAndTheSecondAfterAPageChange()
    {
        using (new ViewerHarness())
        using (var form = new Form())
        {
            var viewer = new uctlImageViewer();
            form.Controls.Add(viewer);
            form.Show();
            viewer.MultiPage = true;
            Assert.True(viewer.LoadBitmapFromStream(TestData.Tiff(new Size(120, 80), new Size(60, 90))));
            Assert.Equal(2, viewer.PagesCount);
            Assert.Equal(new Size(120, 80), new Size(viewer.ImageWidth, viewer.ImageHeight));
            viewer.PageIdx = 1;
            Assert.True(viewer.RefreshImage());
            Assert.Equal(new Size(60, 90), new Size(viewer.ImageWidth, viewer.ImageHeight));
        }
    }
}
