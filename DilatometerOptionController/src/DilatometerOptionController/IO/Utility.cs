using System;
using System.Collections.Generic;
using System.IO;

namespace DilatometerOptionController.IO {
    public static class Utility {

        /// <summary>
        /// Directories are created first so every copied file has a target folder. Existing files
        /// are overwritten, and a file that fails to copy is skipped without notice.
        /// </summary>
        public static void CopyDirectoryRecursive(string SourcePath, string DestinationPath) {
            //Now Create all of the directories
            Directory.CreateDirectory(DestinationPath);
            foreach (string dirPath in Directory.GetDirectories(SourcePath, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dirPath.Replace(SourcePath, DestinationPath));

            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(SourcePath, "*.*", SearchOption.AllDirectories))
                try {
                    File.Copy(newPath, newPath.Replace(SourcePath, DestinationPath), true);
                } catch(Exception) { } // just skip this file.
        }

        /// <summary>
        /// Null or empty input gives false. Stops at the first fatal error.
        /// </summary>
        public static bool HasFatalErrors(this IEnumerable<DOCError> errors) {
            var hasFatalError = false;
            if ( errors != null ) {
                foreach ( var error in errors ) {
                    if ( error.Severity == DOCError.ErrorSeverity.Fatal ) {
                        hasFatalError = true;
                        break;
                    }
                }
            }
            return hasFatalError;
        }

        /// <summary>
        /// Sanitizes and validates a potential file name. Invalid characters are replaced and,
        /// if the name is already taken, a " (n)" suffix is appended.
        /// </summary>
        /// <param name="name">the potential file name</param>
        /// <param name="testFunc">the test function to validate the path. Takes a string parameter and
        /// returns true if the string is not valid.</param>
        /// <param name="defaultPath">the default filename to use if the sanitized name is empty</param>
        /// <returns>the new validated filename</returns>
        public static string CreateValidFilename(string name, Func<string, bool> testFunc, string defaultPath) {
            // Example: "Run:1" becomes "Run_1"; if "Run_1" and "Run_1 (1)" are taken, the result
            // is "Run_1 (2)".
            var newName = name;
            foreach(var c in Path.GetInvalidFileNameChars()) {
                newName = newName.Replace(c,'_');
            }
            // An empty result falls back to defaultPath, which is used without replacing
            // characters.
            if ( newName == "" ) newName = defaultPath;
            if ( testFunc(newName) ) {
                int i;
                // Counts up from 1 until testFunc reports a free name.
                for ( i = 1; testFunc(newName+" ("+i+")"); i++ );
                newName += " (" + i + ")";
            }
            return newName;
        }
    }
}
