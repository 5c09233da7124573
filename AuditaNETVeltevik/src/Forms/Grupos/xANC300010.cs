/*
 * Creates a group from the name the user types and stores in it the ids of the vouchers in
 * gMaestraList, for MesProceso and AnioProceso. The caller sets these values and the settings
 * before the form opens. Saving the name yields the group id, and the voucher ids are saved under
 * that id afterwards, so the two saves must stay in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GuardataVeltevikCore.EntityObjects;

namespace AuditaNETVeltevik.Forms.Grupos
{
    /// <summary>
    /// Crea un grupo con el nombre capturado y guarda en él los comprobantes seleccionados, para el
    /// mes y año de proceso.
    /// </summary>
    public class xANC300010 : Form
    {
        public xANC110012.SatelliteType CurrentSatellite { get; set; }
        public xANC110012.GeneralSettings CurrentSettings { get; set; }
        public xANC110010_MISATIX.SatelliteType CurrentSatellite_Misatix { get; set; }
        public xANC110010_MISATIX.GeneralSettings CurrentSettings_Misatix { get; set; }
        public List<CLS_gMaestraInfo> gMaestraList { get; set; }
        public int MesProceso { get; set; }
        public int AnioProceso { get; set; }
        internal readonly TextBox NombreTextBox = new TextBox { Dock = DockStyle.Top };
        internal readonly Button GuardarButton = new Button { Text = "Guardar", Dock = DockStyle.Bottom };

        public xANC300010()
        {
            Text = "Crear grupo";
            Height = 120;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(NombreTextBox);
            Controls.Add(GuardarButton);
            GuardarButton.Click += GuardarButton_Click;
        }

        private void GuardarButton_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only name leaves the form open with nothing saved.
            if (string.IsNullOrWhiteSpace(NombreTextBox.Text))
            {
                MessageBox.Show("Debe capturar el nombre del grupo.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // CurrentSettings itself must be non-null even when its business objects are null,
            // because the member access comes before the fallback to CurrentSettings_Misatix.
            var nombresBAL = CurrentSettings.GruposNombresBAL ?? CurrentSettings_Misatix.GruposNombresBAL;
            var gruposBAL = CurrentSettings.GruposBAL ?? CurrentSettings_Misatix.GruposBAL;
            int grupoId = nombresBAL.Save(NombreTextBox.Text.Trim(), MesProceso, AnioProceso);
            // Null entries in the list are skipped; only the remaining vouchers' ids are stored.
            gruposBAL.Save(grupoId, gMaestraList.Where(x => x != null).Select(x => x.ID).ToList());
            // Setting DialogResult closes a form shown with ShowDialog and tells the caller that
            // the save happened.
            DialogResult = DialogResult.OK;
        }
    }
}
