// Stand-in for the Windows Script Host Object Model (COM, IWshRuntimeLibrary), which
// Mono can't load: only the members shortcut.cs calls. A shortcut is saved as a plain
// text file at the given path, one Name=value line each.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string PathLink)
        {
            return new Shortcut(PathLink);
        }

        class Shortcut : IWshShortcut
        {
            private readonly string path;
            public Shortcut(string path) { this.path = path; }
            public string TargetPath { get; set; }
            public string Arguments { get; set; }
            public string Description { get; set; }
            public string IconLocation { get; set; }

            public void Save()
            {
                File.WriteAllLines(path, new[] { "TargetPath=" + TargetPath, "Arguments=" + Arguments,
                    "Description=" + Description, "IconLocation=" + IconLocation });
            }
        }
    }
}
