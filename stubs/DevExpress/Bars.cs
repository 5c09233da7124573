// Stand-in for DevExpress XtraBars and its ribbon (DevExpress can't be had here), built on plain
// Windows Forms tool strips: a ribbon is a tab control, a page group a tool strip, a bar item one
// tool strip item.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    /// <summary>A bar item, shown by its Link: a button of a ribbon group or a label of a status bar.</summary>
    public abstract class BarItem
    {
        bool enabled = true;
        BarItemVisibility visibility;

        protected BarItem(ToolStripItem link, string caption)
        {
            Link = link;
            link.Text = caption;
        }

        public ToolStripItem Link { get; }
        public string Caption { get => Link.Text; set => Link.Text = value; }
        public bool Enabled { get => enabled; set => Link.Enabled = enabled = value; }

        /// <summary>Never takes the item's button out of its group; Always puts it back.</summary>
        public BarItemVisibility Visibility
        {
            get => visibility;
            set { visibility = value; Link.Available = value != BarItemVisibility.Never; }
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem(string caption) : base(new ToolStripButton(), caption)
        {
            Link.Click += (s, e) =>
            {
                if (Enabled && Visibility == BarItemVisibility.Always)
                    PerformClick();
            };
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>Raises ItemClick, as a click on the item's button does while it is enabled and shown.</summary>
        public void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }

    public class BarStaticItem : BarItem
    {
        public BarStaticItem(string caption) : base(new ToolStripStatusLabel(), caption) { }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>The ribbon at the top of a form: one tab per RibbonPage.</summary>
    public class RibbonControl : TabControl
    {
        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 90;
        }
    }

    public class RibbonPage : TabPage
    {
        public RibbonPage(string text, params RibbonPageGroup[] groups) : base(text)
        {
            FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            flow.Controls.AddRange(groups);
            Controls.Add(flow);
        }
    }

    /// <summary>A captioned strip of bar items.</summary>
    public class RibbonPageGroup : ToolStrip
    {
        bool visible = true;

        public RibbonPageGroup(string text, params BarItem[] items)
        {
            Dock = DockStyle.None;
            GripStyle = ToolStripGripStyle.Hidden;
            Items.Add(new ToolStripLabel(text) { ForeColor = SystemColors.GrayText });
            foreach (BarItem item in items)
                Items.Add(item.Link);
        }

        /// <summary>The group's own setting, whether or not its form is shown yet.</summary>
        public new bool Visible { get => visible; set => base.Visible = visible = value; }
    }
}
