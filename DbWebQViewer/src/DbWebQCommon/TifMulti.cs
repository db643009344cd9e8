/*
 * Exposes the native tifmulti.dll routine that merges single TIFF files into one multi-page file.
 */
using System.Runtime.InteropServices;

namespace DbWebQCommon
{
    public class TifMulti
    {
        [DllImport("tifmulti.dll", EntryPoint = "Tiff_Singles_to_Multi")]
        public static extern int Tiff_Singles_to_Multi(string files, string fileout);
    }
}
