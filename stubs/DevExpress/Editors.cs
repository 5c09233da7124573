// Stand-in for DevExpress XtraEditors, its repository items, DevExpress.Utils and DevExpress.Data
// (DevExpress can't be had here): the editors are plain Windows Forms controls.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
    }

    public class SimpleButton : Button { }

    public class SplitContainerControl : SplitContainer { }

    public class SpinEdit : NumericUpDown
    {
        public SpinEdit() { Maximum = 9999; }

        /// <summary>The value, a decimal.</summary>
        public object EditValue { get => Value; set => Value = Convert.ToDecimal(value); }
    }

    /// <summary>A drop-down list; Properties.Items are its items.</summary>
    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties = new RepositoryItemComboBox(Items);
        }

        public RepositoryItemComboBox Properties { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>A column's editor: how a grid shows the column's cells.</summary>
    public class RepositoryItem { }

    public class RepositoryItemComboBox : RepositoryItem
    {
        internal RepositoryItemComboBox(ComboBox.ObjectCollection items) { Items = items; }
        public ComboBox.ObjectCollection Items { get; }
    }

    /// <summary>Shows the column's cells as check boxes.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem { }

    /// <summary>Wraps the column's text on several lines.</summary>
    public class RepositoryItemMemoEdit : RepositoryItem { }

    /// <summary>Shows the column's values as they are.</summary>
    public class RepositoryItemLookUpEdit : RepositoryItem { }
}

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime }

    /// <summary>How a column formats its values: FormatString applies unless FormatType is None.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }
    }

    /// <summary>Colors of a grid row; BackColor, when set, paints the row's cells.</summary>
    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
    }

    /// <summary>A form's set of images (the screens keep theirs empty).</summary>
    public class ImageCollection { }
}

namespace DevExpress.Data
{
    /// <summary>Bound columns read their row's property; the others ask CustomUnboundColumnData.</summary>
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public enum SummaryItemType { None, Sum, Count }
}
