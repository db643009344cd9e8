using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using DbWebQViewer;

// Runs the viewer as the example host does, against the DbWebQ stand-in serving a copy of the
// sample data on a free loopback port. Message boxes and dialogs opened meanwhile are answered by
// Answer (default: closed) and their texts kept in Messages.
public class ViewerHarness : IDisposable
{
    public readonly string Data;
    public readonly string Host;
    public readonly List<string> Messages = new List<string>();
    public Func<Form, bool> Answer;
    public Action<uctlViewer> Before;
    public uctlViewer Viewer;
    readonly DbWebQServer.Server m_server;
    readonly Form m_form = new Form();
    readonly Timer m_timer = new Timer();
    readonly HashSet<Form> m_answered = new HashSet<Form>();

    public ViewerHarness()
    {
        Data = Path.Combine(Path.GetTempPath(), "dbwebq-test-" + Guid.NewGuid().ToString("N"));
        Copy(Path.Combine(Path.GetDirectoryName(typeof(ViewerHarness).Assembly.Location), "../../../stubs/DbWebQServer/data"), Data);
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Host = "http://127.0.0.1:" + port;
        m_server = new DbWebQServer.Server(Data, port);
        m_server.Start();
        m_timer.Interval = 50;
        m_timer.Tick += delegate { AnswerDialogs(); };
        m_timer.Start();
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    void AnswerDialogs()
    {
        foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
        {
            if (form == m_form || !form.Visible || !m_answered.Add(form)) continue;
            if (Answer != null && Answer(form)) continue;
            Messages.Add(form.Text + ": " + Texts(form));
            form.Close();
        }
    }

    static string Texts(Control control)
    {
        // Mono's message box draws its text itself and keeps it in msgbox_text.
        FieldInfo message = control.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        string text = message == null ? "" : (string)message.GetValue(control) + " ";
        foreach (Control child in control.Controls) text += child.Text + " " + Texts(child);
        return text;
    }

    /// <summary>
    /// Creates the viewer with the page's parameters for a sample BLOB and shows it.
    /// </summary>
    public uctlViewer Open(string blob, string type, string sides, params string[] more)
    {
        Viewer = new uctlViewer();
        var values = new Dictionary<string, string> {
            { "DbWebQHostURL", Host }, { "DbWebQURL", "/dbwebq" }, { "SIDValue", "0123456789tester" },
            { "DocIdValue", "INVOICES" }, { "BLOBValue", blob }, { "BLOBTypeValue", type }, { "MaxNumSides", sides },
            { "PermsFileName", Host + "/perms.txt" }, { "TagsFileName", Host + "/blobs/" + blob + ".tags" },
            { "LinksFileName", Host + "/blobs/" + blob + ".links" } };
        foreach (string pair in more) values[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
        foreach (var pair in values)
            if (pair.Value != null) typeof(uctlViewer).GetProperty(pair.Key).SetValue(Viewer, pair.Value, null);
        m_form.Width = 1000;
        m_form.Height = 750;
        Viewer.Dock = DockStyle.Fill;
        m_form.Controls.Add(Viewer);
        if (Before != null) Before(Viewer);
        m_form.Show();
        Pump();
        return Viewer;
    }

    public static void Pump()
    {
        for (int i = 0; i < 20; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Changes a setting of the served dbclient.dbini before the viewer is opened.
    /// </summary>
    public void Setting(string name, string value)
    {
        string ini = Path.Combine(Data, "dbclient.dbini");
        File.WriteAllText(ini, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(ini), "(?m)^" + name + "=.*$", name + "=" + value));
    }

    /// <summary>
    /// The outbox files the stand-in server wrote for a command.
    /// </summary>
    public string[] Outbox(string command)
    {
        string folder = Path.Combine(Data, "outbox");
        return Directory.Exists(folder) ? Directory.GetFiles(folder, command + "-*").Select(File.ReadAllText).ToArray() : new string[0];
    }

    /// <summary>
    /// Answers the first visible dialog of a type: sets the named text boxes and checks the named
    /// check boxes, then clicks the named button.
    /// </summary>
    public static Func<Form, bool> Fill(string form, string button, params string[] values)
    {
        return dialog =>
        {
            if (dialog.Name != form) return false;
            foreach (string pair in values)
            {
                Control control = dialog.Controls.Find(pair.Substring(0, pair.IndexOf('=')), true)[0];
                if (control is CheckBox) ((CheckBox)control).Checked = pair.EndsWith("=true");
                else control.Text = pair.Substring(pair.IndexOf('=') + 1);
            }
            ((Button)dialog.Controls.Find(button, true)[0]).PerformClick();
            return true;
        };
    }

    /// <summary>
    /// Points a stand-in's outbox variable at a new empty folder.
    /// </summary>
    public static string NewOutbox(string variable)
    {
        string folder = Path.Combine(Path.GetTempPath(), "dbwebq-outbox-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable(variable, folder);
        return folder;
    }

    /// <summary>
    /// The files a stand-in has written to its outbox, waited for while the UI runs.
    /// </summary>
    public static string[] Sent(string outbox, string pattern)
    {
        for (int i = 0; i < 100 && !(Directory.Exists(outbox) && Directory.GetFiles(outbox, pattern, SearchOption.AllDirectories).Any()); i++)
            Pump();
        return Directory.Exists(outbox) ? Directory.GetFiles(outbox, pattern, SearchOption.AllDirectories) : new string[0];
    }

    /// <summary>
    /// Names the fax program stand-in in the registry, where the viewer looks for it.
    /// </summary>
    public static void UseFaxProgram()
    {
        QuaneRo.RegEdit.SaveSetting("HKEY_CURRENT_USER\\SOFTWARE\\VB and VBA Program Settings\\dbclient\\general", "fax_executable_path",
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ViewerHarness).Assembly.Location), "../../../stubs/bin/dbfax")));
    }

    public T Field<T>(string name)
    {
        return (T)typeof(uctlViewer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Viewer);
    }

    public void Click(string button)
    {
        Field<ToolStripItem>(button).PerformClick();
        Pump();
    }

    public void Dispose()
    {
        m_timer.Stop();
        m_form.Dispose();
        m_server.Stop();
        Directory.Delete(Data, true);
    }
}

static class FormCollectionExtensions
{
    public static IEnumerable<Form> Cast(this FormCollection forms)
    {
        foreach (Form form in forms) yield return form;
    }
}
