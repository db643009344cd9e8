/*
 * Starts the viewer with a multi-document selection instead of a single blob. Selection builds the
 * startup lines: a command, one tag name and semicolon-separated tag values. Mail and fax exports
 * are checked through the files left in an outbox from NewOutbox. Printing goes through a preview
 * controller that counts pages, and an unknown document shows up in the harness's recorded
 * messages.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ExportTests
{
    static string[] Selection(string command, string values)
    {
        // Blob value and type are left empty, so documents are found by their ACCOUNT values.
        return new[] { "DbQCmdValue=" + command, "TagNames=ACCOUNT", "TagValues=" + values, "BLOBValue=", "BLOBTypeValue=" };
    }

    [Fact]
    public void TwoDocumentsEndInOneMailWithBothDocumentsAttachments()
    {
        string outbox = ViewerHarness.NewOutbox("DBMAPI_OUTBOX");
        using (var h = new ViewerHarness())
        {
            // A tag value with a reserved character reaches the server as it is.
            File.WriteAllText(Path.Combine(h.Data, "blobs/1001.tags"), "INVOICES\nACCOUNT:A&100\nINVOICE:5001\n");
            h.Open("", "", "", Selection("MULTIEMAIL", "A&100;A200"));
            // There is one TIFF per document, named by blob id, and the names are sorted before
            // comparing.
            Assert.Equal(new[] { "1001.tif", "1002.tif" }, ViewerHarness.Sent(outbox, "*.tif").Select(Path.GetFileName).OrderBy(n => n));
            Assert.Single(ViewerHarness.Sent(outbox, "message.txt"));
        }
    }

    [Fact]
    public void TwoDocumentsEndInOneFaxRequestWithAllPagesInOrder()
    {
        string outbox = ViewerHarness.NewOutbox("DBFAX_OUTBOX");
        ViewerHarness.UseFaxProgram();
        using (var h = new ViewerHarness())
        {
            h.Open("", "", "", Selection("MULTIFAX", "A100;A200"));
            string request = File.ReadAllText(ViewerHarness.Sent(outbox, "request.txt").Single());
            string tiff = ViewerHarness.Sent(outbox, "*.tif").Single();
            using (var image = System.Drawing.Image.FromFile(tiff))
            {
                // 1001's three sides, then 1002's front, back and rotated second sheet.
                var widths = Enumerable.Range(0, 6).Select(i => { image.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, i); return image.Width; });
                // The widths 425, 425, 550 are 1001's sides and 425, 400, 550 are 1002's, all
                // frames of one TIFF in selection order.
                Assert.Equal(new[] { 425, 425, 550, 425, 400, 550 }, widths);
            }
            Assert.Contains("+", request);
        }
    }

    [Fact]
    public void AnyOtherCommandPrintsEverySideOfEveryDocument()
    {
        using (var h = new ViewerHarness())
        {
            var preview = new PreviewPrintController();
            // Replaces the private print document's controller with a preview controller before
            // the viewer runs the command, so pages are recorded instead of printed.
            h.Before = viewer => ((PrintDocument)typeof(DbWebQViewer.uctlViewer).GetField("m_printhandler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(viewer)).PrintController = preview;
            h.Answer = form =>
            {
                // Any dialog with an OK button, found at any nesting depth, is answered by
                // clicking it.
                var button = AllButtons(form).FirstOrDefault(b => b.Text == "OK");
                if (button == null) return false;
                button.PerformClick();
                return true;
            };
            h.Open("", "", "", Selection("MULTIPRINT", "A100;A200"));
            // Six pages means three sides from each of the two documents.
            Assert.Equal(6, preview.GetPreviewPageInfo().Length);
        }
    }

    /// <summary>
    /// Depth-first walk that yields each Button before the buttons nested inside it.
    /// </summary>
    static System.Collections.Generic.IEnumerable<Button> AllButtons(Control control)
    {
        foreach (Control child in control.Controls)
        {
            if (child is Button) yield return (Button)child;
            foreach (Button button in AllButtons(child)) yield return button;
        }
    }

    [Fact]
    public void UnknownDocumentStopsTheExportWithItsError()
    {
        string outbox = ViewerHarness.NewOutbox("DBMAPI_OUTBOX");
        using (var h = new ViewerHarness())
        {
            h.Open("", "", "", Selection("MULTIEMAIL", "A100;A999"));
            Assert.Contains(h.Messages, m => m.Contains("no INVOICES document has ACCOUNT A999"));
            // No message.txt means the export stopped before anything was mailed.
            Assert.Empty(ViewerHarness.Sent(outbox, "message.txt"));
        }
    }
}
