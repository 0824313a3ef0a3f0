// Stand-in for Telerik UI for WinForms: the property grid with its store, items, events and tool bar, over the WinForms PropertyGrid.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// A tool bar above a WinForms PropertyGrid. Every change of a value, typed in the grid or set
    /// through PropertyGridItem.Value, raises Editing, then PropertyValidating, and only when
    /// neither is cancelled is the value set and PropertyValueChanged raised. A refused change
    /// leaves the old value; a validation ErrorMessage is shown in a message box.
    /// </summary>
    public class RadPropertyGrid : Control, ISupportInitialize
    {
        private readonly PropertyGrid _grid = new InnerGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
        // The tool bar wraps its items in a narrow window rather than hide them.
        private readonly ToolStrip _toolStrip = new Toolbar { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, LayoutStyle = ToolStripLayoutStyle.Flow };
        private readonly Dictionary<string, PropertyGridGroupItem> _groups = new Dictionary<string, PropertyGridGroupItem>();
        private readonly ContextMenu _defaultMenu;
        private readonly HashSet<Control> _hooked = new HashSet<Control>();
        private string _lastPress;
        private int _lastPressTime;
        private object _selectedObject;
        private int _committing;

        public RadPropertyGrid()
        {
            Controls.Add(_grid);
            Controls.Add(_toolStrip);
            PropertyGridElement = new PropertyGridElement(new PropertyGridToolbarElement(new RadItemCollection(_toolStrip.Items)));
            ElementTree = new RadElementTree(ElementAt);
            Items = new PropertyGridItemCollection(new List<PropertyGridItem>());
            // The grid's own menu opens only when ContextMenuOpening lets it.
            _defaultMenu = _grid.ContextMenu;
            _grid.ContextMenu = null;
            _grid.SelectedGridItemChanged += (s, e) =>
                SelectedGridItemChanged?.Invoke(this, new RadPropertyGridEventArgs(ItemOf(e.NewSelection)));
            HookMouse(_grid);
        }

        public event EventHandler<RadPropertyGridEventArgs> SelectedGridItemChanged;
        public event PropertyGridItemEditingEventHandler Editing;
        public event PropertyValidatingEventHandler PropertyValidating;
        public event PropertyGridItemValueChangedEventHandler PropertyValueChanged;
        public event CancelEventHandler ContextMenuOpening;

        public PropertyGridElement PropertyGridElement { get; }

        public RadElementTree ElementTree { get; }

        /// <summary>
        /// The top rows: one per store item or per property of the selected object.
        /// </summary>
        public PropertyGridItemCollection Items { get; private set; }

        /// <summary>
        /// A RadPropertyStore shows its items; any other object shows its browsable properties.
        /// </summary>
        public object SelectedObject
        {
            get => _selectedObject;
            set
            {
                _selectedObject = value;
                _groups.Clear();
                PropertyDescriptorCollection props = value is RadPropertyStore store
                    ? new PropertyDescriptorCollection(store.Select(i => (PropertyDescriptor)new StoreItemDescriptor(i)).ToArray())
                    : value == null ? PropertyDescriptorCollection.Empty
                    : TypeDescriptor.GetProperties(value, new Attribute[] { BrowsableAttribute.Yes });
                Items = new PropertyGridItemCollection(props.Cast<PropertyDescriptor>()
                    .Select(pd => new PropertyGridItem(this, pd, value, null)).ToList());
                object view = value == null ? null : new GridView(Items);
                // A value set from inside a change (a setter rebuilding the store) is shown once
                // the grid has finished that change.
                if (_committing > 0 && IsHandleCreated)
                    BeginInvoke(new Action(() => { if (_selectedObject == value) _grid.SelectedObject = view; }));
                else
                    _grid.SelectedObject = view;
            }
        }

        public PropertySort PropertySort
        {
            get => _grid.PropertySort;
            set => _grid.PropertySort = value;
        }

        public bool ToolbarVisible
        {
            get => _toolStrip.Visible;
            set => _toolStrip.Visible = value;
        }

        public bool HelpVisible
        {
            get => _grid.HelpVisible;
            set => _grid.HelpVisible = value;
        }

        /// <summary>
        /// Kept only; the rows keep the WinForms grid's height and indent.
        /// </summary>
        public int ItemHeight { get; set; }
        public int ItemIndent { get; set; }
        public float HelpBarHeight { get; set; }

        public void ExpandAllGridItems() => _grid.ExpandAllGridItems();

        /// <summary>
        /// Collapses the item rows; the category rows stay open.
        /// </summary>
        public void CollapseAllGridItems()
        {
            _grid.CollapseAllGridItems();
            GridItem root = Root();
            if (root == null)
                return;
            foreach (GridItem gi in root.GridItems)
            {
                if (gi.GridItemType == GridItemType.Category)
                    gi.Expanded = true;
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        internal PropertyGridGroupItem Group(string category)
        {
            if (!_groups.TryGetValue(category, out PropertyGridGroupItem group))
                _groups[category] = group = new PropertyGridGroupItem(category);
            return group;
        }

        internal bool Categorized => (_grid.PropertySort & PropertySort.Categorized) != 0;

        /// <summary>
        /// The path every change takes; false when it was refused.
        /// </summary>
        internal bool Commit(PropertyGridItem item, object value)
        {
            if (item.Descriptor.IsReadOnly)
                return false;
            var editing = new PropertyGridItemEditingEventArgs(item);
            Editing?.Invoke(this, editing);
            if (editing.Cancel)
                return false;
            item.ErrorMessage = null;
            var validating = new PropertyValidatingEventArgs(item, value, item.Value);
            PropertyValidating?.Invoke(this, validating);
            if (validating.Cancel)
            {
                string message = item.ErrorMessage;
                // Shown after the grid has finished with the edit, so the box does not steal
                // focus from it in the middle.
                if (!string.IsNullOrEmpty(message))
                {
                    if (IsHandleCreated)
                        BeginInvoke(new Action(() => MessageBox.Show(FindForm(), message, "Invalid value", MessageBoxButtons.OK, MessageBoxIcon.Warning)));
                    else
                        MessageBox.Show(message, "Invalid value", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }
            _committing++;
            try
            {
                item.Descriptor.SetValue(item.Component, value);
                PropertyValueChanged?.Invoke(this, new PropertyGridItemValueChangedEventArgs(item));
            }
            finally
            {
                _committing--;
            }
            return true;
        }

        private PropertyGridItemBase ItemOf(GridItem gi)
        {
            if (gi?.PropertyDescriptor is RowDescriptor row)
                return row.Item;
            return gi?.GridItemType == GridItemType.Category ? Group(gi.Label) : null;
        }

        private GridItem Root()
        {
            var root = _grid.GetType().GetProperty("RootGridItem", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(_grid) as GridItem;
            if (root != null)
                return root;
            for (root = _grid.SelectedGridItem; root?.Parent != null; root = root.Parent) { }
            return root;
        }

        /// <summary>
        /// The row under a point of this control. The WinForms grid keeps each row's top edge
        /// (in its view's coordinates) and its row height internally; both are read by reflection.
        /// </summary>
        private GridItem RowAt(Point point)
        {
            Control view = Descendants(_grid).FirstOrDefault(c => c.GetType().Name == "PropertyGridView");
            GridItem root = Root();
            FieldInfo heightField = view?.GetType().GetField("row_height", BindingFlags.Instance | BindingFlags.NonPublic);
            if (root == null || heightField == null)
                return null;
            int height = (int)heightField.GetValue(view);
            Point p = view.PointToClient(PointToScreen(point));
            if (!view.ClientRectangle.Contains(p))
                return null;
            return VisibleRows(root).FirstOrDefault(gi =>
            {
                object top = gi.GetType().GetProperty("Top", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(gi);
                return top is int y && p.Y >= y && p.Y < y + height;
            });
        }

        private static IEnumerable<GridItem> VisibleRows(GridItem parent)
        {
            foreach (GridItem gi in parent.GridItems)
            {
                yield return gi;
                if (gi.Expanded)
                {
                    foreach (GridItem child in VisibleRows(gi))
                        yield return child;
                }
            }
        }

        private RadElement ElementAt(Point point)
        {
            PropertyGridItemBase item = ItemOf(RowAt(point));
            if (item is PropertyGridItem row)
                return new PropertyGridItemElement(row);
            return item is PropertyGridGroupItem group ? new PropertyGridGroupElement(group) : null;
        }

        private static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in Descendants(c))
                    yield return d;
            }
        }

        /// <summary>
        /// Mouse presses inside the grid reach this control's MouseDown with the point in its own
        /// coordinates. The right button first selects the row under it, then offers the grid's
        /// own menu unless ContextMenuOpening is cancelled.
        /// </summary>
        private void HookMouse(Control control)
        {
            if (!_hooked.Add(control))
                return;
            control.MouseDown += (s, e) =>
            {
                // Mono hands one press on to the row's editor and its parts, so a press seen
                // again at once is dropped.
                Point screen = ((Control)s).PointToScreen(e.Location);
                string press = $"{screen} {e.Button} {e.Clicks}";
                if (press == _lastPress && unchecked(Environment.TickCount - _lastPressTime) < 200)
                    return;
                _lastPress = press;
                _lastPressTime = Environment.TickCount;
                Point p = PointToClient(screen);
                GridItem row = e.Button == MouseButtons.Right ? RowAt(p) : null;
                if (row != null)
                    _grid.SelectedGridItem = row;
                OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
                if (e.Button != MouseButtons.Right)
                    return;
                var opening = new CancelEventArgs();
                ContextMenuOpening?.Invoke(this, opening);
                if (!opening.Cancel)
                    _defaultMenu?.Show(this, p);
            };
            control.ControlAdded += (s, e) => HookMouse(e.Control);
            foreach (Control child in control.Controls)
                HookMouse(child);
        }

        /// <summary>
        /// Mono's grid refreshes itself whenever its form is disabled, which a modal dialog does,
        /// and a refresh rebuilds the rows and collapses them; here a refresh only repaints.
        /// </summary>
        private sealed class InnerGrid : PropertyGrid
        {
            public override void Refresh()
            {
                Invalidate(true);
                Update();
            }
        }

        /// <summary>
        /// The bar sizes itself to its items; the form's font scaling would cut the text off.
        /// </summary>
        private sealed class Toolbar : ToolStrip
        {
            protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
            {
            }
        }

        /// <summary>
        /// What the WinForms grid is given: the rows' descriptors.
        /// </summary>
        private sealed class GridView : CustomTypeDescriptor
        {
            private readonly PropertyDescriptorCollection _props;

            public GridView(IEnumerable<PropertyGridItem> items)
            {
                _props = new PropertyDescriptorCollection(items.Select(i => (PropertyDescriptor)new RowDescriptor(i)).ToArray());
            }

            public override PropertyDescriptorCollection GetProperties() => _props;
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => _props;
            public override object GetPropertyOwner(PropertyDescriptor pd) => this;
        }
    }

    public class PropertyGridElement
    {
        internal PropertyGridElement(PropertyGridToolbarElement toolbar)
        {
            ToolbarElement = toolbar;
        }

        public PropertyGridToolbarElement ToolbarElement { get; }
    }

    /// <summary>
    /// The tool bar above the grid; its Children are the tool bar items.
    /// </summary>
    public class PropertyGridToolbarElement
    {
        internal PropertyGridToolbarElement(RadItemCollection children)
        {
            Children = children;
        }

        public RadItemCollection Children { get; }
    }

    /// <summary>
    /// The items the grid shows when the store is its SelectedObject.
    /// </summary>
    public class RadPropertyStore : Collection<PropertyStoreItem>
    {
    }

    public class PropertyStoreItem
    {
        public PropertyStoreItem(Type propertyType, string propertyName, object value, string description, string category, bool readOnly)
        {
            PropertyType = propertyType;
            PropertyName = propertyName;
            Label = propertyName;
            Value = value;
            Description = description;
            Category = category;
            ReadOnly = readOnly;
        }

        public Type PropertyType { get; }
        public string PropertyName { get; }
        public object Value { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The name shown in the grid.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Extra attributes of the row, such as a type converter or an editor.
        /// </summary>
        public List<Attribute> Attributes { get; } = new List<Attribute>();
    }

    /// <summary>
    /// A row of the grid: a property row (PropertyGridItem) or a category row
    /// (PropertyGridGroupItem).
    /// </summary>
    public abstract class PropertyGridItemBase
    {
        public abstract string Name { get; }
        public abstract string Label { get; }
        public abstract PropertyGridItemBase Parent { get; }
    }

    /// <summary>
    /// A category row; its Label is the category and its Name is empty.
    /// </summary>
    public class PropertyGridGroupItem : PropertyGridItemBase
    {
        private readonly string _label;

        internal PropertyGridGroupItem(string label)
        {
            _label = label;
        }

        public override string Name => string.Empty;
        public override string Label => _label;
        public override PropertyGridItemBase Parent => null;
    }

    /// <summary>
    /// A property row: a store item or a property of the selected object at the top, or an inner
    /// property of an expandable value below another row.
    /// </summary>
    public class PropertyGridItem : PropertyGridItemBase
    {
        internal readonly RadPropertyGrid Grid;
        internal readonly PropertyDescriptor Descriptor;
        internal readonly object Component;
        private readonly PropertyGridItem _parent;

        internal PropertyGridItem(RadPropertyGrid grid, PropertyDescriptor descriptor, object component, PropertyGridItem parent)
        {
            Grid = grid;
            Descriptor = descriptor;
            Component = component;
            _parent = parent;
        }

        public override string Name => Descriptor.Name;
        public override string Label => Descriptor.DisplayName;

        /// <summary>
        /// The row above: the expandable row for an inner property, the category row for a top
        /// row while the grid is categorized, else null.
        /// </summary>
        public override PropertyGridItemBase Parent => (PropertyGridItemBase)_parent ?? (Grid.Categorized ? Grid.Group(Descriptor.Category) : null);

        /// <summary>
        /// Setting it takes the same path as an edit in the grid.
        /// </summary>
        public object Value
        {
            get => Descriptor.GetValue(Component);
            set => Grid.Commit(this, value);
        }

        public string ErrorMessage { get; set; }

        public PropertyGridItemCollection GridItems => new PropertyGridItemCollection(Children(Value, null, new Attribute[] { BrowsableAttribute.Yes }));

        internal List<PropertyGridItem> Children(object value, ITypeDescriptorContext context, Attribute[] attributes)
        {
            TypeConverter converter = Descriptor.Converter;
            if (value == null || !converter.GetPropertiesSupported(context))
                return new List<PropertyGridItem>();
            return converter.GetProperties(context, value, attributes).Cast<PropertyDescriptor>()
                .Select(pd => new PropertyGridItem(Grid, pd, value, this)).ToList();
        }
    }

    public class PropertyGridItemCollection : ReadOnlyCollection<PropertyGridItem>
    {
        internal PropertyGridItemCollection(IList<PropertyGridItem> items) : base(items)
        {
        }
    }

    /// <summary>
    /// Hit-test result over a property row.
    /// </summary>
    public class PropertyGridItemElement : RadElement
    {
        internal PropertyGridItemElement(PropertyGridItem data)
        {
            Data = data;
        }

        public PropertyGridItem Data { get; }
    }

    /// <summary>
    /// Hit-test result over a category row.
    /// </summary>
    public class PropertyGridGroupElement : RadElement
    {
        internal PropertyGridGroupElement(PropertyGridGroupItem data)
        {
            Data = data;
        }

        public PropertyGridGroupItem Data { get; }
    }

    public class RadPropertyGridEventArgs : EventArgs
    {
        public RadPropertyGridEventArgs(PropertyGridItemBase item)
        {
            Item = item;
        }

        public PropertyGridItemBase Item { get; }
    }

    public class PropertyGridItemEditingEventArgs : CancelEventArgs
    {
        public PropertyGridItemEditingEventArgs(PropertyGridItemBase item)
        {
            Item = item;
        }

        public PropertyGridItemBase Item { get; }
    }

    public class PropertyValidatingEventArgs : CancelEventArgs
    {
        public PropertyValidatingEventArgs(PropertyGridItemBase item, object newValue, object oldValue)
        {
            Item = item;
            NewValue = newValue;
            OldValue = oldValue;
        }

        public PropertyGridItemBase Item { get; }
        public object NewValue { get; }
        public object OldValue { get; }
    }

    public class PropertyGridItemValueChangedEventArgs : EventArgs
    {
        public PropertyGridItemValueChangedEventArgs(PropertyGridItemBase item)
        {
            Item = item;
        }

        public PropertyGridItemBase Item { get; }
    }

    public delegate void PropertyGridItemEditingEventHandler(object sender, PropertyGridItemEditingEventArgs e);
    public delegate void PropertyValidatingEventHandler(object sender, PropertyValidatingEventArgs e);
    public delegate void PropertyGridItemValueChangedEventHandler(object sender, PropertyGridItemValueChangedEventArgs e);

    /// <summary>
    /// A store item as a property: the shown name is its Label.
    /// </summary>
    internal sealed class StoreItemDescriptor : PropertyDescriptor
    {
        private readonly PropertyStoreItem _item;

        public StoreItemDescriptor(PropertyStoreItem item) : base(item.PropertyName, item.Attributes.ToArray())
        {
            _item = item;
        }

        public override string DisplayName => _item.Label;
        public override string Category => _item.Category;
        public override string Description => _item.Description;
        public override Type ComponentType => typeof(RadPropertyStore);
        public override bool IsReadOnly => _item.ReadOnly;
        public override Type PropertyType => _item.PropertyType;
        public override bool CanResetValue(object component) => false;
        public override object GetValue(object component) => _item.Value;
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value) => _item.Value = value;
        public override bool ShouldSerializeValue(object component) => false;
    }

    /// <summary>
    /// What the WinForms grid sees of a row: reads go to the row's own property, writes go
    /// through RadPropertyGrid.Commit, and an expandable value's inner properties come back as
    /// rows of their own.
    /// </summary>
    internal sealed class RowDescriptor : PropertyDescriptor
    {
        internal readonly PropertyGridItem Item;

        public RowDescriptor(PropertyGridItem item) : base(item.Descriptor)
        {
            Item = item;
        }

        private PropertyDescriptor Inner => Item.Descriptor;

        public override string DisplayName => Inner.DisplayName;
        public override string Category => Inner.Category;
        public override string Description => Inner.Description;
        public override Type ComponentType => Inner.ComponentType;
        public override bool IsReadOnly => Inner.IsReadOnly;
        public override Type PropertyType => Inner.PropertyType;
        public override bool CanResetValue(object component) => false;
        public override object GetValue(object component) => Inner.GetValue(Item.Component);
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value) => Item.Grid.Commit(Item, value);
        public override bool ShouldSerializeValue(object component) => false;
        public override object GetEditor(Type editorBaseType) => Inner.GetEditor(editorBaseType);

        public override TypeConverter Converter
        {
            get
            {
                TypeConverter inner = Inner.Converter;
                return inner.GetPropertiesSupported() ? new RowConverter(Item, inner) : inner;
            }
        }
    }

    /// <summary>
    /// The value's own converter, except that its inner properties become rows.
    /// </summary>
    internal sealed class RowConverter : TypeConverter
    {
        private readonly PropertyGridItem _item;
        private readonly TypeConverter _inner;

        public RowConverter(PropertyGridItem item, TypeConverter inner)
        {
            _item = item;
            _inner = inner;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => _inner.CanConvertFrom(context, sourceType);
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => _inner.CanConvertTo(context, destinationType);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => _inner.ConvertFrom(context, culture, value);
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) => _inner.ConvertTo(context, culture, value, destinationType);
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => _inner.GetStandardValuesSupported(context);
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => _inner.GetStandardValuesExclusive(context);
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) => _inner.GetStandardValues(context);
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) => true;

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) =>
            new PropertyDescriptorCollection(_item.Children(value, context, attributes).Select(i => (PropertyDescriptor)new RowDescriptor(i)).ToArray());
    }
}
