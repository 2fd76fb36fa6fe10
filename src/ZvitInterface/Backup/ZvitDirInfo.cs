using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZvitInterface.Backup
{
    /// <summary>
    /// Lists the files of a folder by a wildcard pattern (* and ?) matched without regard to case,
    /// so "*.ZBK" also finds "a.zbk" on file systems that tell case apart.
    /// </summary>
    public class ZvitDirInfo
    {
        private readonly DirectoryInfo _Dir;

        public ZvitDirInfo(string dir)
        {
            _Dir = new DirectoryInfo(dir);
        }

        public FileInfo[] GetFiles(string pattern, SearchOption option)
        {
            Regex mask = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return _Dir.GetFiles("*", option).Where(f => mask.IsMatch(f.Name)).ToArray();
        }
    }
}
