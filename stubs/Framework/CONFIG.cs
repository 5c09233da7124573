// Stand-in for the maker's global settings (LORVAVEX.EVRERA.GLOBAL): the selected project's
// databases and connection strings, and the signed-in user.
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;

namespace LORVAVEX.EVRERA.GLOBAL
{
    public static class CONFIG
    {
        public static string DbEstuder { get; set; }
        public static string DbPass { get; set; }
        public static string DbSystem { get; set; }
        public static string Password { get; set; }
        public static string ProjectName { get; set; }
        public static string Server { get; set; }
        public static string Username { get; set; }
        public static string LicenseCode { get; set; }
        public static string ProjectCode { get; set; }
        public static int LicenseObjectId { get; set; }
        public static string LicenseSerial { get; set; }
        public static string SystemConnectionString { get; set; }
        public static string PassConnectionString { get; set; }
        public static string EstuderConnectionString { get; set; }
        public static string CONN_STRING_SIST { get; set; }
        public static string CONN_STRING_PASS { get; set; }
        public static string CONN_STRING_BOOK { get; set; }
        public static string CLAVE_SISTEMA { get; set; }
    }

    /// <summary>The signed-in user; its row in the Pass database's Usuarios table gives the initials.</summary>
    public static class gUsuario
    {
        public static string Usuario { get; set; }
        public static string Password { get; set; }

        public static string Iniciales => Row()?["Iniciales"].ToString() ?? string.Empty;

        public static DataRow Row()
        {
            if (!SqlHelper.VerifyDatabaseConnection(CONFIG.PassConnectionString)) return null;
            DataTable users = SqlHelper.Table(SqlHelper.Open(CONFIG.PassConnectionString), "Usuarios", "Id:int", "Usuario", "Iniciales");
            return users.AsEnumerable().FirstOrDefault(r => string.Equals(r["Usuario"].ToString(), Usuario, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
