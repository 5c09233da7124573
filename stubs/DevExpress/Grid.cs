// Stand-in for the DevExpress XtraGrid and XtraPivotGrid (DevExpress can't be had here): a
// GridView shows the rows of its DataSource in a Windows Forms DataGridView in virtual mode, with
// its columns, groups, auto-filter row, find panel, summaries footer, events and XML layouts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>Hosts its MainView; DataSource is a list of objects or a DataTable.</summary>
    public class GridControl : UserControl
    {
        object dataSource;
        GridView mainView;

        public object DataSource
        {
            get => dataSource;
            set { dataSource = value; mainView?.SetSource(value); }
        }

        public GridView MainView
        {
            get => mainView;
            set
            {
                mainView = value;
                Controls.Clear();
                Controls.AddRange(value.Parts);
                value.SetSource(dataSource);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        internal GridView View;
        internal int visibleIndex = -1, width = 75;
        string fieldName = "", caption, autoFilterText = "";
        int groupIndex = -1;
        UnboundColumnType unboundType;
        RepositoryItem columnEdit;

        public string Name { get; set; }
        public string FieldName { get => fieldName; set { fieldName = value; Changed(); } }
        public string Caption { get => string.IsNullOrEmpty(caption) ? fieldName : caption; set { caption = value; Changed(); } }

        /// <summary>A column is shown while its VisibleIndex is 0 or more; showing one puts it last.</summary>
        public bool Visible
        {
            get => visibleIndex >= 0;
            set { if (value != Visible) VisibleIndex = value ? int.MaxValue : -1; }
        }

        /// <summary>Position among the shown columns; setting it moves the column there, -1 hides it.</summary>
        public int VisibleIndex { get => visibleIndex; set { visibleIndex = value; View?.Reorder(this); } }

        public int Width { get => width; set { width = value; View?.ColumnResized(this); } }
        public int AbsoluteIndex => View == null ? -1 : View.Columns.IndexOf(this);

        /// <summary>Rows are grouped by the columns whose GroupIndex is 0 or more, in that order.</summary>
        public int GroupIndex { get => groupIndex; set { groupIndex = value; Changed(); } }

        public UnboundColumnType UnboundType { get => unboundType; set { unboundType = value; Changed(); } }
        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; Changed(); } }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public GridColumnSummaryItem SummaryItem { get; } = new GridColumnSummaryItem();

        /// <summary>Text of the column's cell in the auto-filter row: rows whose text does not contain it are hidden.</summary>
        public string AutoFilterText
        {
            get => autoFilterText;
            set { autoFilterText = value ?? ""; View?.RefreshRows(); }
        }

        void Changed() => View?.ColumnsChanged();
    }

    /// <summary>The column's total in the grid's footer: DisplayFormat formats the sum (or count) of FieldName's values.</summary>
    public class GridColumnSummaryItem
    {
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
        public SummaryItemType SummaryType { get; set; }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        readonly List<GridColumn> list = new List<GridColumn>();
        readonly GridView view;

        internal GridColumnCollection(GridView view) { this.view = view; }

        /// <summary>The column with that field name, or null.</summary>
        public GridColumn this[string fieldName] => list.FirstOrDefault(c => c.FieldName == fieldName);

        public int IndexOf(GridColumn column) => list.IndexOf(column);

        /// <summary>Adds a hidden column bound to that field.</summary>
        public GridColumn AddField(string fieldName)
        {
            GridColumn column = new GridColumn { FieldName = fieldName };
            Add(column);
            return column;
        }

        public void Add(GridColumn column)
        {
            list.Add(column);
            column.View = view;
            view.Reorder(column);
        }

        public void AddRange(params GridColumn[] columns)
        {
            view.BeginUpdate();
            foreach (GridColumn column in columns)
                Add(column);
            view.EndUpdate(true);
        }

        public void RemoveAt(int absoluteIndex)
        {
            list[absoluteIndex].View = null;
            list.RemoveAt(absoluteIndex);
            view.Reorder(null);
        }

        public IEnumerator<GridColumn> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>Asks the value of an unbound column's cell for the row object Row.</summary>
    public class CustomColumnDataEventArgs : EventArgs
    {
        internal CustomColumnDataEventArgs(GridColumn column, object row) { Column = column; Row = row; }
        public GridColumn Column { get; }
        /// <summary>
        /// This is always true because this stub only asks for cell values. DevExpress also raises
        /// CustomUnboundColumnData with IsSetData when an unbound cell is edited.
        /// </summary>
        public bool IsGetData => true;
        public object Row { get; }
        public object Value { get; set; }
    }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        internal CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText)
        {
            Column = column;
            Value = value;
            DisplayText = displayText;
        }

        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class RowStyleEventArgs : EventArgs
    {
        internal RowStyleEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class GridOptionsView
    {
        readonly GridView view;
        bool showPreview, showAutoFilterRow;

        internal GridOptionsView(GridView view) { this.view = view; }

        /// <summary>Shows under each row the text of the view's PreviewFieldName.</summary>
        public bool ShowPreview { get => showPreview; set { showPreview = value; view.RefreshRows(true); } }

        /// <summary>Shows the auto-filter row above the rows; hiding it drops its filters.</summary>
        public bool ShowAutoFilterRow
        {
            get => showAutoFilterRow;
            set
            {
                showAutoFilterRow = value;
                if (!value)
                    foreach (GridColumn column in view.Columns)
                        column.AutoFilterText = "";
                view.RefreshRows(true);
            }
        }
    }

    /// <summary>
    /// Shows the rows that pass the auto-filter row and the find panel, grouped by the group columns.
    /// A row handle is a row's place among those rows, in the order shown; group rows have negative
    /// handles. The DataGridView (DisplayGrid) is in virtual mode, so cells always show current values.
    /// </summary>
    public class GridView
    {
        const int RowHeight = 22, PreviewHeight = 18;
        readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            AllowUserToOrderColumns = true, AllowUserToResizeRows = false, RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, BackgroundColor = SystemColors.Window
        };
        readonly Panel findPanel = new Panel { Dock = DockStyle.Top, Height = 30, Visible = false };
        readonly TextBox findBox = new TextBox { Location = new Point(60, 4), Width = 250 };
        readonly Label footer = new Label { Dock = DockStyle.Bottom, Height = 22, TextAlign = ContentAlignment.MiddleRight, Visible = false };
        readonly List<Line> lines = new List<Line>();
        readonly HashSet<string> toggledGroups = new HashSet<string>();
        IList list;
        List<object> rows = new List<object>();
        bool expandAll, findVisible, building;
        int updating, groupCount;

        /// <summary>A shown row: a data row (Key null) or a group row.</summary>
        struct Line
        {
            public int Handle, Level;
            public string Key, Text;
        }

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            OptionsView = new GridOptionsView(this);
            grid.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
            findPanel.Controls.Add(new Label { Text = "Buscar:", Location = new Point(6, 7), AutoSize = true });
            findPanel.Controls.Add(findBox);
            findBox.TextChanged += (s, e) => RefreshRows();
            grid.CellValueNeeded += Grid_CellValueNeeded;
            grid.CellValuePushed += (s, e) =>
            {
                if (IsFilterRow(e.RowIndex) && grid.Columns[e.ColumnIndex].Tag is GridColumn c)
                    c.AutoFilterText = Convert.ToString(e.Value);
            };
            // Only the text cells of the auto-filter row accept edits in this stub, so data cells
            // stay read-only. A DevExpress GridView lets the user edit cells unless its options
            // forbid it.
            grid.CellBeginEdit += (s, e) => e.Cancel = !IsFilterRow(e.RowIndex) || !(grid.Columns[e.ColumnIndex] is DataGridViewTextBoxColumn);
            grid.CellClick += Grid_CellClick;
            grid.CellFormatting += Grid_CellFormatting;
            grid.CellPainting += Grid_CellPainting;
            grid.RowPostPaint += Grid_RowPostPaint;
            grid.ColumnWidthChanged += (s, e) =>
            {
                if (!building && e.Column.Tag is GridColumn c)
                {
                    c.width = e.Column.Width;
                    RaiseLayout();
                }
            };
            grid.ColumnDisplayIndexChanged += (s, e) => { if (!building) ColumnsMoved(); };
        }

        public GridColumnCollection Columns { get; }
        public GridOptionsView OptionsView { get; }

        /// <summary>Field whose text the preview shows under each row.</summary>
        public string PreviewFieldName { get; set; }

        public IEnumerable<GridColumn> VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex);

        /// <summary>Number of data rows that pass the filters.</summary>
        public int RowCount => rows.Count;

        /// <summary>The grid that shows the view.</summary>
        public DataGridView DisplayGrid => grid;

        public event EventHandler<CustomColumnDataEventArgs> CustomUnboundColumnData;
        public event EventHandler<CustomColumnDisplayTextEventArgs> CustomColumnDisplayText;
        public event EventHandler<RowStyleEventArgs> RowStyle;

        /// <summary>Raised when columns are shown, hidden, moved, resized, added or removed (not when layouts are restored).</summary>
        public event EventHandler Layout;

        internal Control[] Parts => new Control[] { grid, findPanel, footer };
        int Offset => OptionsView.ShowAutoFilterRow ? 1 : 0;

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < rows.Count ? rows[rowHandle] : null;

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            object row = GetRow(rowHandle);
            return row == null || column == null ? null : Value(row, column);
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            object row = GetRow(rowHandle);
            return row == null || column == null ? "" : Text(row, column);
        }

        /// <summary>Handle of the row at that index of DisplayGrid; int.MinValue for the auto-filter row.</summary>
        public int RowHandleAt(int gridRowIndex)
        {
            int i = gridRowIndex - Offset;
            return i >= 0 && i < lines.Count ? lines[i].Handle : int.MinValue;
        }

        public bool IsFindPanelVisible => findVisible;

        /// <summary>Text of the find panel: rows whose shown cells do not contain it are hidden.</summary>
        public string FindFilterText { get => findBox.Text; set => findBox.Text = value; }

        public void ShowFindPanel()
        {
            findVisible = findPanel.Visible = true;
            findBox.Focus();
        }

        public void HideFindPanel()
        {
            findVisible = findPanel.Visible = false;
            FindFilterText = "";
        }

        public void ExpandAllGroups() => SetAllGroups(true);
        public void CollapseAllGroups() => SetAllGroups(false);

        public void BestFitColumns()
        {
            building = true;
            foreach (DataGridViewColumn d in grid.Columns)
                if (d.Tag is GridColumn c)
                {
                    grid.AutoResizeColumn(d.Index, DataGridViewAutoSizeColumnMode.AllCells);
                    c.width = d.Width;
                }
            building = false;
            RaiseLayout();
        }

        /// <summary>
        /// Opens, without waiting, a window with the pages of the shown columns and filtered rows (drawn
        /// here, so no printer is needed) and a button that prints them.
        /// </summary>
        public void ShowPrintPreview()
        {
            Form preview = new Form { Text = "Vista de impresión", Size = new Size(900, 650) };
            FlowLayoutPanel pages = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = SystemColors.AppWorkspace
            };
            int next = 0;
            do
            {
                Bitmap page = new Bitmap(1100, 850);
                using (Graphics graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    next = PrintPage(graphics, new Rectangle(50, 50, 1000, 750), next);
                }
                pages.Controls.Add(new PictureBox { Image = page, SizeMode = PictureBoxSizeMode.AutoSize });
            } while (next < RowCount);
            Button print = new Button { Text = "Imprimir", Dock = DockStyle.Top };
            print.Click += (s, e) =>
            {
                PrintDocument document = new PrintDocument();
                int row = 0;
                document.DefaultPageSettings.Landscape = true;
                document.PrintPage += (ps, pe) => pe.HasMorePages = (row = PrintPage(pe.Graphics, pe.MarginBounds, row)) < RowCount;
                try { document.Print(); }
                catch (Exception ex) { MessageBox.Show(ex.Message, preview.Text); }
            };
            preview.FormClosed += (s, e) =>
            {
                foreach (PictureBox picture in pages.Controls)
                    picture.Image.Dispose();
            };
            preview.Controls.Add(pages);
            preview.Controls.Add(print);
            preview.Show();
        }

        /// <summary>Draws the captions and the rows from handle first that fit in bounds; returns the next handle.</summary>
        int PrintPage(Graphics graphics, Rectangle bounds, int first)
        {
            List<GridColumn> columns = VisibleColumns.ToList();
            float height = grid.Font.GetHeight(graphics) + 4, y = bounds.Top;
            float scale = Math.Min(1f, bounds.Width / (float)Math.Max(1, columns.Sum(c => c.Width)));
            void PrintLine(Func<GridColumn, string> text, Font font)
            {
                float x = bounds.Left;
                foreach (GridColumn c in columns)
                {
                    graphics.DrawString(text(c), font, Brushes.Black, new RectangleF(x, y, c.Width * scale, height));
                    x += c.Width * scale;
                }
                y += height;
            }
            using (Font bold = new Font(grid.Font, FontStyle.Bold))
                PrintLine(c => c.Caption, bold);
            int next = first;
            for (; next < RowCount && (y + height <= bounds.Bottom || next == first); next++)
                PrintLine(c => GetRowCellDisplayText(next, c), grid.Font);
            return next;
        }

        /// <summary>Writes each column's field name, caption, visible, visible index, width and group index.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            // Only these six column settings are written, in this stub's own XML. DevExpress
            // layouts use another format and also keep view settings such as the filter and the
            // sorting.
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                writer.WriteStartElement("Layout");
                foreach (GridColumn c in Columns)
                {
                    writer.WriteStartElement("Column");
                    writer.WriteAttributeString("FieldName", c.FieldName);
                    writer.WriteAttributeString("Caption", c.Caption);
                    writer.WriteAttributeString("Visible", XmlConvert.ToString(c.Visible));
                    writer.WriteAttributeString("VisibleIndex", XmlConvert.ToString(c.VisibleIndex));
                    writer.WriteAttributeString("Width", XmlConvert.ToString(c.Width));
                    writer.WriteAttributeString("GroupIndex", XmlConvert.ToString(c.GroupIndex));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>Applies a saved layout to the columns of the same field name; others keep their state.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.Load(stream);
            BeginUpdate();
            try
            {
                foreach (XmlElement e in document.DocumentElement.ChildNodes.OfType<XmlElement>())
                {
                    GridColumn c = Columns[e.GetAttribute("FieldName")];
                    if (c == null)
                        continue;
                    if (e.HasAttribute("Caption")) c.Caption = e.GetAttribute("Caption");
                    if (e.HasAttribute("Width")) c.Width = XmlConvert.ToInt32(e.GetAttribute("Width"));
                    if (e.HasAttribute("GroupIndex")) c.GroupIndex = XmlConvert.ToInt32(e.GetAttribute("GroupIndex"));
                    if (e.HasAttribute("Visible") && !XmlConvert.ToBoolean(e.GetAttribute("Visible"))) c.VisibleIndex = -1;
                    else if (e.HasAttribute("VisibleIndex")) c.VisibleIndex = XmlConvert.ToInt32(e.GetAttribute("VisibleIndex"));
                }
            }
            finally
            {
                EndUpdate(false);
            }
        }

        public void SaveLayoutToXml(string path)
        {
            using (FileStream stream = File.Create(path))
                SaveLayoutToStream(stream);
        }

        public void RestoreLayoutFromXml(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                RestoreLayoutFromStream(stream);
        }

        internal void SetSource(object dataSource)
        {
            list = (dataSource as IListSource)?.GetList() ?? dataSource as IList;
            expandAll = false;
            toggledGroups.Clear();
            BuildColumns();
            RefreshRows(true);
        }

        internal void BeginUpdate() => updating++;

        internal void EndUpdate(bool raiseLayout)
        {
            if (--updating > 0)
                return;
            int index = 0;
            foreach (GridColumn c in VisibleColumns.ToList())
                c.visibleIndex = index++;
            BuildColumns();
            RefreshRows(true);
            if (raiseLayout)
                RaiseLayout();
        }

        /// <summary>Puts a column whose VisibleIndex was set at that place and numbers the shown columns again.</summary>
        internal void Reorder(GridColumn moved)
        {
            if (updating > 0)
                return;
            List<GridColumn> order = VisibleColumns.Where(c => c != moved).ToList();
            if (moved != null && moved.Visible)
                order.Insert(Math.Min(moved.visibleIndex, order.Count), moved);
            for (int i = 0; i < order.Count; i++)
                order[i].visibleIndex = i;
            ColumnsChanged();
        }

        internal void ColumnsChanged()
        {
            if (updating > 0)
                return;
            BuildColumns();
            RefreshRows(true);
            RaiseLayout();
        }

        internal void ColumnResized(GridColumn column)
        {
            DataGridViewColumn d = grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(x => x.Tag == column);
            if (d != null)
            {
                building = true;
                d.Width = column.width;
                building = false;
            }
            RaiseLayout();
        }

        /// <summary>Filters, sorts by the group columns and groups the rows, then shows them.</summary>
        internal void RefreshRows(bool recreate = false)
        {
            if (updating > 0)
                return;
            List<GridColumn> groupBy = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
            IEnumerable<object> found = (list ?? new object[0]).Cast<object>().Where(Matches);
            if (groupBy.Count > 0)
                found = groupBy.Skip(1).Aggregate(found.OrderBy(r => Text(r, groupBy[0])), (o, c) => o.ThenBy(r => Text(r, c)));
            rows = found.ToList();
            lines.Clear();
            groupCount = 0;
            AddLines(Enumerable.Range(0, rows.Count), groupBy, 0, "");
            if (grid.Columns.Count > 0)
            {
                if (recreate)
                {
                    grid.Rows.Clear();
                    grid.RowTemplate.Height = RowHeight + (OptionsView.ShowPreview ? PreviewHeight : 0);
                }
                grid.RowCount = lines.Count + Offset;
                if (recreate && Offset > 0)
                    grid.Rows[0].Frozen = true;
                grid.Invalidate();
            }
            footer.Text = string.Join("    ", VisibleColumns.Where(c => c.SummaryItem.SummaryType != SummaryItemType.None)
                .Select(c => c.Caption + ": " + string.Format(c.SummaryItem.DisplayFormat ?? "{0}", Summary(c))));
            // This stub shows the footer whenever a shown column has a summary. DevExpress shows
            // it only when OptionsView.ShowFooter is set.
            footer.Visible = footer.Text != "";
        }

        void AddLines(IEnumerable<int> handles, List<GridColumn> groupBy, int level, string path)
        {
            if (level == groupBy.Count)
            {
                lines.AddRange(handles.Select(h => new Line { Handle = h }));
                return;
            }
            GridColumn c = groupBy[level];
            foreach (IGrouping<string, int> g in handles.GroupBy(h => Text(rows[h], c)))
            {
                string key = path + "\n" + g.Key;
                lines.Add(new Line { Handle = -1 - groupCount++, Level = level, Key = key, Text = $"{c.Caption}: {g.Key} ({g.Count()})" });
                if (IsExpanded(key))
                    AddLines(g, groupBy, level + 1, key);
            }
        }

        bool IsExpanded(string groupKey) => expandAll != toggledGroups.Contains(groupKey);

        void SetAllGroups(bool expanded)
        {
            expandAll = expanded;
            toggledGroups.Clear();
            RefreshRows();
        }

        bool IsFilterRow(int gridRowIndex) => Offset > 0 && gridRowIndex == 0;

        bool Matches(object row)
        {
            foreach (GridColumn c in Columns)
                if (c.AutoFilterText != "" && !Contains(Text(row, c), c.AutoFilterText))
                    return false;
            return FindFilterText == "" || VisibleColumns.Any(c => Contains(Text(row, c), FindFilterText));
        }

        static bool Contains(string text, string part) => text.IndexOf(part, StringComparison.CurrentCultureIgnoreCase) >= 0;

        object Value(object row, GridColumn column)
        {
            if (column.UnboundType == UnboundColumnType.Bound)
                return TypeDescriptor.GetProperties(row).Find(column.FieldName, true)?.GetValue(row);
            CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(column, row);
            CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        string Text(object row, GridColumn column)
        {
            object value = Value(row, column);
            FormatInfo format = column.DisplayFormat;
            string text = value is IFormattable f && format.FormatType != FormatType.None && !string.IsNullOrEmpty(format.FormatString)
                ? f.ToString(format.FormatString, null) : Convert.ToString(value);
            if (CustomColumnDisplayText == null)
                return text;
            CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs(column, value, text);
            CustomColumnDisplayText(this, e);
            return e.DisplayText ?? "";
        }

        object Summary(GridColumn column)
        {
            if (column.SummaryItem.SummaryType == SummaryItemType.Count)
                return rows.Count;
            GridColumn source = Columns[column.SummaryItem.FieldName ?? column.FieldName] ?? column;
            return rows.Select(r => Value(r, source)).Sum(v => v == null || v is DBNull || v is string ? 0m : Convert.ToDecimal(v));
        }

        void RaiseLayout()
        {
            if (updating == 0)
                Layout?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the visible columns in order, after any columns of others (such as a row selector).</summary>
        void BuildColumns()
        {
            building = true;
            foreach (DataGridViewColumn d in grid.Columns.Cast<DataGridViewColumn>().Where(d => d.Tag is GridColumn).ToList())
                grid.Columns.Remove(d);
            PropertyDescriptorCollection properties = list == null ? null : ListBindingHelper.GetListItemProperties(list);
            foreach (GridColumn c in VisibleColumns)
            {
                Type type = properties?.Find(c.FieldName, true)?.PropertyType;
                bool check = c.ColumnEdit is RepositoryItemCheckEdit || c.UnboundType == UnboundColumnType.Boolean || type == typeof(bool) || type == typeof(bool?);
                DataGridViewColumn d = check ? new DataGridViewCheckBoxColumn { ThreeState = true } : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                d.HeaderText = c.Caption;
                d.Width = c.Width;
                d.Tag = c;
                // Headers don't sort and there is no group panel, so the user can't sort or group
                // rows, which a DevExpress GridView allows by default. Row order here comes only
                // from the group columns.
                d.SortMode = DataGridViewColumnSortMode.NotSortable;
                if (c.ColumnEdit is RepositoryItemMemoEdit)
                    d.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                grid.Columns.Add(d);
            }
            building = false;
        }

        /// <summary>After the user drags a column, takes the shown order as the columns' visible indexes.</summary>
        void ColumnsMoved()
        {
            List<GridColumn> order = grid.Columns.Cast<DataGridViewColumn>().Where(d => d.Tag is GridColumn)
                .OrderBy(d => d.DisplayIndex).Select(d => (GridColumn)d.Tag).ToList();
            bool changed = false;
            for (int i = 0; i < order.Count; i++)
                if (order[i].visibleIndex != i)
                {
                    order[i].visibleIndex = i;
                    changed = true;
                }
            if (changed)
                RaiseLayout();
        }

        void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (!(grid.Columns[e.ColumnIndex].Tag is GridColumn c))
                return;
            bool check = grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn;
            int handle = RowHandleAt(e.RowIndex);
            if (IsFilterRow(e.RowIndex))
                e.Value = !check ? c.AutoFilterText : (object)(c.AutoFilterText == "" ? CheckState.Indeterminate
                    : c.AutoFilterText == bool.TrueString ? CheckState.Checked : CheckState.Unchecked);
            else if (handle >= 0)
                e.Value = !check ? Text(rows[handle], c) : (object)(Equals(Value(rows[handle], c), true) ? CheckState.Checked : CheckState.Unchecked);
        }

        /// <summary>A click on a group row opens or closes it; on a check box of the auto-filter row it steps through any, checked, unchecked.</summary>
        void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            int handle = RowHandleAt(e.RowIndex);
            if (IsFilterRow(e.RowIndex) && grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn && grid.Columns[e.ColumnIndex].Tag is GridColumn c)
                c.AutoFilterText = c.AutoFilterText == "" ? bool.TrueString : c.AutoFilterText == bool.TrueString ? bool.FalseString : "";
            else if (handle < 0 && handle != int.MinValue)
            {
                string key = lines[e.RowIndex - Offset].Key;
                if (!toggledGroups.Remove(key))
                    toggledGroups.Add(key);
                RefreshRows();
            }
        }

        void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            int handle = RowHandleAt(e.RowIndex);
            if (IsFilterRow(e.RowIndex))
            {
                e.CellStyle.BackColor = e.CellStyle.SelectionBackColor = Color.LightYellow;
                e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor;
            }
            else if (handle < 0)
                e.CellStyle.BackColor = SystemColors.Control;
            else
            {
                RowStyleEventArgs style = new RowStyleEventArgs(handle);
                RowStyle?.Invoke(this, style);
                // Only BackColor of the appearance is applied in this stub. BackColor2, which
                // DevExpress paints as a gradient with BackColor, is ignored.
                if (!style.Appearance.BackColor.IsEmpty)
                    e.CellStyle.BackColor = style.Appearance.BackColor;
                if (OptionsView.ShowPreview)
                    e.CellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
            }
        }

        /// <summary>Group rows paint no cells: their text is drawn across the row.</summary>
        void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            int handle = e.RowIndex < 0 ? 0 : RowHandleAt(e.RowIndex);
            if (handle >= 0 || handle == int.MinValue)
                return;
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
            e.Handled = true;
        }

        void Grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            int i = e.RowIndex - Offset;
            if (i < 0 || i >= lines.Count)
                return;
            Line line = lines[i];
            Rectangle b = e.RowBounds;
            if (line.Key != null)
                TextRenderer.DrawText(e.Graphics, (IsExpanded(line.Key) ? "[-] " : "[+] ") + line.Text, grid.Font,
                    new Rectangle(b.X + 4 + 16 * line.Level, b.Y, b.Width, b.Height), Color.Black, TextFormatFlags.VerticalCenter);
            else if (OptionsView.ShowPreview)
                TextRenderer.DrawText(e.Graphics, Convert.ToString(GetRowCellValue(line.Handle, Columns[PreviewFieldName ?? ""])), grid.Font,
                    new Rectangle(b.X + 16, b.Bottom - PreviewHeight, b.Width - 16, PreviewHeight), Color.SteelBlue, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}

namespace DevExpress.XtraPivotGrid
{
    /// <summary>The summary grid: a read-only DataGridView that selects whole rows.</summary>
    public class PivotGridControl : DataGridView
    {
        /// <summary>
        /// A plain read-only grid: none of the fields, areas or pivot summaries of DevExpress's
        /// PivotGridControl exist in this stub.
        /// </summary>
        public PivotGridControl()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            BackgroundColor = SystemColors.Window;
        }
    }
}
