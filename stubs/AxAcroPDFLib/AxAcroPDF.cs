// Stand-in for Adobe's PDF ActiveX control wrapper (AxAcroPDFLib.AxAcroPDF), which can't be had
// here: a plain control with the members the viewer calls. It renders no PDF; it shows the name of
// the file it was asked to load.
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AxAcroPDFLib
{
    public class AxAcroPDF : Control, ISupportInitialize
    {
        public void BeginInit() { }

        public void EndInit() { }

        public bool LoadFile(string fileName)
        {
            Text = fileName;
            Invalidate();
            return File.Exists(fileName);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawString("PDF: " + Text, Font, Brushes.Black, 4, 4);
        }
    }
}
