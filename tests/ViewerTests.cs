/*
 * Checks the viewer's display against sample BLOB 1001 (type 2, three sides) and BLOB 1002 (type
 * 255, with its side count taken from the container). State is read through private fields,
 * through the harness and reflection, and window widths through Mono's internal Hwnd type. The
 * image viewer's private mouse handlers are called directly to simulate dragging a zoom region.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
            // The first side is portrait, 425 by 550.
            Assert.Equal(425, display.ImageWidth);
            Assert.Equal(550, display.ImageHeight);
            // An empty Messages list means no message box or dialog opened while loading.
            Assert.Empty(h.Messages);
        }
    }

    [Fact]
    public void SettingsThatDoNotParseKeepTheirDefaults()
    {
        using (var h = new ViewerHarness())
        {
            // "yes" is not a boolean and "12.5" is not a whole number; the assertions expect the
            // mail button enabled and a font size of 20.
            h.Setting("EmailEnabled", "yes");
            h.Setting("AnnotationsFontSize", "12.5");
            h.Open("1001", "2", "3");
            Assert.True(h.Field<ToolStripItem>("tbbtnMailSplit").Enabled);
            Assert.Equal(20, h.Field<DbWebQCommon.DbIniSettings>("m_dbinisettings").AnnotationsFontSize);
        }
    }

    [Fact]
    public void NextAndLastReachLastSideAndDisableThemselves()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            h.Click("tbbtnNext");
            // m_pagepos counts from 1, so one Next from side 1 gives 2.
            Assert.Equal(2, h.Field<int>("m_pagepos"));
            Assert.True(h.Field<System.Windows.Forms.ToolStripButton>("tbbtnPrevious").Enabled);
            h.Click("tbbtnLast");
            Assert.Equal(3, h.Field<int>("m_pagepos"));
            // Side 3 is the landscape one, 550 wide.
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
            // A side count of "0" leaves the count to the container, which gives 3.
            h.Open("1002", "255", "0");
            Assert.Equal(3, h.Field<int>("m_numsides"));
            h.Click("tbbtnFrontBack");
            Assert.Equal(2, h.Field<int>("m_pagepos"));
            // The back side is 400 wide.
            Assert.Equal(400, h.Field<uctlImageViewer>("dbBlobDisplay1").ImageWidth);
            h.Click("tbbtnNext");
            Assert.Equal(uctlImageViewer.RotationEnums.ROTATE_RIGHT, h.Field<uctlImageViewer>("dbBlobDisplay1").Rotation);
            // Duplex shows the front and the back side by side again after a sheet with no back.
            h.Click("tbbtnFirst");
            h.Click("tbbtnViewDuplex");
            h.Click("tbbtnNext");
            h.Click("tbbtnPrevious");
            // Each display should get half of the panel, for example 490 and 490 for a 980-pixel
            // panel.
            int half = h.Field<SplitContainer>("splitContainer1").Panel1.Width / 2;
            Assert.Equal(new[] { half, half }, new[] { "dbBlobDisplay1", "dbBlobDisplay2" }.Select(name => WindowWidth(h.Field<uctlImageViewer>(name))));
        }
    }

    // The width of the control's window as mono's X11 driver holds it, not the managed bounds.
    static int WindowWidth(Control control)
    {
        // Hwnd is internal to Mono's System.Windows.Forms; ObjectFromHandle looks up the record
        // for a window handle.
        Type hwnd = typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd");
        return (int)hwnd.GetProperty("Width").GetValue(hwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] { control.Handle }), null);
    }

    [Fact]
    public void ZoomAndRotateButtonsChangeTheScaleAndTurnTheImage()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            var display = h.Field<uctlImageViewer>("dbBlobDisplay1");
            Func<float> scale = () => (float)typeof(uctlImageViewer).GetField("m_fscale", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(display);
            Size client = ((Control)typeof(uctlImageViewer).GetField("picViewer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(display)).ClientSize;
            // Fit-page takes the smaller ratio; for a 800 by 600 client it is min(1.882, 1.091) =
            // 1.091.
            float fit = Math.Min(client.Width / 425f, client.Height / 550f);
            Assert.Equal(fit, scale(), 3);
            var steps = new[] { "tbbtnZoomIn", "tbbtnZoomOut", "tbbtnZoom100", "tbbtnFitWidth", "tbbtnFitPage" };
            // ZoomIn multiplies by 1.25 and ZoomOut divides it back; Zoom100 gives 1; FitWidth
            // uses the width ratio alone; FitPage returns to fit.
            float[] expected = { fit * 1.25f, fit, 1, client.Width / 425f, fit };
            for (int i = 0; i < steps.Length; i++)
            {
                h.Click(steps[i]);
                Assert.Equal(expected[i], scale(), 2);
            }
            h.Click("tbbtnRotateRight");
            Assert.Equal(uctlImageViewer.RotationEnums.ROTATE_RIGHT, display.Rotation);
            // Turned right, width and height swap, so the fit ratio uses 550 across and 425 down.
            Assert.Equal(Math.Min(client.Width / 550f, client.Height / 425f), scale(), 3);
            // The view covers the client area at that scale.
            float view = (int)typeof(uctlImageViewer).GetField("m_printervprtwidth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(display);
            // The width is allowed two units either way for rounding.
            Assert.InRange(view, client.Width / scale() - 2, client.Width / scale() + 2);
            h.Click("tbbtnRotateLeft");
            Assert.Equal(fit, scale(), 3);
            // A region dragged in zoom mode fills the view.
            foreach (string handler in new[] { "MouseDown", "MouseMove", "MouseUp" })
                typeof(uctlImageViewer).GetMethod("picViewer1_" + handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(display,
                    new object[] { display, new MouseEventArgs(MouseButtons.Left, 1, handler == "MouseDown" ? 10 : 10 + client.Height / 4, handler == "MouseDown" ? 10 : 10 + client.Height / 4, 0) });
            // The drag runs from (10, 10) to a square a quarter of the client height per side, so
            // the scale grows about fourfold; for a 600-high client that is 150 pixels.
            Assert.InRange(scale(), fit * 3.8f, fit * 4.2f);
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
            // "SIDValue=" splits at the first '=' and gives the SID an empty value.
            h.Open("1001", "2", "3", "SIDValue=");
            Assert.Contains(h.Messages, m => m.Contains("SID parameter is missing"));
        }
    }
}
