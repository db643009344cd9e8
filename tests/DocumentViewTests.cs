/*
 * Opens documents of different kinds through ViewerHarness and checks which display control and
 * toolbar buttons the viewer picks. Text goes to a rich text box with Find, HTML to a browser, and
 * PDF to the PDF control through a temporary file. The find test answers frmFind from h.Answer: it
 * clicks Find Next twice, then clears the text and clicks once more.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class DocumentViewTests
{
    [Fact]
    public void TextDocumentShowsInRichTextViewWithFindText()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1003", "3", "1");
            var text = h.Field<RichTextBox>("rtxtBlobDisplay");
            Assert.Contains("Balance due", text.Text);
            // For the text document Next is hidden and Find is shown.
            Assert.False(h.Field<ToolStripButton>("tbbtnNext").Visible);
            Assert.True(h.Field<ToolStripButton>("tbbtnFindText").Visible);
        }
    }

    [Fact]
    public void FindNextSelectsEachMatchInTurnAndAnEmptyTextIsNotFound()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1003", "3", "1");
            var text = h.Field<RichTextBox>("rtxtBlobDisplay");
            var starts = new System.Collections.Generic.List<int>();
            h.Answer = form =>
            {
                if (form.Name != "frmFind") return false;
                form.Controls.Find("txtFind", true)[0].Text = "invoice";
                var next = (Button)form.Controls.Find("btnFindNext", true)[0];
                next.PerformClick();
                // SelectionStart after each click records where that match was selected.
                starts.Add(text.SelectionStart);
                next.PerformClick();
                starts.Add(text.SelectionStart);
                form.Controls.Find("txtFind", true)[0].Text = "";
                // Clicked once this answer returns, so that its message is answered in turn.
                form.BeginInvoke((Action)next.PerformClick);
                return true;
            };
            h.Click("tbbtnFindText");
            // The text holds "Invoice" while the search is for "invoice", so the search ignores
            // case, and the second match is found from first + 1 onward.
            int first = text.Text.IndexOf("Invoice");
            Assert.Equal(new[] { first, text.Text.IndexOf("Invoice", first + 1) }, starts);
            Assert.Contains(h.Messages, m => m.Contains("The search text was not found."));
        }
    }

    [Fact]
    public void HtmlDocumentGoesToTheBrowserView()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1004", "9", "1");
            Assert.NotNull(h.Field<WebBrowser>("wbBlobDisplay1"));
            Assert.False(h.Field<ToolStripButton>("tbbtnFindText").Visible);
            // The image control is not created for HTML, so its field stays null.
            Assert.Null(h.Field<DbImageViewer.uctlImageViewer>("dbBlobDisplay1"));
        }
    }

    [Fact]
    public void PdfDocumentGoesToThePdfControlThroughATempFile()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1005", "8", "1");
            var pdf = h.Field<AxAcroPDFLib.AxAcroPDF>("pdfBlobDisplay");
            // pdf.Text is read as a file path, and that file's bytes must match the stored PDF.
            Assert.Equal(File.ReadAllBytes(Path.Combine(h.Data, "blobs/1005.pdf")), File.ReadAllBytes(pdf.Text));
            Assert.Empty(h.Messages);
        }
    }
}
