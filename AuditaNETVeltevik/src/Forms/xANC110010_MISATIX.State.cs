using System;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.WinForms.Common;

namespace AuditaNETVeltevik.Forms
{
    /// <summary>
    /// Estado de la copia anterior de la pantalla de comprobantes que usan sus manejadores; ningún
    /// menú la abre (la pantalla vigente es xANC110012).
    /// </summary>
    public partial class xANC110010_MISATIX : eBookGeneralRibbonForm
    {
        GridCheckBoxRowSelector TempGridCheckMarkSelection;
        GeneralSettings CurrentSettings_MISATIX;
        SatelliteType CurrentSatellite_MISATIX;
        CLS_ReportInfo ReportInfo;
        public int SesionId { get; set; }
        public string stringConexionSINF { get; set; }

        private void loadActualDate()
        {
            AnioSpinEdit.EditValue = DateTime.Now.Year;
            MonthComboBoxEdit.SelectedIndex = DateTime.Now.Month - 1;
        }
    }
}
