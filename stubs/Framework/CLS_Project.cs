// Stand-in for the maker's project list (Chk_Net CLS_Project, CHK_NET CLS_ProjectInfo): the file
// Projects.sys in the current folder, plain XML, e.g.
// <Projects><Project Id="1" Name="Demo" Server="db" User="" Password="" Estuder="Estuder" Pass="Pass"
//   System="System" IdSerial="0" LicenseObjectId="0" LicenseSerial="" /></Projects>
// where Server is the folder of the databases (relative to the current folder, or absolute).
using System;
using System.IO;
using System.Linq;
using System.Xml;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects
{
    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public int IdSerial { get; set; }
        public int LicenseObjectId { get; set; }
        public string LicenseSerial { get; set; }
        public string ConfigurationName { get; set; }
        public string EstuderDatabase { get; set; }
        public string PasswordDatabase { get; set; }
        public string EbookDatabase { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer
{
    public class CLS_Project
    {
        /// <summary>The project of that Id in Projects.sys of the current folder; null when the file or the project is missing.</summary>
        public CLS_ProjectInfo GetProjectFromSys(int id)
        {
            string file = Path.Combine(Environment.CurrentDirectory, "Projects.sys");
            if (!File.Exists(file)) return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement p = doc.SelectNodes("/Projects/Project").Cast<XmlElement>().FirstOrDefault(e => Number(e, "Id") == id);
            if (p == null) return null;
            return new CLS_ProjectInfo
            {
                Id = id,
                IdSerial = Number(p, "IdSerial"),
                LicenseObjectId = Number(p, "LicenseObjectId"),
                LicenseSerial = p.GetAttribute("LicenseSerial"),
                ConfigurationName = p.GetAttribute("Name"),
                EstuderDatabase = p.GetAttribute("Estuder"),
                PasswordDatabase = p.GetAttribute("Pass"),
                EbookDatabase = p.GetAttribute("System"),
                PasswordServer = Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, p.GetAttribute("Server"))),
                PasswordUser = p.GetAttribute("User"),
                PasswordPassword = p.GetAttribute("Password")
            };
        }

        static int Number(XmlElement e, string attribute) => int.TryParse(e.GetAttribute(attribute), out int n) ? n : 0;

        /// <summary>The project's System database and its connection string, built as the program builds it.</summary>
        public CLS_Config99 GetConnectionStringsObject(CLS_ProjectInfo project)
        {
            return new CLS_Config99
            {
                DbSystem = project.EbookDatabase,
                SystemConnectionString = string.IsNullOrEmpty(project.PasswordUser)
                    ? string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", project.EbookDatabase, project.PasswordServer)
                    : string.Format("server={0};uid={1};pwd={2};database={3}", project.PasswordServer, project.PasswordUser, project.PasswordPassword, project.EbookDatabase)
            };
        }
    }
}
