/*
 * Lists the groups and, for the selected one, the vouchers stored in it. CurrentSettings must be
 * set before the form is shown, because the Load event reads its group list and the selection
 * handler reads its business objects.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GuardataVeltevikCore.EntityObjects;

namespace AuditaNETVeltevik.Forms.Grupos
{
    /// <summary>
    /// Lista los grupos del satélite y, para el elegido, sus comprobantes.
    /// </summary>
    public class xANC290010 : Form
    {
        public xANC110012.SatelliteType CurrentSatellite { get; set; }
        public xANC110012.GeneralSettings CurrentSettings { get; set; }
        internal readonly ListBox GruposListBox = new ListBox { Dock = DockStyle.Left, Width = 220, DisplayMember = "Nombre" };
        internal readonly DataGridView ComprobantesGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };

        public xANC290010()
        {
            Text = "Grupos";
            Width = 900;
            Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(ComprobantesGrid);
            Controls.Add(GruposListBox);
            Load += (s, e) => GruposListBox.DataSource = CurrentSettings.GruposNombresBAL.GetEntityObjects();
            GruposListBox.SelectedIndexChanged += GruposListBox_SelectedIndexChanged;
        }

        private void GruposListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CLS_GruposNombresInfo grupo = GruposListBox.SelectedItem as CLS_GruposNombresInfo;
            // SelectedItem is null when nothing is selected, and the grid then keeps what it
            // showed before.
            if (grupo == null) return;
            // Each stored voucher id costs one GetEntityObject call; ids that no longer return a
            // voucher are dropped rather than shown as empty rows.
            ComprobantesGrid.DataSource = CurrentSettings.GruposBAL.GetComprobantes(grupo.Id)
                .Select(id => CurrentSettings.m_gMaestraBAL.GetEntityObject(id)).Where(x => x != null)
                .Select(x => new { x.ID, x.Origen, x.Serie, x.Folio, x.uuid, x.RFCEmisor, x.RFCReceptor, x.Total }).ToList();
        }
    }
}
