using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DilatometerOptionController
{
    /// <summary>
    /// The server's settings beside its exe, in DOCInitialization.txt: one "Key=value" a line, a
    /// "Platform" line and "RecentProject" lines, most recent first.
    /// </summary>
    internal class DOCInitializationManager
    {
        private readonly string path;

        public DOCInitializationManager(string systemPath)
        {
            path = Path.Combine(systemPath, "DOCInitialization.txt");
        }

        /// <summary>
        /// Empty when no platform is set.
        /// </summary>
        public string GetPlatform()
        {
            return Read("Platform").FirstOrDefault() ?? "";
        }

        public IList<string> GetRecentProjects()
        {
            return Read("RecentProject");
        }

        /// <summary>
        /// Moves the project to the top of the recent list, adding it when it is new.
        /// </summary>
        public void SetRecentProject(string projectPath)
        {
            var recent = Read("RecentProject");
            recent.Remove(projectPath);
            recent.Insert(0, projectPath);
            File.WriteAllLines(path, Read("Platform").Select(p => "Platform=" + p)
                .Concat(recent.Select(p => "RecentProject=" + p)));
        }

        private List<string> Read(string key)
        {
            if (!File.Exists(path)) return new List<string>();
            return File.ReadAllLines(path).Where(l => l.StartsWith(key + "="))
                .Select(l => l.Substring(key.Length + 1)).ToList();
        }
    }
}
