/*
 * A dialog that sets the year picked in its spinner on every non-null voucher in gMaestraInfoList
 * and saves each one through gMaestraBal when Aceptar is clicked. The caller must set both
 * properties before the button can be clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GuardataVeltevikCore.BusinessLayer;
using GuardataVeltevikCore.EntityObjects;

namespace AuditaNETVeltevik.Forms
{
    /// <summary>
    /// Mueve los comprobantes seleccionados a otro ejercicio.
    /// </summary>
    public class xANC150010 : Form
    {
        public List<CLS_gMaestraInfo> gMaestraInfoList { get; set; }
        public CLS_gMaestraBAL gMaestraBal { get; set; }
        public xANC110012.SatelliteType CurrentSatellite { get; set; }
        internal readonly NumericUpDown AnioNumericUpDown = new NumericUpDown { Minimum = 2011, Maximum = 2100, Value = DateTime.Now.Year, Dock = DockStyle.Top };
        internal readonly Button AceptarButton = new Button { Text = "Aceptar", Dock = DockStyle.Bottom };

        public xANC150010()
        {
            Text = "Cambiar ejercicio";
            Height = 120;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(AnioNumericUpDown);
            Controls.Add(AceptarButton);
            AceptarButton.Click += AceptarButton_Click;
        }

        private void AceptarButton_Click(object sender, EventArgs e)
        {
            // Each record is saved as soon as its year is set. If Save throws partway, the earlier
            // records stay changed and the dialog stays open without a result.
            foreach (CLS_gMaestraInfo info in gMaestraInfoList.Where(x => x != null))
            {
                info.Año = (int)AnioNumericUpDown.Value;
                gMaestraBal.Save(info, null, null);
            }
            // Setting DialogResult closes a dialog shown with ShowDialog and gives OK to the
            // caller.
            DialogResult = DialogResult.OK;
        }
    }
}
