/*
 * Converts Windows paths between their long form and their 8.3 short form by calling the kernel32
 * functions GetShortPathName and GetLongPathName. Each helper allocates a StringBuilder buffer,
 * passes its capacity as the buffer length, and returns the text the native call wrote into it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DbArchiveLib
{
    public class Kernel32
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 GetShortPathName(
           [MarshalAs(UnmanagedType.LPTStr)]
         string lpszLongPath,
           [MarshalAs(UnmanagedType.LPTStr)]
         StringBuilder pszShortPath,
           UInt32 cchBuffer);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 GetLongPathName(
           [MarshalAs(UnmanagedType.LPTStr)]
         string lpszShortPath,
           [MarshalAs(UnmanagedType.LPTStr)]
         StringBuilder lpszLongPath,
           UInt32 cchBuffer);

        public static string ToShortPathName(string longName)
        {
            // The buffer holds as many characters as the long name and its terminating null, which
            // a short form never exceeds.
            StringBuilder s = new StringBuilder(longName.Length + 1);
            // The capacity goes through UInt16, so a path of 65535 characters or more makes
            // Convert throw an OverflowException.
            UInt32 iSize = Convert.ToUInt16(s.Capacity);
            GetShortPathName(longName, s, iSize);
            return s.ToString();
        }
        public static string ToLongPathName(string shortName)
        {
            StringBuilder s = new StringBuilder(1024);
            // The buffer length sent is the fixed 1024-character capacity, converted the same way.
            UInt32 iSize = Convert.ToUInt16(s.Capacity);
            GetLongPathName(shortName, s, iSize);
            return s.ToString();
        }
    }
}
