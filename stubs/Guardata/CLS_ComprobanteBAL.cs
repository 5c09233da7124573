// Stand-in for Guardata's SAT status query (GuardataVeltevikCore CLS_ComprobanteBAL, which asks the
// SAT's web service): answers from table EstatusSAT (UUID, Estatus) of the System database.
using System;
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_ComprobanteBAL
    {
        /// <summary>"VIGENTE" or "CANCELADO" as the SAT has the voucher; "No Encontrado" otherwise.</summary>
        public string EstatusAnteSAT(string RFCEmisor, string RFCReceptor, double Total, string UUID)
        {
            DataRow r = SqlHelper.Table(SqlHelper.Open(CONFIG.SystemConnectionString), "EstatusSAT", "UUID", "Estatus").AsEnumerable()
                .FirstOrDefault(x => string.Equals(x["UUID"].ToString().Trim(), (UUID ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
            string estatus = r?["Estatus"].ToString().Trim().ToUpperInvariant();
            return estatus == "VIGENTE" || estatus == "CANCELADO" ? estatus : "No Encontrado";
        }
    }
}
