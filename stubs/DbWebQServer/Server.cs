// Stand-in for the DbWebQ server, which can't be had here: a small HttpListener server that
// serves the documents of a data folder to the viewer. Files by URL (dbclient.dbini, tags, perms,
// links) are the folder's own files. Documents live in blobs/: <BLOB>.tif (multi-page TIFF),
// <BLOB>.txt, .html, .xml, .pdf, or a folder <BLOB>/ holding a document list list.dl and its page
// files. Every error is text/plain "**DBAERR**<TAB>message".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace DbWebQServer
{
    public class Server
    {
        readonly string m_data;
        readonly HttpListener m_listener = new HttpListener();

        public Server(string datafolder, int port)
        {
            m_data = Path.GetFullPath(datafolder);
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: DbWebQServer.exe <data folder> <port>");
                return;
            }
            Server server = new Server(args[0], int.Parse(args[1]));
            server.Start();
            Console.WriteLine("DbWebQ stand-in serving " + server.m_data + " on 127.0.0.1:" + args[1]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start()
        {
            m_listener.Start();
            m_listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            m_listener.Close();
        }

        void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try { context = m_listener.EndGetContext(result); }
            catch (Exception) { return; }
            m_listener.BeginGetContext(OnRequest, null);
            try
            {
                Reply reply = Handle(context.Request.Url.AbsolutePath, context.Request.QueryString);
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            catch (Exception ex)
            {
                Reply error = Error(ex.Message);
                context.Response.ContentType = error.ContentType;
                context.Response.OutputStream.Write(error.Body, 0, error.Body.Length);
            }
            context.Response.Close();
        }

        public class Reply
        {
            public string ContentType;
            public byte[] Body;
            public Reply(string type, byte[] body) { ContentType = type; Body = body; }
        }

        static Reply Text(string text) { return new Reply("text/html; charset=utf-8", Encoding.UTF8.GetBytes(text)); }

        static Reply Error(string message) { return new Reply("text/plain", Encoding.UTF8.GetBytes("**DBAERR**\t" + message)); }

        Reply Handle(string path, NameValueCollection query)
        {
            string command = query["DbQCMD"];
            if (command == null)
            {
                string file = Path.GetFullPath(Path.Combine(m_data, Uri.UnescapeDataString(path).TrimStart('/')));
                if (!file.StartsWith(m_data) || !File.Exists(file)) return Error("No such file " + path);
                return new Reply(ContentType(file), File.ReadAllBytes(file));
            }
            switch (command.ToUpper())
            {
                case "GETBLOBCACHE":
                case "GETBLOBCONVERT": return Side(query["BLOB"], Index(query), query["USAGE"]);
                case "GETDL": return Text(File.ReadAllText(DocumentList(query["BLOB"])));
                case "GETANNOTATIONS": return Text(string.Join("\f", Annotations(query["BLOB"])) + "\f");
                case "CREATEANNOTATION": return CreateAnnotation(query["BLOB"], query);
                case "EDITANNOTATIONS": return EditAnnotations(query["BLOB"], query);
                case "MAILLOOKUP":
                case "FAXLOOKUP": return Text("lookup\f" + Lookup(query));
                case "SVRMAIL":
                case "SVRFAX":
                case "SVRPRINT": return Outbox(command.ToUpper(), query);
                case "UNPACK": return Unpack(query);
                default: return Error("Unknown command " + command);
            }
        }

        static int Index(NameValueCollection query)
        {
            int index;
            if (!int.TryParse(query["PAGEIDX"], out index) || index < 1) throw new Exception("Illegal page index " + query["PAGEIDX"]);
            return index;
        }

        static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLower())
            {
                case ".tif": return "image/tiff";
                case ".jpg": return "image/jpeg";
                case ".png": return "image/png";
                case ".pdf": return "application/pdf";
                case ".html": return "text/html";
                case ".xml": return "text/xml";
                default: return "text/plain; charset=utf-8";
            }
        }

        /// <summary>
        /// The stored file of a BLOB, or its folder for a document list.
        /// </summary>
        string Blob(string blob)
        {
            int number;
            if (!int.TryParse(blob, out number)) throw new Exception("Illegal BLOB " + blob);
            string folder = Path.Combine(m_data, "blobs");
            if (Directory.Exists(Path.Combine(folder, blob))) return Path.Combine(folder, blob);
            string file = Directory.GetFiles(folder, blob + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == blob && !IsSideFile(f));
            if (file == null) throw new Exception("BLOB " + blob + " not found");
            return file;
        }

        static bool IsSideFile(string file)
        {
            string ext = Path.GetExtension(file).ToLower();
            return ext == ".tags" || ext == ".links" || ext == ".annotations";
        }

        string DocumentList(string blob)
        {
            string folder = Blob(blob);
            if (!Directory.Exists(folder)) throw new Exception("BLOB " + blob + " is not a container");
            return Path.Combine(folder, "list.dl");
        }

        /// <summary>
        /// The files of a document list's sides in order: each line's front, then its back.
        /// </summary>
        List<string> ListSides(string blob)
        {
            List<string> sides = new List<string>();
            string[] lines = File.ReadAllLines(DocumentList(blob));
            for (int i = 1; i < lines.Length && lines[i].Trim() != ""; i++)
            {
                string[] fields = lines[i].Split(',');
                sides.Add(fields[0].Trim().Trim('"'));
                if (fields.Length > 2 && fields[2].Trim().Trim('"') != "") sides.Add(fields[2].Trim().Trim('"'));
            }
            return sides.Select(s => Path.Combine(Blob(blob), s)).ToList();
        }

        /// <summary>
        /// Side index (1-based) of a document as a standalone file; text, web and PDF documents
        /// come whole.
        /// </summary>
        Reply Side(string blob, int index, string usage)
        {
            string file = Blob(blob);
            int frame = index;
            if (Directory.Exists(file))
            {
                frame = 1;
                List<string> sides = ListSides(blob);
                if (index > sides.Count) throw new Exception("Page " + index + " out of range");
                file = sides[index - 1];
            }
            if (usage != null && usage.ToUpper() == "PDF")
                return new Reply("application/pdf", Pdf(Directory.Exists(Blob(blob)) ? ListSides(blob) : new List<string> { file }));
            if (usage != null && usage.ToUpper() == "FAX" && IsImage(file))
                return new Reply("image/tiff", Fax(TiffFrame(file, frame)));
            if (Path.GetExtension(file).ToLower() == ".tif")
                return new Reply("image/tiff", TiffFrame(file, frame));
            return new Reply(ContentType(file), File.ReadAllBytes(file));
        }

        static bool IsImage(string file)
        {
            return ContentType(file).StartsWith("image/");
        }

        /// <summary>
        /// Runs one of libtiff's tools; a failure becomes the request's error.
        /// </summary>
        static void Tool(string name, string arguments)
        {
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo(name, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new Exception(name + " failed: " + error);
            }
        }

        /// <summary>
        /// A page as a 1-bit CCITT G4 fax TIFF: greyed by tiff2bw, dithered by tiffdither.
        /// </summary>
        static byte[] Fax(byte[] tiff)
        {
            string colour = Path.GetTempFileName(), grey = Path.GetTempFileName(), fax = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(colour, tiff);
                Tool("tiff2bw", colour + " " + grey);
                Tool("tiffdither", "-c g4 " + grey + " " + fax);
                return File.ReadAllBytes(fax);
            }
            finally
            {
                File.Delete(colour); File.Delete(grey); File.Delete(fax);
            }
        }

        /// <summary>
        /// The whole document as one PDF: its TIFF pages joined by tiffcp and converted by tiff2pdf;
        /// a stored PDF is sent as it is.
        /// </summary>
        static byte[] Pdf(List<string> files)
        {
            if (files.Count == 1 && Path.GetExtension(files[0]).ToLower() == ".pdf") return File.ReadAllBytes(files[0]);
            if (files.Any(f => Path.GetExtension(f).ToLower() != ".tif")) throw new Exception("Only TIFF documents convert to PDF");
            string joined = Path.GetTempFileName(), pdf = Path.GetTempFileName();
            try
            {
                Tool("tiffcp", "-c lzw " + string.Join(" ", files.Select(f => "\"" + f + "\"")) + " " + joined);
                Tool("tiff2pdf", "-o " + pdf + " " + joined);
                return File.ReadAllBytes(pdf);
            }
            finally
            {
                File.Delete(joined); File.Delete(pdf);
            }
        }

        /// <summary>
        /// The tags a request names, T&lt;i&gt;F/T&lt;i&gt;V.
        /// </summary>
        static Dictionary<string, string> Tags(NameValueCollection query)
        {
            Dictionary<string, string> tags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; query["T" + i + "F"] != null; i++) tags[query["T" + i + "F"]] = query["T" + i + "V"];
            return tags;
        }

        /// <summary>
        /// lookup.txt holds records separated by empty lines: a NAME:VALUE line giving the tag
        /// that selects the record, then the KEY:VALUE lines to answer with. No match answers with
        /// no lines.
        /// </summary>
        string Lookup(NameValueCollection query)
        {
            Dictionary<string, string> tags = Tags(query);
            string file = Path.Combine(m_data, "lookup.txt");
            if (!File.Exists(file)) return "";
            foreach (string record in File.ReadAllText(file).Replace("\r", "").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] lines = record.Trim('\n').Split('\n');
                int cut = lines[0].IndexOf(':');
                string value;
                if (cut > 0 && tags.TryGetValue(lines[0].Substring(0, cut), out value) && value == lines[0].Substring(cut + 1))
                    return string.Join("\n", lines.Skip(1)) + "\n";
            }
            return "";
        }

        /// <summary>
        /// The server mails, faxes or prints nothing: the request is written to outbox/ as
        /// NAME=VALUE lines.
        /// </summary>
        Reply Outbox(string command, NameValueCollection query)
        {
            string folder = Path.Combine(m_data, "outbox");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, command + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".txt");
            File.WriteAllLines(file, query.AllKeys.Select(key => key + "=" + query[key]));
            return Text(command + " recorded");
        }

        /// <summary>
        /// Finds the document of a type (DocId) whose tags hold all the given values, and answers
        /// with the OBJECT/PARAM block a view page hosts the viewer with.
        /// </summary>
        Reply Unpack(NameValueCollection query)
        {
            Dictionary<string, string> tags = Tags(query);
            List<string> found = new List<string>();
            foreach (string tagfile in Directory.GetFiles(Path.Combine(m_data, "blobs"), "*.tags"))
            {
                string[] lines = File.ReadAllLines(tagfile);
                if (lines.Length == 0 || lines[0] != query["DocId"]) continue;
                Dictionary<string, string> stored = lines.Skip(1).Where(l => l.Contains(':'))
                    .ToDictionary(l => l.Substring(0, l.IndexOf(':')), l => l.Substring(l.IndexOf(':') + 1), StringComparer.OrdinalIgnoreCase);
                string value;
                if (tags.All(t => stored.TryGetValue(t.Key, out value) && value == t.Value)) found.Add(Path.GetFileNameWithoutExtension(tagfile));
            }
            StringBuilder xml = new StringBuilder("<DOCUMENTS>");
            if (found.Count == 0)
                xml.Append("<DOCUMENTS_INFO DOCUMENT_COUNT=\"-1\" DOCUMENT_ERROR=\"no " + query["DocId"] + " document has " + string.Join(", ", tags.Select(t => t.Key + " " + t.Value)) + "\"/>");
            else
                xml.Append("<DOCUMENTS_INFO DOCUMENT_COUNT=\"" + found.Count + "\"/>");
            if (found.Count == 1)
            {
                string blob = found[0], file = Blob(blob);
                bool list = Directory.Exists(file);
                int sides = list ? ListSides(blob).Count : IsImage(file) ? FrameCount(file) : 1;
                string type = list ? "255" : TypeOf(file);
                xml.Append("<OBJECT>");
                foreach (var param in new[] { new[] { "BLOBVALUE", blob }, new[] { "BLOBTYPEVALUE", type }, new[] { "MAXNUMSIDES", sides.ToString() }, new[] { "EXTN", list ? "" : Path.GetExtension(file) } })
                    xml.Append("<PARAM NAME=\"" + param[0] + "\" VALUE=\"" + param[1] + "\"/>");
                xml.Append("</OBJECT>");
            }
            return new Reply("text/xml", Encoding.UTF8.GetBytes(xml.Append("</DOCUMENTS>").ToString()));
        }

        static string TypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLower())
            {
                case ".tif": return "2";
                case ".txt": return "3";
                case ".pdf": return "8";
                case ".html": return "9";
                case ".xml": return "10";
                default: return "11";
            }
        }

        static int FrameCount(string file)
        {
            using (Image image = Image.FromFile(file)) return image.GetFrameCount(FrameDimension.Page);
        }

        /// <summary>
        /// A BLOB's annotations are kept in blobs/&lt;BLOB&gt;.annotations in the form GETANNOTATIONS
        /// sends: records separated by form feeds, each a KEY:VALUE line per field.
        /// </summary>
        string AnnotationFile(string blob)
        {
            Blob(blob);
            return Path.Combine(m_data, "blobs", blob + ".annotations");
        }

        List<string> Annotations(string blob)
        {
            string file = AnnotationFile(blob);
            if (!File.Exists(file)) return new List<string>();
            return File.ReadAllText(file).Split('\f').Where(r => r.Trim() != "").ToList();
        }

        static string Escape(string value)
        {
            return (value ?? "").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        Reply CreateAnnotation(string blob, NameValueCollection query)
        {
            List<string> records = Annotations(blob);
            List<string> lines = new List<string>();
            for (int i = 0; query["T" + i + "F"] != null; i++)
                lines.Add(query["T" + i + "F"] + ":" + Escape(query["T" + i + "V"]));
            records.Add(string.Join("\n", lines));
            File.WriteAllText(AnnotationFile(blob), string.Join("\f", records));
            return Text("Annotation created");
        }

        static readonly Dictionary<string, string> EditFields = new Dictionary<string, string> {
            { "4", "VALUE" }, { "6", "XPOS" }, { "7", "YPOS" }, { "8", "WIDTH" }, { "9", "HEIGHT" } };

        /// <summary>
        /// Entry n is D&lt;n&gt;T&lt;t&gt;F/V pairs: DEL with a position deletes, the edit fields
        /// with POS update. Positions index the list as the client holds it, so they are all
        /// resolved before any record is removed.
        /// </summary>
        Reply EditAnnotations(string blob, NameValueCollection query)
        {
            List<string> records = Annotations(blob);
            HashSet<int> deleted = new HashSet<int>();
            for (int n = 0; query["D" + n + "T0F"] != null; n++)
            {
                string entry = "D" + n + "T";
                Dictionary<string, string> fields = new Dictionary<string, string>();
                int position = -1;
                for (int t = 0; query[entry + t + "F"] != null; t++)
                {
                    string field = query[entry + t + "F"].ToUpper(), value = query[entry + t + "V"];
                    if (field == "DEL" || field == "POS")
                    {
                        if (!int.TryParse(value, out position) || position < 0 || position >= records.Count)
                            throw new Exception("No annotation at position " + value);
                        if (field == "DEL") deleted.Add(position);
                    }
                    else if (EditFields.ContainsKey(field))
                        fields[EditFields[field]] = Escape(value);
                }
                if (fields.Count > 0 && position >= 0)
                {
                    List<string> lines = records[position].Split('\n').ToList();
                    foreach (var field in fields)
                    {
                        int line = lines.FindIndex(l => l.StartsWith(field.Key + ":", StringComparison.OrdinalIgnoreCase));
                        if (line < 0) lines.Add(field.Key + ":" + field.Value);
                        else lines[line] = field.Key + ":" + field.Value;
                    }
                    records[position] = string.Join("\n", lines);
                }
            }
            records = records.Where((record, index) => !deleted.Contains(index)).ToList();
            File.WriteAllText(AnnotationFile(blob), string.Join("\f", records));
            return Text("Annotations saved");
        }

        static byte[] TiffFrame(string file, int index)
        {
            using (Image image = Image.FromFile(file))
            {
                if (index > image.GetFrameCount(FrameDimension.Page)) throw new Exception("Page " + index + " out of range");
                image.SelectActiveFrame(FrameDimension.Page, index - 1);
                using (Bitmap frame = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb))
                using (MemoryStream stream = new MemoryStream())
                {
                    using (Graphics graphics = Graphics.FromImage(frame)) graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                    frame.Save(stream, ImageFormat.Tiff);
                    return stream.ToArray();
                }
            }
        }
    }
}
