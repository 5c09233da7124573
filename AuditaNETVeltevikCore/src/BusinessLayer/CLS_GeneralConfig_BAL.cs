using GuardataVeltevikCore.BusinessLayer;
using AuditaNETVeltevikCore.EntityObjects;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    /// <summary>
    /// AuditaNET's general settings: the Guardata business layer, pointed at the GeneralConfigSAT
    /// table.
    /// </summary>
    public class CLS_GeneralConfig_BAL : CLS_GeneralConfigBAL
    {
        public CLS_GeneralConfig_BAL()
        {
            base.TableName = "GeneralConfigSAT";
        }

        public CLS_GeneralConfig_Info GetGeneralConfigInfo()
        {
            return Fill(new CLS_GeneralConfig_Info());
        }
    }
}
