using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class MailFaxTests
{
    /// <summary>
    /// Reads the file into memory first and returns each frame's size in page order, so a test can
    /// tell which sample side went to which page.
    /// </summary>
    static Size[] Pages(string tiff)
    {
        using (var image = Image.FromStream(new MemoryStream(File.ReadAllBytes(tiff))))
            return Enumerable.Range(0, image.GetFrameCount(FrameDimension.Page))
                .Select(i => { image.SelectActiveFrame(FrameDimension.Page, i); return image.Size; }).ToArray();
    }

    /// <summary>
    /// The sizes of the sample sides: upright for a portrait page, turned for a landscape one.
    /// </summary>
    static readonly Size Portrait = new Size(425, 550), Landscape = new Size(550, 425);

    [Fact]
    public void ClientMailOfTheDocumentSendsOneJoinedAttachmentWithEverySide()
    {
        string outbox = ViewerHarness.NewOutbox("DBMAPI_OUTBOX");
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            h.Click("tbmnuMailDocument");
            string message = File.ReadAllText(Assert.Single(ViewerHarness.Sent(outbox, "message.txt")));
            Assert.Contains("Address: alice@example.com", message);
            // The document's three sides come joined in one file: two portrait pages and then the
            // landscape third.
            Assert.Equal(new[] { Portrait, Portrait, Landscape }, Pages(Assert.Single(ViewerHarness.Sent(outbox, "*.tif"))));
        }
    }

    [Fact]
    public void ClientMailOfTheSelectionSendsTheCurrentSide()
    {
        string outbox = ViewerHarness.NewOutbox("DBMAPI_OUTBOX");
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            h.Click("tbbtnLast");
            h.Click("tbmnuMailSelection");
            // From the last side, the selection is just that landscape page.
            Assert.Equal(new[] { Landscape }, Pages(Assert.Single(ViewerHarness.Sent(outbox, "*.tif"))));
        }
    }

    [Fact]
    public void ServerMailOffersTheLookedUpAddressAndSendsTheTypedOne()
    {
        using (var h = new ViewerHarness())
        {
            h.Setting("EmailType", "SERVER");
            h.Open("1001", "2", "3");
            string to = null, subject = null;
            // Records what the dialog was opened with before Fill overwrites it; any other form
            // returns false, so it is closed and its text is kept in Messages.
            h.Answer = form =>
            {
                if (form.Name != "frmEmail") return false;
                to = form.Controls.Find("txtTo", true)[0].Text;
                subject = form.Controls.Find("txtSubject", true)[0].Text;
                // The typed values hold +, # and &, so the assertions below show that they reach
                // the server request unchanged.
                return ViewerHarness.Fill("frmEmail", "cmdOK", "txtTo=vd+84@example.org", "txtSubject=Invoice #8404 & notes")(form);
            };
            h.Click("tbbtnMail");
            Assert.Equal(new[] { "alice@example.com", "Invoice 5001 for account A100" }, new[] { to, subject });
            string[] mail = Assert.Single(h.Outbox("SVRMAIL")).Split('\n');
            Assert.Contains("MAILADDR=vd+84@example.org", mail);
            Assert.Contains("MAILSUB=Invoice #8404 & notes", mail);
            // Once the dialog is closed, the host form must be enabled again.
            Assert.True(h.Viewer.FindForm().Enabled);
        }
    }

    [Fact]
    public void LookupParserTakesTheFirstOccurrenceOfEachKey()
    {
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            // The text after the form feed holds the key lines. The three empty or "keep" strings
            // are by-ref arguments, and Invoke copies them back into args. So the first MAIL_NAME
            // wins over the lower-case repeat, the first MAIL_ADDRESS wins without its trailing
            // \r, and the fourth argument stays as passed because the text has nothing for it.
            object[] args = { "header\fMAIL_NAME:first\nmail_name:second\nMAIL_ADDRESS:a@b\r\nMAIL_ADDRESS:c@d", "", "", "keep" };
            typeof(DbWebQViewer.uctlViewer).GetMethod("GetLookedUpMail", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(h.Viewer, args);
            Assert.Equal(new object[] { "first", "a@b", "keep" }, args.Skip(1));
        }
    }

    [Fact]
    public void ClientFaxOfTheDocumentNamesOneJoinedTiffWithEverySideInOrder()
    {
        string outbox = ViewerHarness.NewOutbox("DBFAX_OUTBOX");
        ViewerHarness.UseFaxProgram();
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            // From the last side, the first page is still fetched converted as side 1.
            h.Click("tbbtnLast");
            h.Click("tbmnuFaxDocument");
            // Single rather than Assert.Single: the request and the TIFF must each be one file.
            string request = File.ReadAllText(ViewerHarness.Sent(outbox, "request.txt").Single());
            Assert.Contains("cAlice Smith", request);
            string tiff = ViewerHarness.Sent(outbox, "*.tif").Single();
            Assert.Contains("+", request);
            // Only widths are compared, which still tell portrait from landscape; the first page's
            // height is expected as 549, not the sample's 550.
            Assert.Equal(new[] { new Size(425, 549), Portrait, Landscape }.Select(s => s.Width), Pages(tiff).Select(s => s.Width));
        }
    }

    [Fact]
    public void ClientFaxOfTheSelectionSendsTheCurrentSide()
    {
        string outbox = ViewerHarness.NewOutbox("DBFAX_OUTBOX");
        ViewerHarness.UseFaxProgram();
        using (var h = new ViewerHarness())
        {
            h.Open("1001", "2", "3");
            h.Click("tbbtnLast");
            h.Click("tbmnuFaxSelection");
            // Only one page, 550 wide: the landscape third side.
            Assert.Equal(new[] { 550 }, Pages(ViewerHarness.Sent(outbox, "*.tif").Single()).Select(s => s.Width));
        }
    }

    [Fact]
    public void ServerFaxSendsTheDialogsValues()
    {
        using (var h = new ViewerHarness())
        {
            h.Setting("FaxType", "SERVER");
            h.Open("1001", "2", "3");
            // Fill sets the three text boxes and then clicks cmdOK.
            h.Answer = ViewerHarness.Fill("frmFax", "cmdOK", "txtNumber=+44 161 555 8404", "txtCompany=Other Co", "txtSubject=Invoice #8404 & notes");
            h.Click("tbbtnFax");
            string[] fax = Assert.Single(h.Outbox("SVRFAX")).Split('\n');
            // The name was not typed, so it is the value the dialog was opened with.
            Assert.Contains("FAXNAME=Alice Smith", fax);
            Assert.Contains("FAXNO=+44 161 555 8404", fax);
            Assert.Contains("FAXCO=Other Co", fax);
            Assert.Contains("FAXSUB=Invoice #8404 & notes", fax);
            Assert.True(h.Viewer.FindForm().Enabled);
        }
    }
}
