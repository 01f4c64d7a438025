/*
 * Reads and writes string values in a Windows INI file through the kernel32 private-profile
 * functions, always against the path fixed at construction.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DilatometerOptionController
{
    public class IniFile
    {
        private readonly string path;


        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
            string key, string def, StringBuilder retVal,
            int size, string filePath);

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        public IniFile(String _path)
        {
            path = _path;
        }

        /// <summary>
        /// Write key/value to given .ini file.
        /// </summary>
        public void WriteValue(string section, string key, string value)
        {
            // The native status is discarded, so a failed write goes unreported to the caller.
            WritePrivateProfileString(section, key, value, path);
        }

        /// <summary>
        /// Read given key from ini file.
        /// </summary>
        public string ReadValue(string section, string key)
        {
            // Reads into a 255-character buffer. A missing section or key yields the empty
            // default, and longer values come back truncated.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", temp, 255, path);
            return temp.ToString();
        }
    }
}
