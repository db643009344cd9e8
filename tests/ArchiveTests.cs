/*
 * Exercises DbArchiveLib's logon, document type, deposit, validation, lookup and retrieval calls
 * through DbDeposit and DbQuery. Each test instance copies the sample store into its own
 * GUID-named folder, points DBCSARCHIVE_STORE at it and logs on in the constructor. As a result,
 * the first deposit in a test becomes blob 1 whatever other tests stored. Dispose logs off,
 * disconnects and deletes the copy. Stored maps a blob file name into the copy's blobs folder,
 * where deposits are compared byte for byte with the samples.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DbArchiveLib;
using Xunit;

// DbArchiveLib's jobs as a caller runs them, against the archive client stand-in on a temporary
// copy of the sample store.
public class ArchiveTests : IDisposable
{
    /// <summary>
    /// A fresh GUID per test instance keeps tests from sharing or reusing a store folder.
    /// </summary>
    readonly string m_store = Path.Combine(Path.GetTempPath(), "dbcs-test-" + Guid.NewGuid().ToString("N"));
    readonly string m_samples;
    readonly DbDeposit m_archive = new DbDeposit();
    readonly int m_sid;

    public ArchiveTests()
    {
        // The relative path climbs from the test assembly's output folder to the sample store in
        // the source tree. Only the copy is modified.
        Copy(Path.Combine(Path.GetDirectoryName(typeof(ArchiveTests).Assembly.Location), "../../../stubs/dbcsarchive/store"), m_store);
        // The variable is set before RemoteConnect, so anything that reads it while connecting
        // sees this copy.
        Environment.SetEnvironmentVariable("DBCSARCHIVE_STORE", m_store);
        m_samples = m_store + "/samples\\";
        int fail = 0;
        m_archive.RemoteConnect("localhost", 4000);
        // The returned SID is reused by the DbQuery calls below; zero means the logon failed, and
        // fail receives the reason code.
        m_sid = m_archive.RemoteLogOn("admin", "secret", ref fail);
        // Loads the document types once; DocumentTypes and SelectDocumentType in the tests rely on
        // this call having run.
        m_archive.RemoteGetDocumentTypes();
    }

    /// <summary>
    /// Recursive copy that does files first, then each subfolder into a same-named folder under the
    /// target. File.Copy without overwrite throws on an existing file, which the new GUID folder
    /// rules out.
    /// </summary>
    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    public void Dispose()
    {
        // Logoff uses the connection, so it comes before the disconnect. The store is deleted
        // last, recursively.
        m_archive.RemoteLogOff(m_archive.Connection);
        m_archive.RemoteDisconnect();
        Directory.Delete(m_store, true);
    }

    string Stored(string name)
    {
        return Path.Combine(m_store, "blobs", name);
    }

    [Fact]
    public void LogonSucceedsAndAWrongPasswordFailsWithItsReason()
    {
        Assert.NotEqual(0, m_sid);
        var other = new DbDeposit();
        int fail = 0;
        other.RemoteConnect("localhost", 4000);
        // A wrong password returns SID 0 and sets fail to LC_INVALID_USERNAME, with the reason
        // text left in LastLogonErr.
        Assert.Equal(0, other.RemoteLogOn("admin", "wrong", ref fail));
        Assert.Equal((int)DbArchiveIF.LogonCodes.LC_INVALID_USERNAME, fail);
        Assert.Equal("1 Invalid user name password combination", other.LastLogonErr);
        // A SID from another connection stays valid.
        Assert.True(other.RemoteSetLogonToken(other.Connection, m_sid) > 0);
        other.RemoteDisconnect();
    }

    [Fact]
    public void DocumentTypesFieldsAndLinksComeBackAsDefined()
    {
        Assert.Equal(new[] { "INVOICES", "STATEMENTS" }, m_archive.DocumentTypes.Select(t => t.Name));
        // A lowercase name still selects INVOICES, as its display name below shows, so the lookup
        // ignores case.
        DocumentType invoices = m_archive.SelectDocumentType("invoices");
        // Links are loaded by a separate call, which is needed before Links is read.
        invoices.RemoteGetLinks();
        Assert.Equal("Supplier invoices", invoices.DisplayName);
        Assert.Equal(new[] { "ACCOUNT", "INVOICE", "INVDATE", "ARCH_USER", "ARCH_DATE" }, invoices.Fields.Select(f => f.Name));
        Field account = invoices.FindField("ACCOUNT");
        // Maxlength 8 is the limit behind the "longer than 8 characters" message in the validation
        // test.
        Assert.Equal(new object[] { "Account", "Supplier account number", 9, 8 }, new object[] { account.DisplayName, account.Comment, account.Type, account.Maxlength });
        Assert.Equal("FTS", invoices.FtsField.Name);
        Assert.Equal("Image ID", invoices.BLOBField.DisplayName);
        Link link = Assert.Single(invoices.Links);
        Assert.Equal(new object[] { "Supplier statements", "STATEMENTS", 0, 0 }, new object[] { link.Destdescription, link.Destdocumenttype, link.Sourcefieldno, link.Destfieldno });
    }

    [Fact]
    public void DepositedFileIsInTheStoreWithItsTagsAndTheDepositIsLogged()
    {
        // With logmode at 2 the deposit writes the access log read at the end. The finally block
        // sets it back to 1 even when the deposit fails, because the value stays in the user's
        // registry after the test.
        QuaneRo.RegEdit.SaveSetting("HKEY_CURRENT_USER\\Software\\Version One\\DbDeposit\\Settings", "logmode", 2);
        string log = Path.Combine(Path.GetTempPath(), "DbDeposit/access.log");
        // Deleting the log first means it holds only this deposit's lines; File.Delete does
        // nothing if the file is absent.
        File.Delete(log);
        string err = "";
        try
        {
            // Passing err as the assertion message shows the library's reason if the deposit
            // fails.
            Assert.True(m_archive.DepositDirect(m_samples + "invoice.tif", m_samples + "invoice.tag", 2, "test", 0, false, ref err), err);
        }
        finally
        {
            QuaneRo.RegEdit.SaveSetting("HKEY_CURRENT_USER\\Software\\Version One\\DbDeposit\\Settings", "logmode", 1);
        }
        // The first deposit in the fresh store is blob 1: data in 1.dat, tags in 1.tag and the
        // type argument 2 in 1.type.
        Assert.Equal(File.ReadAllBytes(m_store + "/samples/invoice.tif"), File.ReadAllBytes(Stored("1.dat")));
        Assert.Contains("INVOICE:70001", File.ReadAllText(Stored("1.tag")));
        Assert.Equal("2", File.ReadAllText(Stored("1.type")).Trim());
        Assert.Contains("About to deposit single page entry", File.ReadAllText(log));
    }

    [Fact]
    public void DocumentListDepositStoresEveryPage()
    {
        string err = "";
        // A document list is stored as a folder named by the blob number, holding the list file
        // and each page it names.
        Assert.True(m_archive.DepositDirect(m_samples + "list\\list.dl", m_samples + "list.tag", 255, "test", 0, false, ref err), err);
        foreach (string page in new[] { "list.dl", "page1.tif", "page1b.tif", "page2.tif" })
            Assert.Equal(File.ReadAllBytes(m_store + "/samples/list/" + page), File.ReadAllBytes(Stored("1/" + page)));
        // A list named without a folder finds its pages beside it.
        string cwd = Environment.CurrentDirectory;
        // The bare list name resolves against the working directory. It is restored in finally so
        // that later tests keep the original directory.
        Environment.CurrentDirectory = m_store + "/samples/list";
        try
        {
            Assert.True(m_archive.DepositDirect("list.dl", m_samples + "list.tag", 255, "test", 0, false, ref err), err);
        }
        finally
        {
            Environment.CurrentDirectory = cwd;
        }
        // This second deposit in the same store goes into folder 2.
        Assert.Equal(File.ReadAllBytes(m_store + "/samples/list/page2.tif"), File.ReadAllBytes(Stored("2/page2.tif")));
    }

    [Fact]
    public void DepositSetRefusesAMissingFileAndAnUnregisteredType()
    {
        DocumentType invoices = m_archive.SelectDocumentType("INVOICES");
        DocumentDeposit missing = m_archive.CreateDepositSet(m_samples + "invoice2.tag", invoices, new List<string> { m_samples + "nosuch.tif" });
        // A file list naming an absent file gives -8 and stores nothing, which is why the good
        // deposit below still becomes blob 1.
        Assert.Equal(-8, missing.Deposit("test", false));
        File.WriteAllText(m_store + "/samples/note.xyz", "x");
        DocumentDeposit unknown = m_archive.CreateDepositSet(m_samples + "invoice2.tag", invoices, new List<string> { m_samples + "note.xyz" });
        // A file with the unregistered .xyz extension gives -3.
        Assert.Equal(-3, unknown.Deposit("test", false));
        DocumentDeposit good = m_archive.CreateDepositSet(m_samples + "invoice2.tag", invoices, new List<string> { m_samples + "invoice2.tif" });
        Assert.Equal(0, good.Deposit("test", false));
        // ARCH_USER is filled on deposit with the name of the logged-on user.
        Assert.Contains("ARCH_USER:admin", File.ReadAllText(Stored("1.tag")));
    }

    [Fact]
    public void TooLongValueFailsClientValidationWithItsFieldsMessage()
    {
        DocumentDeposit set = m_archive.CreateDepositSet(m_samples + "invoice2.tag", m_archive.SelectDocumentType("INVOICES"), new List<string>());
        // The sample tags pass. After the two SetTag calls the result is -20, with each failing
        // field's reason in its own tag's StatusMessage.
        Assert.Equal(0, set.ValidateTagDataFormat());
        set.SetTag("ACCOUNT", "TOO-LONG-ACCOUNT");
        // 31 February matches the dd/mm/yyyy shape but is not a real date, so it fails.
        set.SetTag("INVDATE", "31/02/2026");
        Assert.Equal(-20, set.ValidateTagDataFormat());
        Assert.Equal("Account is longer than 8 characters", set.FindTag("ACCOUNT").StatusMessage);
        Assert.Equal("Invoice date must be a date dd/mm/yyyy", set.FindTag("INVDATE").StatusMessage);
        // ValidateData succeeds with Status 0 on the same set that just failed the format check,
        // so it is a separate check from ValidateTagDataFormat.
        Assert.True(set.ValidateData());
        Assert.Equal(0, set.Status);
    }

    [Fact]
    public void LookupFillsTagsFromAStoredRow()
    {
        DocumentType invoices = m_archive.SelectDocumentType("INVOICES");
        // Depositing invoice2 first gives the lookup a stored row for invoice 70002.
        m_archive.CreateDepositSet(m_samples + "invoice2.tag", invoices, new List<string> { m_samples + "invoice2.tif" }).Deposit("test", false);
        // With no tag file the set starts empty, and only INVOICE is filled before the query.
        DocumentDeposit lookup = m_archive.CreateDepositSet(null, invoices, new List<string>());
        lookup.SetTag("INVOICE", "70002");
        Assert.True(lookup.ExexcuteQueryTransaction());
        Assert.Equal("S1002", lookup.FindTag("ACCOUNT").Value);
        // ARCH_DATE comes back as today's date in dd/MM/yyyy, the day the deposit ran.
        Assert.Equal(DateTime.Today.ToString("dd/MM/yyyy"), lookup.FindTag("ARCH_DATE").Value);
        // A row that is not stored is a lookup with status 0 and the server's message.
        lookup.SetTag("INVOICE", "99999");
        Assert.True(lookup.ExexcuteQueryTransaction(), lookup.StatusMessage);
        Assert.Equal(new object[] { 0, "No matching document" }, new object[] { lookup.Status, lookup.StatusMessage });
    }

    [Fact]
    public void FetchedTiffSidesHaveTheDepositedPixelsAndPurgeRemovesThem()
    {
        // Writes a two-page TIFF with pages of 40x30 and 30x50 into the samples folder; the
        // returned path is read back to compare each fetched side.
        string tiff = TestData.TiffFile(m_store + "/samples/two.tif", new Size(40, 30), new Size(30, 50));
        string err = "";
        // The deposit becomes blob 1, which is fetched below with the constructor's SID.
        m_archive.DepositDirect(m_samples + "two.tif", m_samples + "invoice.tag", 2, "test", 0, false, ref err);
        var query = new DbQuery();
        BlobContainer container = query.GetBLOBContainer("localhost", 4000, m_sid, 1);
        Assert.Equal(2, container.SidesCount);
        var files = new List<string>();
        using (var original = Image.FromStream(new MemoryStream(File.ReadAllBytes(tiff))))
            for (int side = 1; side <= 2; side++)
            {
                bool back = false;
                // Sides are numbered from 1 and TIFF frames from 0, hence side - 1 when selecting
                // the frame.
                files.Add(container.GetBlobPage(container.Type, container.FileExtension, side, ref back).FrontFileName);
                original.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, side - 1);
                using (var expected = new Bitmap(original))
                using (var page = new Bitmap(new MemoryStream(File.ReadAllBytes(files[side - 1]))))
                {
                    // The two pages differ in size, so the size check alone catches swapped sides,
                    // and the pixel check catches altered content.
                    Assert.Equal(expected.Size, page.Size);
                    Assert.Equal(expected.GetPixel(5, 5).ToArgb(), page.GetPixel(5, 5).ToArgb());
                }
            }
        container.Purge();
        // Purge deletes each side file the container wrote to the cache.
        Assert.DoesNotContain(files, File.Exists);
        // Another port is another server: the query connects again.
        Assert.Equal(2, query.GetBLOBContainer("localhost", 4001, m_sid, 1).SidesCount);
        Assert.Equal(4001, query.Port);
        // Purging blob 1 leaves the cached files of blob 12.
        string other = Path.Combine(Path.GetTempPath(), "DbQuery", "12_1.tif");
        File.WriteAllText(other, "");
        bool front = false;
        // Runs twice, with PurgeEx on the container and then PurgeUnusedCache on the query. Both
        // must remove blob 1's side file and keep 12_1.tif.
        foreach (bool unused in new[] { false, true })
        {
            container = query.GetBLOBContainer("localhost", 4000, m_sid, 1);
            string file = container.GetBlobPage(container.Type, container.FileExtension, 1, ref front).FrontFileName;
            if (unused) query.PurgeUnusedCache(); else container.PurgeEx();
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(other));
        }
        File.Delete(other);
        var logon = new DbQuery();
        // The overload taking a user name and password logs on by itself, on port 4000 and again
        // on port 4001.
        logon.GetBLOBContainer("localhost", 4000, "admin", "secret", 1);
        Assert.Equal(2, logon.GetBLOBContainer("localhost", 4001, "admin", "secret", 1).SidesCount);
    }

    [Fact]
    public void JpegAndMimeDocumentsComeBackAsDeposited()
    {
        using (var bitmap = new Bitmap(40, 30)) bitmap.Save(m_store + "/samples/photo.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
        File.WriteAllText(m_store + "/samples/note.rtf", @"{\rtf1 note}");
        DocumentType invoices = m_archive.SelectDocumentType("INVOICES");
        var query = new DbQuery();
        int blob = 1;
        foreach (string name in new[] { "photo.jpg", "note.rtf" })
        {
            Assert.Equal(0, m_archive.CreateDepositSet(m_samples + "invoice2.tag", invoices, new List<string> { m_samples + name }).Deposit("test", false));
            BlobContainer container = query.GetBLOBContainer("localhost", 4000, m_sid, blob++);
            Assert.NotNull(container);
            bool back = false;
            string file = container.GetBlobPage(container.Type, container.FileExtension, 1, ref back).FrontFileName;
            Assert.Equal(File.ReadAllBytes(m_store + "/samples/" + name), File.ReadAllBytes(file));
            // The expected extension keeps the case shown, .jpg for the photo and .RTF for the
            // note.
            Assert.Equal(name == "photo.jpg" ? ".jpg application/jpg" : ".RTF application/rtf", container.FileExtension + " " + container.Mime);
        }
        using (var bitmap = new Bitmap(40, 30)) bitmap.Save(m_store + "/samples/scan.png", System.Drawing.Imaging.ImageFormat.Png);
        string err = "";
        Assert.True(m_archive.DepositDirect(m_samples + "scan.png", m_samples + "invoice.tag", 12, "test", 0, false, ref err), err);
        // The PNG deposited with type 12 is the third blob, after the photo and the note.
        BlobContainer png = query.GetBLOBContainer("localhost", 4000, m_sid, 3);
        Assert.Equal(".png image/png", png.FileExtension + " " + png.Mime);
    }

    [Fact]
    public void DocumentListComesBackWithItsFrontsBacksAndRotations()
    {
        string err = "";
        m_archive.DepositDirect(m_samples + "list\\list.dl", m_samples + "list.tag", 255, "test", 0, false, ref err);
        BlobContainer container = new DbQuery().GetBLOBContainer("localhost", 4000, m_sid, 1);
        // Three sides come from two pages, because the first page has a back and the second does
        // not.
        Assert.Equal(3, container.SidesCount);
        Assert.Equal(new[] { "page1.tif,0,page1b.tif,2", "page2.tif,1,,0" },
            container.Pages.Select(p => p.FrontName + "," + p.FrontRotation + "," + p.BackName + "," + p.BackRotation));
        bool back = false;
        // Side 2 is the back of page 1, so back is set and the image comes from BackFileName.
        Page page = container.GetBlobPage(container.Type, container.FileExtension, 2, ref back);
        Assert.True(back);
        using (var image = new Bitmap(new MemoryStream(File.ReadAllBytes(page.BackFileName))))
            Assert.Equal(new Size(180, 260), image.Size);
        container.Purge();
    }
}
