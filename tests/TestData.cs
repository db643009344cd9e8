/*
 * Writes TIFF files whose pages are solid colours with red 10 * i for page i, so a test can tell
 * the pages apart; Tiff returns the same bytes from memory instead of a path.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

// Builds the test files: a multi-page TIFF is single-page TIFFs joined by libtiff's tiffcp.
public static class TestData
{
    public static string TiffFile(string path, params Size[] pages)
    {
        var parts = new string[pages.Length];
        for (int i = 0; i < pages.Length; i++)
        {
            parts[i] = path + "." + i + ".tif";
            using (var bitmap = new Bitmap(pages[i].Width, pages[i].Height))
            {
                // Red 10 * i stays within 0 to 255 only up to page 26.
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.FromArgb(255, 10 * i, 20, 30));
                bitmap.Save(parts[i], ImageFormat.Tiff);
            }
        }
        // Every path is quoted; waiting for exit makes sure the joined file exists before the
        // parts are deleted.
        Process.Start("tiffcp", "\"" + string.Join("\" \"", parts) + "\" \"" + path + "\"").WaitForExit();
        foreach (string part in parts) File.Delete(part);
        return path;
    }

    public static Stream Tiff(params Size[] pages)
    {
        string path = Path.GetTempFileName();
        // The bytes are read before the temporary file is deleted.
        var stream = new MemoryStream(File.ReadAllBytes(TiffFile(path, pages)));
        File.Delete(path);
        return stream;
    }
}
