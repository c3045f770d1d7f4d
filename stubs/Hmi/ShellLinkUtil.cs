// Stand-in of the maker's shortcut utility (PrimaryInterOp.HmiShellLinkUtil): Save writes a plain text file
// holding the target path on its first line and the arguments on its second, not a Windows .lnk file.
using System.IO;

namespace PrimaryInterOp.HmiShellLinkUtil
{
    public interface IShortcut
    {
        string Path { get; set; }
        string Arguments { get; set; }
        void Save(string file);
    }

    public class CShortcutClass : IShortcut
    {
        public string Path { get; set; }
        public string Arguments { get; set; }

        public void Save(string file)
        {
            File.WriteAllLines(file, new string[] { Path, Arguments });
        }
    }
}
