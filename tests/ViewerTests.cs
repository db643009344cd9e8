using DbImageViewer;
using Xunit;

public class ViewerTests
{
    [Fact]
    public void ShowsFirstSideOfTiffDocument()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            var display = h.Field<uctlImageViewer>("dbBlobDisplay1");
            Assert.Equal(425, display.ImageWidth);
            Assert.Equal(550, display.ImageHeight);
            Assert.Empty(h.Messages);
        }
    }

    [Fact]
    public void NextAndLastReachLastSideAndDisableThemselves()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            h.Click("tbbtnNext");
            Assert.Equal(2, h.Field<int>("m_pagepos"));
            Assert.True(h.Field<System.Windows.Forms.ToolStripButton>("tbbtnPrevious").Enabled);
            h.Click("tbbtnLast");
            Assert.Equal(3, h.Field<int>("m_pagepos"));
            Assert.Equal(550, h.Field<uctlImageViewer>("dbBlobDisplay1").ImageWidth);
            Assert.False(h.Field<System.Windows.Forms.ToolStripButton>("tbbtnNext").Enabled);
            Assert.False(h.Field<System.Windows.Forms.ToolStripButton>("tbbtnLast").Enabled);
        }
    }

    [Fact]
    public void ContainerBackSideShowsOnFrontBackAndPagesKeepTheirRotation()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1002", "255", "0");
            Assert.Equal(3, h.Field<int>("m_numsides"));
            h.Click("tbbtnFrontBack");
            Assert.Equal(2, h.Field<int>("m_pagepos"));
            Assert.Equal(400, h.Field<uctlImageViewer>("dbBlobDisplay1").ImageWidth);
            h.Click("tbbtnNext");
            Assert.Equal(uctlImageViewer.RotationEnums.ROTATE_RIGHT, h.Field<uctlImageViewer>("dbBlobDisplay1").Rotation);
        }
    }

    [Fact]
    public void UnknownBlobTakesTheErrorPath()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("9999", "2", "1");
            Assert.Contains(h.Messages, m => m.Contains("BLOB 9999 not found"));
        }
    }

    [Fact]
    public void MissingParameterIsShown()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3", "SIDValue=");
            Assert.Contains(h.Messages, m => m.Contains("SID parameter is missing"));
        }
    }
}
