using GuardataVeltevikCore.BusinessLayer;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    /// <summary>
    /// Agrupaciones of the vouchers downloaded from the SAT: the Guardata business layer,
    /// pointed at the AgrupacionesSAT table.
    /// </summary>
    public class CLS_AgrupacionesSAT_BAL : CLS_AgrupacionesBAL
    {
        public CLS_AgrupacionesSAT_BAL()
        {
            base.TableName = "AgrupacionesSAT";
        }
    }
}
