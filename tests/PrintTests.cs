/*
 * Tests DbPrintHandler and the viewer's server print path. Queued image sides are printed through
 * a preview controller and checked by pixel colour. Text and annotation pages are printed to a
 * file, converted with ps2pdf and read back with pdftotext, so only words that land on the page
 * are counted. Server print goes through frmPrint to the SVRPRINT outbox. The options dialog's
 * print-annotations choice is read back and then reset in the registry.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DbPrint;
using Xunit;

public class PrintTests
{
    // The pages a print job renders, kept as images instead of going to a printer.
    static Bitmap[] Render(PrintDocument document)
    {
        // The preview controller keeps each page as an image rather than sending it on.
        var preview = new PreviewPrintController();
        document.PrintController = preview;
        document.Print();
        // Copies each page image into a Bitmap so its pixels can be read.
        return preview.GetPreviewPageInfo().Select(p => new Bitmap(p.Image)).ToArray();
    }

    static Color Middle(Bitmap page)
    {
        // One pixel, centred across and a third of the way down, stands for the colour of the
        // page.
        return page.GetPixel(page.Width / 2, page.Height / 3);
    }

    [Fact]
    public void PrintHandlerPrintsTheQueuedSidesInOrder()
    {
        using (var h = new ViewerHarness())
        {
            // TiffFile paints page i with red 10 * i, so side 1 has red 0 and side 3 has red 20.
            TestData.TiffFile(Path.Combine(h.Data, "blobs/2001.tif"), new Size(60, 80), new Size(60, 80), new Size(60, 80));
            var handler = new DbPrintHandler();
            // The sides are queued 3 then 1, so the expected reds 20 then 0 show the queue order
            // is kept, not the side order.
            foreach (int side in new[] { 3, 1 })
                handler.AddURLRef(h.Host + "/dbwebq?DbQCMD=GETBLOBCACHE&BLOB=2001&PAGEIDX=" + side, (int)DbPrintType.MULTIPAGETIFF);
            Bitmap[] pages = Render(handler);
            Assert.Equal(2, pages.Length);
            Assert.Equal(20, Middle(pages[0]).R);
            Assert.Equal(0, Middle(pages[1]).R);
        }
    }

    [Fact]
    public void TextAndAnnotationPagesPrintEveryLineWithinThePrintersPage()
    {
        using (var h = new ViewerHarness())
        {
            string words = string.Join(" ", Enumerable.Repeat("word", 40));
            File.WriteAllLines(Path.Combine(h.Data, "blobs/2003.txt"), Enumerable.Range(1, 121).Select(i => "LINE" + i + (i == 60 ? " " + words + " END" : "")));
            var handler = new DbPrintHandler();
            handler.AddURLRef(h.Host + "/dbwebq?DbQCMD=GETBLOBCACHE&BLOB=2003&PAGEIDX=1", (int)DbPrintType.TEXT);
            // A local text file that can't be opened prints nothing, not the text before it.
            handler.AddPrintRef(Path.Combine(h.Data, "nosuch.txt"), (int)DbPrintType.TEXT);
            // An annotation whose 40 words must also wrap; it ends with the user name and page
            // number.
            handler.AddStringPrintDirect("Index:1, Type:Note, Text:" + words + ", User name:tester, Page no:2");
            // The printer's own graphics, written to a file; what lies off the page is not in its text.
            string file = Path.GetTempFileName();
            handler.PrinterSettings.PrintToFile = true;
            handler.PrinterSettings.PrintFileName = file;
            handler.PrintController = new StandardPrintController();
            handler.Print();
            Process.Start("ps2pdf", file + " " + file + ".pdf").WaitForExit();
            var text = Process.Start(new ProcessStartInfo("pdftotext", "-layout " + file + ".pdf -") { UseShellExecute = false, RedirectStandardOutput = true });
            // Splits the extracted text into words on spaces, newlines and form feeds.
            string[] printed = text.StandardOutput.ReadToEnd().Split(new[] { ' ', '\n', '\f' }, StringSplitOptions.RemoveEmptyEntries);
            File.Delete(file);
            File.Delete(file + ".pdf");
            // Every line appears exactly once and in order, so none is lost or repeated at a page
            // break.
            Assert.Equal(Enumerable.Range(1, 121).Select(i => "LINE" + i), printed.Where(w => w.StartsWith("LINE")));
            Assert.Equal(80, printed.Count(w => w.Contains("word")));
            // ":t" matches only "name:tester,", so the ends of both the wrapped text line and the
            // annotation were printed.
            Assert.Equal(new[] { "END", "name:tester,", "no:2" }, printed.Where(w => w == "END" || w.Contains(":t") || w == "no:2"));
        }
    }

    [Fact]
    public void ServerPrintSendsThePrinterTheDialogReturned()
    {
        using (var h = new ViewerHarness())
        {
            h.Setting("PrintImageType", "SERVER");
            h.Open("1001", "2", "3");
            // A cancelled dialog must send nothing.
            h.Answer = ViewerHarness.Fill("frmPrint", "cmdCancel");
            h.Click("tbbtnPrint");
            Assert.Empty(h.Outbox("SVRPRINT"));
            // A UNC-style printer name with a # must arrive unchanged.
            h.Answer = ViewerHarness.Fill("frmPrint", "cmdOK", "txtPrinter=\\\\srv\\Floor #2");
            h.Click("tbbtnPrint");
            Assert.Contains("PRNSVR=\\\\srv\\Floor #2", Assert.Single(h.Outbox("SVRPRINT")).Split('\n'));
            Assert.True(h.Viewer.FindForm().Enabled);
        }
    }

    [Fact]
    public void OptionsPrintAnnotationsChoiceIsReadBack()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            try
            {
                // Fill checks chkAnnotPrint and then clicks btnOK.
                h.Answer = ViewerHarness.Fill("frmOptions", "btnOK", "chkAnnotPrint=true");
                h.Click("tbbtnOptions");
                Assert.True(h.Field<bool>("m_gbPrintAnnotations"));
                Assert.True(h.Viewer.FindForm().Enabled);
            }
            finally
            {
                // The choice is stored per user in the registry, so it is put back for the tests
                // that follow.
                QuaneRo.RegEdit.SaveSetting("HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\DbWebQ\\Settings", "PrintAnnotations", "False");
            }
        }
    }
}
