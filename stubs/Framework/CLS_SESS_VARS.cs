// Stand-in for the maker's session variables (LORVAVEX.MINETRA.WinForms.CLS_SESS_VARS): values handed
// to the calling program in the table SesionVariables (SesionId, Nombre, Valor) of the database its
// ConnectionString names.
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;

namespace LORVAVEX.MINETRA.WinForms
{
    public class CLS_SESS_VARS
    {
        readonly string sessionId;

        public CLS_SESS_VARS(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public string ConnectionString { get; set; }

        /// <summary>Sets the session's variable, adding it when missing.</summary>
        public void putVar(string name, string value)
        {
            DataSet ds = SqlHelper.Open(ConnectionString);
            DataTable vars = SqlHelper.Table(ds, "SesionVariables", "SesionId", "Nombre", "Valor");
            DataRow row = vars.AsEnumerable().FirstOrDefault(r => r["SesionId"].ToString() == sessionId && r["Nombre"].ToString() == name)
                ?? vars.Rows.Add(sessionId, name);
            row["Valor"] = value;
            SqlHelper.Save(ConnectionString, ds);
        }
    }
}
