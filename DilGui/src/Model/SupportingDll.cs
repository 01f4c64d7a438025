using System.Diagnostics;

namespace DilGui.Model
{
    public class SupportingDll
    {
        /// <summary>
        /// Class to read and store the version information about a DLL from the DLL itself.
        /// </summary>
        /// <param name="path">string with the complete path to the DLL</param>
        public SupportingDll(string path, bool isQdDll)
        {
            // The @ prefix on a variable is only an identifier escape and has no effect on the
            // path value.
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(@path);
			this.Name = myFileVersionInfo.OriginalFilename;
			this.Version = myFileVersionInfo.ProductVersion;
			this.Copyright = "";

			// Falls back to OriginalFilename when ProductName is null or empty.
			string libraryName = string.IsNullOrEmpty(myFileVersionInfo.ProductName) ? myFileVersionInfo.OriginalFilename : myFileVersionInfo.ProductName;
			// Flagged libraries keep an empty notice. All others get a framed block with the
			// library name and its LegalCopyright, followed by the permission text.
			if (isQdDll)
			{
				this.Copyright = "";
			}
			else
			{
				this.Copyright = "\n===============================\nThis software includes the "
						   + libraryName + " Library : Copyright(C) - " + myFileVersionInfo.LegalCopyright
						   + "\n\nPermission is hereby granted, free of charge, to any person obtaining "
						   + "a copy of this software and associated documentation files (the \"Software\"),"
						   + " to deal in the Software without restriction, including without limitation "
						   + "the rights to use, copy, modify, merge, publish, distribute, sublicense, and/or"
						   + " sell copies of the Software, and to permit persons to who the Software is "
						   + "furnished to do so, subject to the following conditions: \n\nThe above "
						   + "copyright notice and this permission notice shall be included in "
						   + "all copies or substantion portions of the Software.\n===============================\n";
			}
        }

        public string Name { get; private set; }
        public string Version { get; private set; }
        public string Copyright { get; private set; }
    }
}
