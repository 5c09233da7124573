/*
 * Shows, for one agrupación, its vouchers of the given month and year along with their count and
 * total. The Load event runs LoadReport, so AgrupacionId, GroupName, Anio, Mes and _ProgramName
 * must be set before the form is shown. _ProgramName chooses between the SAT business classes and
 * the base ones. The report keeps only the vouchers of that agrupación that are not cancelled.
 */
using System.Linq;
using System.Windows.Forms;
using AuditaNETVeltevikCore.BusinessLayer;
using AuditaNETVeltevikCore.EntityObjects;
using GuardataVeltevikCore.BusinessLayer;
using GuardataVeltevikCore.EntityObjects;

namespace AuditaNETVeltevik.Forms.Clasificaciones
{
    /// <summary>
    /// Reporte de una clasificación: los comprobantes de la agrupación en el año y mes, con su total,
    /// del programa indicado (AuditaNET lee los libros del SAT, Guardata los suyos).
    /// </summary>
    public class xANC320010 : Form
    {
        public int AgrupacionId { get; set; }
        public string GroupName { get; set; }
        public bool ShowConfigurationButtons { get; set; } = true;
        public int Anio { get; set; }
        public int Mes { get; set; }
        public string _ProgramName { get; set; }
        internal readonly DataGridView ComprobantesGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        internal readonly Label TotalLabel = new Label { Dock = DockStyle.Bottom, Height = 24 };

        public xANC320010()
        {
            Width = 900;
            Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(ComprobantesGrid);
            Controls.Add(TotalLabel);
            Load += (s, e) => LoadReport();
        }

        internal void LoadReport()
        {
            // The comparison is exact and case-sensitive, and any other value, including null,
            // takes the base classes.
            bool auditaNET = _ProgramName == "AuditaNET";
            CLS_AgrupacionesBAL agrupacionesBAL = auditaNET ? new CLS_AgrupacionesSAT_BAL() : new CLS_AgrupacionesBAL();
            CLS_gMaestraBAL gMaestraBAL = auditaNET ? new CLS_gMaestraSAT_BAL() : new CLS_gMaestraBAL();
            CLS_gMaestraInfo.FieldNames fields = auditaNET ? new CLS_gMaestraSATFieldNames() : new CLS_gMaestraInfo.FieldNames();
            CLS_AgrupacionesInfo agrupacion = agrupacionesBAL.GetEntityObjects(AgrupacionId);
            Text = string.Format("{0} - {1} {2}/{3}", _ProgramName, GroupName, Mes, Anio);
            // An id with no agrupación gives an empty list, so the label reads "0 comprobantes
            // Total: 0.00"; otherwise the month's vouchers are fetched for the agrupación's origin
            // and filtered by id here.
            var list = agrupacion == null ? new System.Collections.Generic.List<CLS_gMaestraInfo>()
                : gMaestraBAL.GetEntityObjectsbyMesAño(Mes, Anio, false, fields, auditaNET ? 1 : 0, agrupacion.Origen).FindAll(x => x.AgrupacionId == AgrupacionId && !x.Cancelado);
            // The anonymous projection limits the read-only grid to these columns.
            ComprobantesGrid.DataSource = list.Select(x => new { x.ID, x.Serie, x.Folio, x.uuid, x.RFCEmisor, x.RFCReceptor, x.Cancelado, x.Subtotal, x.Iva, x.Total }).ToList();
            TotalLabel.Text = string.Format("{0} comprobantes   Total: {1:N2}", list.Count, list.Sum(x => x.Total));
        }
    }
}
