// Stand-in for Telerik UI for WinForms: elements, the designer's root element and the theme service, over System.Windows.Forms.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    /// <summary>
    /// Base of the elements a hit test returns.
    /// </summary>
    public class RadElement
    {
    }

    /// <summary>
    /// Holds the layout values the designer code sets on a control's root element; they are kept,
    /// not acted on.
    /// </summary>
    public class RootRadElement : RadElement
    {
        public Size MinSize { get; set; }
        public Rectangle ControlBounds { get; set; }
        public bool StretchVertically { get; set; }
        public bool ApplyShapeToControl { get; set; }
    }

    /// <summary>
    /// Finds the element under a point of its control.
    /// </summary>
    public class RadElementTree
    {
        private readonly Func<Point, RadElement> _hitTest;

        internal RadElementTree(Func<Point, RadElement> hitTest)
        {
            _hitTest = hitTest;
        }

        /// <summary>
        /// The point is in the control's client coordinates; null when no element is there.
        /// </summary>
        public RadElement GetElementAtPoint(Point point) => _hitTest(point);
    }

    /// <summary>
    /// Theme packages are not read; a theme name picks a plain light, gray or dark colour set that is
    /// painted onto the open forms and onto RadForms shown later.
    /// </summary>
    public static class ThemeResolutionService
    {
        private static string _themeName;

        public static bool LoadPackageResource(string resourcePath) => true;

        public static string ApplicationThemeName
        {
            get => _themeName;
            set
            {
                _themeName = value;
                foreach (Form form in Application.OpenForms)
                    Apply(form);
            }
        }

        /// <summary>
        /// Paints the current colour set onto a control and everything in it. Nothing happens
        /// before a theme name is set.
        /// </summary>
        internal static void Apply(Control control)
        {
            if (_themeName == null)
                return;
            string name = _themeName.ToLowerInvariant();
            // back: forms and bars; window: text boxes; view and band: the property grid's rows
            // and category rows, kept light because Mono paints the grid's text black always.
            if (name.Contains("dark"))
                Paint(control, Color.FromArgb(45, 45, 48), Color.FromArgb(30, 30, 30), Color.FromArgb(235, 235, 235), Color.FromArgb(200, 200, 200), Color.FromArgb(160, 160, 165));
            else if (name.Contains("gray"))
                Paint(control, Color.FromArgb(180, 180, 180), Color.FromArgb(215, 215, 215), Color.Black, Color.FromArgb(215, 215, 215), Color.FromArgb(190, 190, 190));
            else
                Paint(control, Color.FromArgb(243, 243, 243), Color.White, Color.Black, Color.White, Color.FromArgb(225, 225, 225));
        }

        private static void Paint(Control c, Color back, Color window, Color text, Color view, Color band)
        {
            c.BackColor = c is TextBoxBase || c is ListControl ? window : back;
            c.ForeColor = text;
            if (c is ToolStrip strip)
            {
                // Mono's ToolStrip hides the Control colours with its own, so they are set through
                // the ToolStrip type. Mono's system renderer paints a bar's BackColor but draws no
                // check marks, so drop-downs keep the professional one.
                strip.RenderMode = strip is ToolStripDropDown ? ToolStripRenderMode.Professional : ToolStripRenderMode.System;
                strip.BackColor = back;
                strip.ForeColor = text;
                foreach (ToolStripItem item in strip.Items)
                {
                    item.ForeColor = text;
                    if (item is ToolStripControlHost host)
                        Paint(host.Control, back, window, text, view, band);
                    if (item is ToolStripDropDownItem dropDownItem)
                        Paint(dropDownItem.DropDown, back, window, text, view, band);
                }
                strip.Invalidate();
            }
            if (c is PropertyGrid grid)
            {
                grid.ViewBackColor = view;
                grid.ViewForeColor = Color.Black;
                grid.LineColor = band;
                // Mono fills category rows with CategoryForeColor; .NET writes their text in it.
                grid.CategoryForeColor = Type.GetType("Mono.Runtime") != null ? band : Color.Black;
                return;
            }
            foreach (Control child in c.Controls)
                Paint(child, back, window, text, view, band);
        }
    }
}

namespace Telerik.WinControls.Primitives
{
    /// <summary>
    /// How an element's fill is painted; the stand-in paints every fill solid.
    /// </summary>
    public enum GradientStyles
    {
        Solid,
        Linear
    }
}
