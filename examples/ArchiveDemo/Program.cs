// Runs DbArchiveLib's jobs in order as a caller would, against the archive client stand-in: connect,
// log on, list the document types, deposit, validate and look up tags, fetch the deposited
// documents back, purge the cache, log off. Argument: the folder of sample files to deposit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DbArchiveLib;

static class Program
{
    static int Main(string[] args)
    {
        // args[0] is required, so running with no argument throws here. Trailing forward slashes
        // are trimmed and a backslash is added, so "C:/samples/" becomes "C:/samples\" and file
        // names are appended to it directly.
        string samples = args[0].TrimEnd('/') + "\\";
        string err = "";
        // Passed by ref to both RemoteLogOn calls, so whatever the first call leaves in it is what
        // the second call receives.
        int fail = 0;

        DbDeposit archive = new DbDeposit();
        Console.WriteLine("Connect: " + archive.RemoteConnect("localhost", 4000));
        // The wrong password is tried first, so LastLogonErr here comes from the failed attempt;
        // the next line logs on with the right password.
        Console.WriteLine("Log on with a wrong password: " + archive.RemoteLogOn("admin", "wrong", ref fail) + ", " + archive.LastLogonErr);
        int sid = archive.RemoteLogOn("admin", "secret", ref fail);
        Console.WriteLine("Log on: SID " + sid + ", " + archive.LastLogonErr + ", server version " + archive.RemoteServerVersion());

        Console.WriteLine("Document types: " + archive.RemoteGetDocumentTypes());
        foreach (DocumentType type in archive.DocumentTypes)
        {
            // Each type's fields and links are requested before its Fields and Links are listed
            // below.
            type.RemoteGetFields();
            type.RemoteGetLinks();
            // FtsField and BLOBField are checked for null, so a type without them simply leaves
            // that part out of the line.
            Console.WriteLine("  " + type.Name + " (" + type.DisplayName + "), flags " + type.Permissions
                + (type.FtsField != null ? ", full text field " + type.FtsField.Name : "") + (type.BLOBField != null ? ", BLOB field " + type.BLOBField.DisplayName : ""));
            foreach (Field field in type.Fields)
                Console.WriteLine("    " + field.Name + " (" + field.DisplayName + "): type " + field.Type + ", max length " + field.Maxlength + ", " + field.Comment);
            foreach (Link link in type.Links)
                Console.WriteLine("    link " + link.Destdescription + " -> " + link.Destdocumenttype + " field " + link.Sourcefieldno + " to " + link.Destfieldno);
        }

        // err is passed by ref to both DepositDirect calls and printed after each, and it is not
        // cleared between them.
        Console.WriteLine("Deposit a TIFF directly: " + archive.DepositDirect(samples + "invoice.tif", samples + "invoice.tag", 2, "ArchiveDemo", 0, false, ref err) + " " + err);

        DocumentType invoices = archive.SelectDocumentType("INVOICES");
        DocumentDeposit set = archive.CreateDepositSet(samples + "invoice2.tag", invoices, new List<string> { samples + "invoice2.tif" });
        Console.WriteLine("Validate the tags: " + set.ValidateTagDataFormat() + " " + set.StatusMessage);
        // The account is made too long to show the tag's own StatusMessage through FindTag. It is
        // then reset to a valid value before the server check and the deposit.
        set.SetTag("ACCOUNT", "TOO-LONG-ACCOUNT");
        Console.WriteLine("Validate a too long account: " + set.ValidateTagDataFormat() + " " + set.FindTag("ACCOUNT").StatusMessage);
        set.SetTag("ACCOUNT", "S1002");
        Console.WriteLine("Server validation: " + set.ValidateData() + ", status " + set.Status + " " + set.StatusMessage);
        Console.WriteLine("Deposit a deposit set: " + set.Deposit("ArchiveDemo", false) + " " + set.LastErrorMessage);
        // Uses the same tags and type, but a page file that is not in the sample folder, to show
        // what Deposit returns for it.
        DocumentDeposit missing = archive.CreateDepositSet(samples + "invoice2.tag", invoices, new List<string> { samples + "nosuch.tif" });
        Console.WriteLine("Deposit a missing file: " + missing.Deposit("ArchiveDemo", false));

        Console.WriteLine("Deposit a document list: " + archive.DepositDirect(samples + "list\\list.dl", samples + "list.tag", 255, "ArchiveDemo", 0, false, ref err) + " " + err);

        // A set with no tag file and no pages, used only as a query. INVOICE is the key, and the
        // other tags are read back with FindTag after the query runs.
        DocumentDeposit lookup = archive.CreateDepositSet(null, invoices, new List<string>());
        lookup.SetTag("INVOICE", "70002");
        Console.WriteLine("Look up invoice 70002: " + lookup.ExexcuteQueryTransaction() + ", account " + lookup.FindTag("ACCOUNT").Value + ", date " + lookup.FindTag("INVDATE").Value + ", archived " + lookup.FindTag("ARCH_DATE").Value);

        DbQuery query = new DbQuery();
        for (int blob = 1; blob <= 3; blob++)
        {
            // BLOBs 1 to 3 are fetched with the SID from the successful log on. A null container
            // prints LastErrorMessage and moves on to the next number.
            BlobContainer container = query.GetBLOBContainer("localhost", 4000, sid, blob);
            if (container == null)
            {
                Console.WriteLine("BLOB " + blob + ": " + query.LastErrorMessage);
                continue;
            }
            Console.WriteLine("BLOB " + blob + ": type " + container.Type + ", " + container.Mime + ", " + container.SidesCount + " sides");
            for (int side = 1; side <= container.SidesCount; side++)
            {
                // back, set by ref, decides whether this side's file name and rotation come from
                // the front or the back of the page.
                bool back = false;
                Page page = container.GetBlobPage(container.Type, container.FileExtension, side, ref back);
                string file = back ? page.BackFileName : page.FrontFileName;
                // Loading from an in-memory copy of the bytes keeps the file itself unlocked while
                // the image is in use.
                using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(file))))
                    Console.WriteLine("  side " + side + (back ? " (back, rotation " + page.BackRotation : " (front, rotation " + page.FrontRotation) + "): " + image.Width + "x" + image.Height);
            }
            container.Purge();
        }
        query.PurgeUnusedCache();

        // Log off uses the archive's Connection before disconnecting, and Main returns 0 whatever
        // the earlier results were.
        Console.WriteLine("Log off: " + archive.RemoteLogOff(archive.Connection) + ", disconnect: " + archive.RemoteDisconnect());
        return 0;
    }
}
