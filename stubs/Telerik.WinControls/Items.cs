// Stand-in for Telerik UI for WinForms: menu, tool bar and status bar items, each over a WinForms tool strip item.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Common base of the items; each one shows as the WinForms tool strip item it wraps.
    /// </summary>
    public abstract class RadItem
    {
        internal readonly ToolStripItem Item;

        protected RadItem(ToolStripItem item)
        {
            Item = item;
        }

        public string Name
        {
            get => Item.Name;
            set => Item.Name = value;
        }

        public virtual string Text
        {
            get => Item.Text;
            set => Item.Text = value;
        }

        public bool Enabled
        {
            get => Item.Enabled;
            set => Item.Enabled = value;
        }

        public string ToolTipText
        {
            get => Item.ToolTipText;
            set => Item.ToolTipText = value;
        }

        public Image Image
        {
            get => Item.Image;
            set => Item.Image = value;
        }

        public Padding Margin
        {
            get => Item.Margin;
            set => Item.Margin = value;
        }

        public event EventHandler Click
        {
            add => Item.Click += value;
            remove => Item.Click -= value;
        }

        public void PerformClick() => Item.PerformClick();
    }

    /// <summary>
    /// Items of a menu, tool bar or status bar, kept in step with the tool strip items shown.
    /// </summary>
    public class RadItemCollection : Collection<RadItem>
    {
        private readonly ToolStripItemCollection _target;

        internal RadItemCollection(ToolStripItemCollection target)
        {
            _target = target;
        }

        public void AddRange(params RadItem[] items)
        {
            foreach (RadItem item in items)
                Add(item);
        }

        protected override void InsertItem(int index, RadItem item)
        {
            base.InsertItem(index, item);
            _target.Insert(index, item.Item);
        }

        protected override void RemoveItem(int index)
        {
            _target.Remove(this[index].Item);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, RadItem item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            _target.Clear();
            base.ClearItems();
        }
    }

    public class RadMenuItem : RadItem
    {
        public RadMenuItem() : base(new ToolStripMenuItem())
        {
            var menuItem = (ToolStripMenuItem)Item;
            Items = new RadItemCollection(menuItem.DropDownItems);
            PopupManager.Default.Track(menuItem.DropDown);
        }

        public RadItemCollection Items { get; }

        /// <summary>
        /// Shown as a check mark in front of the text.
        /// </summary>
        public bool IsChecked
        {
            get => ((ToolStripMenuItem)Item).Checked;
            set => ((ToolStripMenuItem)Item).Checked = value;
        }
    }

    public class RadMenuSeparatorItem : RadItem
    {
        public RadMenuSeparatorItem() : base(new ToolStripSeparator())
        {
        }

        public ContentAlignment TextAlignment
        {
            get => Item.TextAlign;
            set => Item.TextAlign = value;
        }
    }

    public class CommandBarLabel : RadItem
    {
        public CommandBarLabel() : base(new ToolStripLabel())
        {
        }
    }

    public class CommandBarSeparator : RadItem
    {
        public CommandBarSeparator() : base(new ToolStripSeparator())
        {
        }
    }

    public class CommandBarButton : RadItem
    {
        public CommandBarButton() : base(new ToolStripButton())
        {
        }
    }

    public class CommandBarDropDownButton : RadItem
    {
        public CommandBarDropDownButton() : base(new ToolStripDropDownButton())
        {
            var button = (ToolStripDropDownButton)Item;
            Items = new RadItemCollection(button.DropDownItems);
            PopupManager.Default.Track(button.DropDown);
        }

        public RadItemCollection Items { get; }
    }

    /// <summary>
    /// An editable combo box: its text is typed or picked from Items.
    /// </summary>
    public class CommandBarDropDownList : RadItem
    {
        public CommandBarDropDownList() : base(new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDown, AutoSize = false, Width = 180 })
        {
        }

        public ComboBox.ObjectCollection Items => ((ToolStripComboBox)Item).Items;

        /// <summary>
        /// A text that no item holds leaves no item selected, so any item can be picked again.
        /// </summary>
        public override string Text
        {
            get => base.Text;
            set
            {
                var box = (ToolStripComboBox)Item;
                if (box.FindStringExact(value) < 0)
                    box.SelectedIndex = -1;
                base.Text = value;
            }
        }

        public Color BackColor
        {
            get => Item.BackColor;
            set => Item.BackColor = value;
        }
    }

    /// <summary>
    /// A status bar text.
    /// </summary>
    public class RadLabelElement : RadItem
    {
        public RadLabelElement() : base(new ToolStripStatusLabel { TextAlign = ContentAlignment.MiddleLeft })
        {
        }

        /// <summary>
        /// Kept only; the status bar shows the text on one line.
        /// </summary>
        public bool TextWrap { get; set; }
    }

    /// <summary>
    /// A box of MinSize filled with BackColor while DrawFill is on, e.g. the status LED.
    /// </summary>
    public class LightVisualElement : RadItem
    {
        private Color _backColor = Color.Transparent;
        private Size _minSize;
        private bool _drawFill;

        public LightVisualElement() : base(new FillItem())
        {
            ((FillItem)Item).Owner = this;
        }

        public Size MinSize
        {
            get => _minSize;
            set
            {
                _minSize = value;
                Item.Size = value;
            }
        }

        public bool DrawFill
        {
            get => _drawFill;
            set
            {
                _drawFill = value;
                Item.Invalidate();
            }
        }

        public GradientStyles GradientStyle { get; set; }

        public Color BackColor
        {
            get => _backColor;
            set
            {
                _backColor = value;
                Item.Invalidate();
            }
        }

        private sealed class FillItem : ToolStripItem
        {
            internal new LightVisualElement Owner;

            public FillItem()
            {
                AutoSize = false;
            }

            public override Size GetPreferredSize(Size constrainingSize) => Owner._minSize;

            protected override void OnPaint(PaintEventArgs e)
            {
                if (!Owner._drawFill)
                    return;
                // Centred, as the strip may make the item larger than the box.
                Size box = Owner._minSize;
                using (var brush = new SolidBrush(Owner._backColor))
                    e.Graphics.FillRectangle(brush, (Width - box.Width) / 2, (Height - box.Height) / 2, box.Width, box.Height);
            }
        }
    }

    public enum RadPopupCloseReason
    {
        CloseCalled,
        ParentClosed
    }

    /// <summary>
    /// Knows the drop-downs of the items that are open, so they can all be closed at once.
    /// </summary>
    public class PopupManager
    {
        private readonly List<ToolStripDropDown> _open = new List<ToolStripDropDown>();

        public static PopupManager Default { get; } = new PopupManager();

        internal void Track(ToolStripDropDown dropDown)
        {
            dropDown.Opened += (s, e) => _open.Add(dropDown);
            dropDown.Closed += (s, e) => _open.Remove(dropDown);
        }

        public void CloseAll(RadPopupCloseReason reason)
        {
            foreach (ToolStripDropDown dropDown in _open.ToArray())
                dropDown.Close(ToolStripDropDownCloseReason.CloseCalled);
        }
    }
}
