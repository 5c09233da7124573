/*
 * Builds a five-column summary grid (agrupación text, count, total, subtotal, IVA) from a table of
 * agrupación rows. LoadPivotGridData groups the rows by Origen and adds one bold origin row with
 * the group's sums, then one indented row per agrupación. Each row's Tag keeps the AgrupacionId
 * values it covers. The loading flag keeps the current-cell handler quiet while rows are rebuilt
 * or a cell is set in code. Choose copies the chosen row's ids into AgrupacionIdList and raises
 * FocuserRowChanged. m_Mes, m_anio and IsCancelledVisible feed the title, so they must be set
 * before loading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraPivotGrid;

namespace AuditaNETVeltevik.Controls
{
    /// <summary>
    /// Monthly summary of the vouchers: each origin's row with its totals, followed by the rows of its
    /// agrupaciones. Choosing a row fills AgrupacionIdList with its agrupación, or with all the
    /// agrupaciones of the origin for an origin's row, and raises FocuserRowChanged.
    /// </summary>
    public class CTRL_GeneralAgrupacion : UserControl
    {
        readonly Label titleLabel = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
        readonly Font originFont;
        bool loading;

        public PivotGridControl pivot = new PivotGridControl { Dock = DockStyle.Fill };
        public List<int> AgrupacionIdList = new List<int>();
        public int m_anio;
        public string m_Mes;
        public bool IsCancelledVisible;

        public event EventHandler FocuserRowChanged;

        public CTRL_GeneralAgrupacion()
        {
            pivot.Columns.Add("Agrupacion", "Agrupación");
            pivot.Columns.Add("Num", "Num");
            foreach (string name in new[] { "Total", "Subtotal", "Iva" })
                pivot.Columns.Add(name, name == "Iva" ? "IVA" : name);
            foreach (DataGridViewColumn column in pivot.Columns)
                if (column.Index > 0)
                {
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    // The count column (index 1) shows whole numbers and the three amount columns
                    // show two decimals; the text column keeps its defaults.
                    column.DefaultCellStyle.Format = column.Index == 1 ? "N0" : "N2";
                }
            pivot.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // With the default weight of 100 on the other four columns, the text column takes 200
            // of 600 parts, a third of the width.
            pivot.Columns[0].FillWeight = 200;
            originFont = new Font(pivot.Font, FontStyle.Bold);
            pivot.CurrentCellChanged += (s, e) =>
            {
                // The null check covers the moment the rows are cleared and no cell is current.
                if (!loading && pivot.CurrentCell != null)
                    Choose(pivot.CurrentCell.RowIndex);
            };
            Controls.Add(pivot);
            Controls.Add(titleLabel);
        }

        /// <summary>Shows a summary with columns AgrupacionId, Agrupacion, Origen, Num, Total, Subtotal and Iva.</summary>
        public void LoadPivotGridData(DataTable summary)
        {
            // Rows.Clear and the row adds can move the current cell; with the flag set, Choose is
            // not run against a half-built grid, and the finally clears the flag even on the early
            // return for a null table.
            loading = true;
            try
            {
                pivot.Rows.Clear();
                titleLabel.Text = $"Resumen de {m_Mes} {m_anio}" + (IsCancelledVisible ? " (con canceladas)" : "");
                if (summary == null)
                    return;
                // GroupBy keeps origins in the order they first appear; a DBNull Origen converts
                // to an empty string, so those rows share one group.
                foreach (IGrouping<string, DataRow> origen in summary.Rows.Cast<DataRow>().GroupBy(r => Convert.ToString(r["Origen"])))
                {
                    // The origin row sums every row of its group, so agrupaciones 3 (Num 2) and 7
                    // (Num 5) give an origin row with Num 7 and Tag [3, 7].
                    DataGridViewRow row = AddRow(origen.Key, origen.ToList());
                    row.DefaultCellStyle.Font = originFont;
                    row.DefaultCellStyle.BackColor = Color.Lavender;
                    foreach (DataRow agrupacion in origen)
                        AddRow("    " + agrupacion["Agrupacion"], new List<DataRow> { agrupacion });
                }
            }
            finally
            {
                loading = false;
            }
        }

        /// <summary>Chooses the first row (the first origin's), as done after each load.</summary>
        public void FocusedCellChanged() => FocusRow(0);

        /// <summary>Chooses the row at that index, as a click on it does.</summary>
        public void FocusRow(int index)
        {
            // The flag stops the handler from choosing too, so Choose runs only once, below, and
            // it runs even for an out-of-range index, leaving an empty list.
            loading = true;
            try
            {
                if (index >= 0 && index < pivot.Rows.Count)
                    pivot.CurrentCell = pivot.Rows[index].Cells[0];
            }
            finally
            {
                loading = false;
            }
            Choose(index);
        }

        void Choose(int index)
        {
            // The copy lets callers change AgrupacionIdList without changing the row's Tag; the
            // cast relies on AddRow having set every Tag.
            AgrupacionIdList = index >= 0 && index < pivot.Rows.Count ? new List<int>((List<int>)pivot.Rows[index].Tag) : new List<int>();
            FocuserRowChanged?.Invoke(this, EventArgs.Empty);
        }

        DataGridViewRow AddRow(string text, List<DataRow> rows)
        {
            // A DBNull cell counts as 0 in the sum.
            decimal Sum(string column) => rows.Sum(r => r[column] is DBNull ? 0m : Convert.ToDecimal(r[column]));
            DataGridViewRow row = pivot.Rows[pivot.Rows.Add(text, Sum("Num"), Sum("Total"), Sum("Subtotal"), Sum("Iva"))];
            // Every summary row needs a non-null AgrupacionId, since Convert.ToInt32 throws on
            // DBNull.
            row.Tag = rows.Select(r => Convert.ToInt32(r["AgrupacionId"])).ToList();
            return row;
        }
    }
}
