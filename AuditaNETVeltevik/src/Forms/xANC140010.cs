/*
 * Lets the user pick an agrupación for a set of vouchers and saves it on each one. When the form
 * loads, it lists only the agrupaciones whose origin matches the first voucher's origin, so the
 * caller should pass vouchers of a single origin. gMaestraInfoList and CurrentSettings must be set
 * before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GuardataVeltevikCore.EntityObjects;

namespace AuditaNETVeltevik.Forms
{
    /// <summary>
    /// Asigna una agrupación a los comprobantes seleccionados: lista las agrupaciones de su origen y
    /// guarda la elegida en cada comprobante.
    /// </summary>
    public class xANC140010 : Form
    {
        public List<CLS_gMaestraInfo> gMaestraInfoList { get; set; }
        public xANC110012.GeneralSettings CurrentSettings { get; set; }
        internal readonly ListBox AgrupacionesListBox = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Nombre" };
        internal readonly Button AsignarButton = new Button { Text = "Asignar", Dock = DockStyle.Bottom };

        public xANC140010()
        {
            Text = "Asignar agrupación";
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(AgrupacionesListBox);
            Controls.Add(AsignarButton);
            Load += (s, e) =>
            {
                // An empty list gives a null origin, so only agrupaciones with a null Origen are
                // listed; the voucher's origin is trimmed, but the agrupación's is compared
                // exactly as stored.
                string origen = gMaestraInfoList.FirstOrDefault()?.Origen?.Trim();
                AgrupacionesListBox.DataSource = CurrentSettings.AgrupacionesBAL.GetEntityObjects().FindAll(x => x.Origen == origen);
            };
            AsignarButton.Click += AsignarButton_Click;
        }

        private void AsignarButton_Click(object sender, EventArgs e)
        {
            CLS_AgrupacionesInfo agrupacion = AgrupacionesListBox.SelectedItem as CLS_AgrupacionesInfo;
            if (agrupacion == null)
            {
                MessageBox.Show("Debe seleccionar una agrupación.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Each voucher object is changed in place, so the caller's list shows the new id.
            // Saves happen one at a time, so if one fails, the vouchers saved before it keep the
            // new agrupación.
            foreach (CLS_gMaestraInfo info in gMaestraInfoList.Where(x => x != null))
            {
                info.AgrupacionId = agrupacion.Id;
                CurrentSettings.m_gMaestraBAL.Save(info, null, null);
            }
            DialogResult = DialogResult.OK;
        }
    }
}
