using GuardataVeltevikCore.BusinessLayer;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    /// <summary>
    /// Names of the groups of SAT vouchers: the Guardata business layer, pointed at the
    /// GruposNombresSAT table.
    /// </summary>
    public class CLS_GruposNombresSAT_BAL : CLS_GruposNombresBAL
    {
        public CLS_GruposNombresSAT_BAL()
        {
            base.TableName = "GruposNombresSAT";
        }
    }
}
