// Stand-in for the maker's grid helpers (LORVAVEX.MINETRA.WinForms.Common): the check-box row
// selector, the Excel export and the saved grid layouts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace LORVAVEX.MINETRA.WinForms.Common
{
    /// <summary>
    /// A check-box column in front of a grid's columns: a click on a row's box selects or unselects it,
    /// a click on the header selects all rows or none. Selected rows are kept in the order selected.
    /// </summary>
    public class GridCheckBoxRowSelector
    {
        readonly GridView view;
        readonly List<object> selected = new List<object>();
        readonly DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn
        {
            Width = 28, ReadOnly = true, Frozen = true, SortMode = DataGridViewColumnSortMode.NotSortable,
            Resizable = DataGridViewTriState.False
        };

        public GridCheckBoxRowSelector(GridView view)
        {
            this.view = view;
            DataGridView grid = view.DisplayGrid;
            grid.Columns.Insert(0, column);
            grid.CellValueNeeded += (s, e) =>
            {
                if (e.ColumnIndex == column.Index)
                    e.Value = selected.Contains(view.GetRow(view.RowHandleAt(e.RowIndex)));
            };
            grid.CellClick += (s, e) =>
            {
                int handle = e.RowIndex < 0 ? int.MinValue : view.RowHandleAt(e.RowIndex);
                if (e.ColumnIndex == column.Index && handle >= 0)
                    SelectRow(handle, !selected.Contains(view.GetRow(handle)));
            };
            grid.ColumnHeaderMouseClick += (s, e) =>
            {
                if (e.ColumnIndex == column.Index)
                    if (IsSelectedAll) ClearSelection(); else SelectAll();
            };
            Changed();
        }

        public int SelectedCount => selected.Count;

        /// <summary>True while every row is selected through the select-all box.</summary>
        public bool IsSelectedAll { get; private set; }

        public object GetSelectedRow(int index) => selected[index];

        public void SelectRow(int rowHandle, bool select)
        {
            object row = view.GetRow(rowHandle);
            if (row == null)
                return;
            if (!select)
            {
                selected.Remove(row);
                IsSelectedAll = false;
            }
            else if (!selected.Contains(row))
                selected.Add(row);
            Changed();
        }

        /// <summary>Selects every row that passes the grid's filters.</summary>
        public void SelectAll()
        {
            for (int handle = 0; handle < view.RowCount; handle++)
                if (!selected.Contains(view.GetRow(handle)))
                    selected.Add(view.GetRow(handle));
            IsSelectedAll = true;
            Changed();
        }

        public void ClearSelection()
        {
            selected.Clear();
            IsSelectedAll = false;
            Changed();
        }

        void Changed()
        {
            column.HeaderText = IsSelectedAll ? "[x]" : "[ ]";
            view.DisplayGrid.Invalidate();
        }
    }

    public static class CLS_Excel
    {
        const string Ns = "urn:schemas-microsoft-com:office:spreadsheet";

        /// <summary>
        /// Writes the grid's shown columns and filtered rows, as shown, to an Excel (SpreadsheetML)
        /// file in the temp folder and asks the system to open it; a machine with no viewer just keeps the file.
        /// </summary>
        public static void ExportAndOpenExcelFile(GridControl grid)
        {
            GridView view = grid.MainView;
            List<GridColumn> columns = view.VisibleColumns.ToList();
            string path = Path.Combine(Path.GetTempPath(), $"{grid.Name}_{DateTime.Now:yyyyMMddHHmmssfff}.xls");
            using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", Ns);
                writer.WriteAttributeString("xmlns", "ss", null, Ns);
                writer.WriteStartElement("", "Worksheet", Ns);
                writer.WriteAttributeString("ss", "Name", Ns, "Hoja1");
                writer.WriteStartElement("", "Table", Ns);
                WriteRow(writer, columns.Select(c => c.Caption));
                for (int handle = 0; handle < view.RowCount; handle++)
                    WriteRow(writer, columns.Select(c => view.GetRowCellDisplayText(handle, c)));
                writer.WriteEndDocument();
            }
            try { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); }
            catch { }
        }

        static void WriteRow(XmlWriter writer, IEnumerable<string> cells)
        {
            writer.WriteStartElement("", "Row", Ns);
            foreach (string cell in cells)
            {
                writer.WriteStartElement("", "Cell", Ns);
                writer.WriteStartElement("", "Data", Ns);
                writer.WriteAttributeString("ss", "Type", Ns, "String");
                writer.WriteString(cell);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}

namespace LORVAVEX.MINETRA.WinForms.Common.Classes
{
    /// <summary>Grid layouts saved as Temp\v&lt;layout name&gt;.xml under the program's folder.</summary>
    public class CLS_xtraGridControl
    {
        public static string GetLayoutName(string formName, string suffix) => formName + "_" + suffix;

        public void SaveDevexpressLayout(string layoutName, GridView view)
        {
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Temp"));
            view.SaveLayoutToXml(LayoutPath(layoutName));
        }

        public void RestoreDevexpressLayout(string layoutName, GridView view)
        {
            if (File.Exists(LayoutPath(layoutName)))
                view.RestoreLayoutFromXml(LayoutPath(layoutName));
        }

        static string LayoutPath(string layoutName) => Path.Combine(Application.StartupPath, "Temp", "v" + layoutName + ".xml");
    }
}
