using GuardataVeltevikCore.BusinessLayer;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    /// <summary>
    /// Payroll receipts downloaded from the SAT: the Guardata business layer, pointed at the
    /// ReciboSAT table.
    /// </summary>
    public class CLS_ReciboSAT_BAL : CLS_ReciboBAL
    {
        public CLS_ReciboSAT_BAL()
        {
            base.TableName = "ReciboSAT";
        }
    }
}
