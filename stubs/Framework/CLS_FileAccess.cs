// Stand-in for the maker's framework helpers (LORVAVEX.EVRERA.BusinessLayer): file writing and the
// connection settings object a project gives (CLS_Config99).
using System.IO;

namespace LORVAVEX.EVRERA.BusinessLayer
{
    public static class CLS_FileAccess
    {
        public static void WriteFile(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }
    }

    public class CLS_Config99
    {
        public string SystemConnectionString { get; set; }
        public string DbSystem { get; set; }
    }
}
