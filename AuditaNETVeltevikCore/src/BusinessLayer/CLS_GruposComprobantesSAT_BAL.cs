using GuardataVeltevikCore.BusinessLayer;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    /// <summary>
    /// Members of the groups of SAT vouchers: the Guardata business layer, pointed at the
    /// GruposComprobantesSAT table.
    /// </summary>
    public class CLS_GruposComprobantesSAT_BAL : CLS_GruposComprobantesBAL
    {
        public CLS_GruposComprobantesSAT_BAL()
        {
            base.TableName = "GruposComprobantesSAT";
        }
    }
}
