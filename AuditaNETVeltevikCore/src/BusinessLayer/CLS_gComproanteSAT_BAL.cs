using GuardataVeltevikCore.BusinessLayer;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    /// <summary>
    /// Signed details (seal) of the SAT vouchers: the Guardata business layer, pointed at the
    /// gComprobanteSAT table.
    /// </summary>
    public class CLS_gComproanteSAT_BAL : CLS_gComprobanteBAL
    {
        public CLS_gComproanteSAT_BAL()
        {
            base.TableName = "gComprobanteSAT";
        }
    }
}
