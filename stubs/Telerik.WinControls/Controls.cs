// Stand-in for Telerik UI for WinForms: form, menus, status bar, split container, text box and file dialogs over System.Windows.Forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI.Docking;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// A form that takes the application theme when it loads.
    /// </summary>
    public class RadForm : Form, ISupportInitialize
    {
        public RootRadElement RootElement { get; } = new RootRadElement();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        protected override void OnLoad(EventArgs e)
        {
            ThemeResolutionService.Apply(this);
            base.OnLoad(e);
        }

        /// <summary>
        /// Mono makes a hidden form's handle again only when the form is shown; a RadForm gets
        /// its handle back at once, so that other threads can still Invoke on it from the tray.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            if (!Disposing && !IsDisposed)
                Application.Idle += Recreate;
        }

        private void Recreate(object sender, EventArgs e)
        {
            Application.Idle -= Recreate;
            if (!IsHandleCreated && !IsDisposed)
                CreateHandle();
        }
    }

    /// <summary>
    /// The main menu bar.
    /// </summary>
    public class RadMenu : MenuStrip, ISupportInitialize
    {
        /// <summary>
        /// Items wrap onto a second row rather than drop out of a narrow window.
        /// </summary>
        public RadMenu()
        {
            Items = new RadItemCollection(base.Items);
            LayoutStyle = ToolStripLayoutStyle.Flow;
        }

        public new RadItemCollection Items { get; }

        /// <summary>
        /// The bar sizes itself to its items; the form's font scaling would cut the text off.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadContextMenu : Component
    {
        private readonly ContextMenuStrip _strip = new ContextMenuStrip();

        public RadContextMenu(IContainer container)
        {
            container?.Add(this);
            Items = new RadItemCollection(_strip.Items);
            PopupManager.Default.Track(_strip);
        }

        public RadItemCollection Items { get; }

        /// <summary>
        /// Opens the menu at a point of the control's client area.
        /// </summary>
        public void Show(Control control, Point location)
        {
            ThemeResolutionService.Apply(_strip);
            _strip.Show(control, location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _strip.Dispose();
            base.Dispose(disposing);
        }
    }

    public class RadStatusStrip : StatusStrip, ISupportInitialize
    {
        public RadStatusStrip()
        {
            Items = new RadItemCollection(base.Items);
        }

        public new RadItemCollection Items { get; }

        /// <summary>
        /// A springing text item takes the width the other items leave.
        /// </summary>
        public void SetSpring(RadItem item, bool spring)
        {
            if (item.Item is ToolStripStatusLabel label)
                label.Spring = spring;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>
    /// Lays its SplitPanels out one after the other (top to bottom when Orientation is
    /// Horizontal), with a splitter of SplitterWidth between them. Absolute panels keep their size,
    /// Fill panels share the rest; dragging a splitter resizes the absolute panel beside it.
    /// </summary>
    public class RadSplitContainer : Control, ISupportInitialize
    {
        private const int MinPanel = 25;
        private Orientation _orientation = Orientation.Vertical;
        private int _splitterWidth = 4;
        private int _dragSplitter = -1;
        private int _dragStart;

        public RootRadElement RootElement { get; } = new RootRadElement();

        public Orientation Orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                PerformLayout();
            }
        }

        public int SplitterWidth
        {
            get => _splitterWidth;
            set
            {
                _splitterWidth = value;
                PerformLayout();
            }
        }

        private bool Stacked => _orientation == Orientation.Horizontal;

        private SplitPanel[] Panels => Controls.OfType<SplitPanel>().Where(p => p.Visible).ToArray();

        private int Extent(Size size) => Stacked ? size.Height : size.Width;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            SplitPanel[] panels = Panels;
            if (panels.Length == 0)
                return;
            int free = Extent(ClientSize) - _splitterWidth * (panels.Length - 1);
            int fills = panels.Count(p => p.SizeInfo.SizeMode == SplitPanelSizeMode.Fill);
            foreach (SplitPanel p in panels.Where(p => p.SizeInfo.SizeMode == SplitPanelSizeMode.Absolute))
                free -= Extent(p.SizeInfo.AbsoluteSize);
            int pos = 0;
            foreach (SplitPanel p in panels)
            {
                int size = p.SizeInfo.SizeMode == SplitPanelSizeMode.Absolute
                    ? Extent(p.SizeInfo.AbsoluteSize)
                    : Math.Max(0, free / Math.Max(1, fills));
                p.Bounds = Stacked
                    ? new Rectangle(0, pos, ClientSize.Width, size)
                    : new Rectangle(pos, 0, size, ClientSize.Height);
                pos += size + _splitterWidth;
            }
        }

        /// <summary>
        /// Index of the splitter after panel i under the point, or −1.
        /// </summary>
        private int SplitterAt(Point p)
        {
            SplitPanel[] panels = Panels;
            int at = Stacked ? p.Y : p.X;
            for (int i = 0; i < panels.Length - 1; i++)
            {
                int end = Stacked ? panels[i].Bottom : panels[i].Right;
                if (at >= end && at < end + _splitterWidth)
                    return i;
            }
            return -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _dragSplitter = e.Button == MouseButtons.Left ? SplitterAt(e.Location) : -1;
            _dragStart = Stacked ? e.Y : e.X;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragSplitter < 0)
            {
                Cursor = SplitterAt(e.Location) < 0 ? Cursors.Default : Stacked ? Cursors.HSplit : Cursors.VSplit;
                return;
            }
            int at = Stacked ? e.Y : e.X;
            SplitPanel[] panels = Panels;
            SplitPanel before = panels[_dragSplitter], after = panels[_dragSplitter + 1];
            // Moving the splitter by d grows the panel before it by d and shrinks the one after.
            int delta = at - _dragStart;
            delta = Math.Max(delta, MinPanel - Extent(before.Size));
            delta = Math.Min(delta, Extent(after.Size) - MinPanel);
            if (delta == 0)
                return;
            Grow(before, delta);
            Grow(after, -delta);
            _dragStart += delta;
            PerformLayout();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _dragSplitter = -1;
        }

        private void Grow(SplitPanel panel, int delta)
        {
            if (panel.SizeInfo.SizeMode != SplitPanelSizeMode.Absolute)
                return;
            Size s = panel.SizeInfo.AbsoluteSize;
            panel.SizeInfo.AbsoluteSize = Stacked ? new Size(s.Width, Extent(panel.Size) + delta) : new Size(Extent(panel.Size) + delta, s.Height);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class SplitPanel : Panel, ISupportInitialize
    {
        public SplitPanel()
        {
            SizeInfo = new SplitPanelSizeInfo(this);
        }

        public RootRadElement RootElement { get; } = new RootRadElement();

        public SplitPanelSizeInfo SizeInfo { get; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>
    /// The multi-line log box.
    /// </summary>
    public class RadTextBox : TextBox, ISupportInitialize
    {
        public RootRadElement RootElement { get; } = new RootRadElement();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public abstract class RadFileDialogBase
    {
        private readonly FileDialog _dialog;

        protected RadFileDialogBase(FileDialog dialog)
        {
            _dialog = dialog;
        }

        public string Filter
        {
            get => _dialog.Filter;
            set => _dialog.Filter = value;
        }

        public string FileName
        {
            get => _dialog.FileName;
            set => _dialog.FileName = value;
        }

        public DialogResult ShowDialog() => _dialog.ShowDialog();
    }

    public class RadOpenFileDialog : RadFileDialogBase
    {
        public RadOpenFileDialog() : base(new OpenFileDialog())
        {
        }
    }

    public class RadSaveFileDialog : RadFileDialogBase
    {
        public RadSaveFileDialog() : base(new SaveFileDialog())
        {
        }
    }
}

namespace Telerik.WinControls.UI.Docking
{
    public enum SplitPanelSizeMode
    {
        Fill,
        Absolute
    }

    /// <summary>
    /// How a SplitPanel is sized; a change lays the container out again.
    /// </summary>
    public class SplitPanelSizeInfo
    {
        private readonly Control _panel;
        private SplitPanelSizeMode _sizeMode;
        private Size _absoluteSize;

        internal SplitPanelSizeInfo(Control panel)
        {
            _panel = panel;
        }

        public SplitPanelSizeMode SizeMode
        {
            get => _sizeMode;
            set
            {
                _sizeMode = value;
                _panel.Parent?.PerformLayout();
            }
        }

        public Size AbsoluteSize
        {
            get => _absoluteSize;
            set
            {
                _absoluteSize = value;
                _panel.Parent?.PerformLayout();
            }
        }
    }
}
