using System.Data;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    /// <summary>
    /// Checks on the Espirit database the vouchers are exported to.
    /// </summary>
    public class CLS_ExportarEspirit_BAL
    {
        public bool VerificaConexionEspirit(string connectionString)
        {
            return SqlHelper.VerifyDatabaseConnection(connectionString);
        }

        /// <summary>
        /// True when no table of the database holds a row.
        /// </summary>
        public bool CompruebaBaseVaciaEspirit(string connectionString)
        {
            return SqlHelper.Open(connectionString).Tables.Cast<DataTable>().All(t => t.Rows.Count == 0);
        }
    }
}
