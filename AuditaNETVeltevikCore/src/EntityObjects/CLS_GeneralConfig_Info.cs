using GuardataVeltevikCore.EntityObjects;

namespace AuditaNETVeltevikCore.EntityObjects
{
    /// <summary>
    /// AuditaNET's general settings: Guardata's, where the output file name format is called
    /// FormatOutputName.
    /// </summary>
    public class CLS_GeneralConfig_Info : CLS_GeneralConfigInfo
    {
        public string FormatOutputName
        {
            get { return ExportNameFormat; }
            set { ExportNameFormat = value; }
        }
    }
}
