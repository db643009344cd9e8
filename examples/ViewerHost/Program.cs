// Does the web page's part: creates the viewer control, sets the properties named on the command
// line as Name=Value pairs (as the page's <param>s would), docks it in a form and runs.
using System;
using System.Windows.Forms;
using DbWebQViewer;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        uctlViewer viewer = new uctlViewer();
        foreach (string arg in args)
        {
            int cut = arg.IndexOf('=');
            typeof(uctlViewer).GetProperty(arg.Substring(0, cut)).SetValue(viewer, arg.Substring(cut + 1), null);
        }
        Form form = new Form();
        form.Text = "DbWebQ Viewer";
        form.Width = 1000;
        form.Height = 750;
        viewer.Dock = DockStyle.Fill;
        form.Controls.Add(viewer);
        Application.Run(form);
    }
}
