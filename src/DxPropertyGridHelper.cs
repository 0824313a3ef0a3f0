using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telerik.WinControls.UI;

public class DxPropertyGridHelper
{
    private readonly RadPropertyGrid _propertyGrid;
    private RadPropertyStore _store;
    private xWaveSimulator.Form1 _mainForm;
    private IList<xWaveSimulator.Sensor> _sensorList;
    private bool _readOnlyEnabled = false;
    private int _maxReadOnlyLevel;

    /// <summary>
    /// Maps property name => a function that accepts a new object of the right type
    /// and calls the properties setter with it.
    /// </summary>
    private readonly Dictionary<string, Action<object>> _itemSetters
        = new Dictionary<string, Action<object>>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Constructor. Hooks up the validation, value-changed and editing events.
    /// </summary>
    public DxPropertyGridHelper(xWaveSimulator.Form1 mnForm, RadPropertyGrid propertyGrid)
    {
        _mainForm = mnForm;
        _propertyGrid = propertyGrid;
        _store = new RadPropertyStore();

        // Refresh the display when a property value is changed
        _propertyGrid.PropertyValidating -= new PropertyValidatingEventHandler(OnPropertyValidating);
        _propertyGrid.PropertyValueChanged -= new PropertyGridItemValueChangedEventHandler(OnPropertyValueChanged);
        _propertyGrid.PropertyValidating += new PropertyValidatingEventHandler(OnPropertyValidating);
        _propertyGrid.PropertyValueChanged += new PropertyGridItemValueChangedEventHandler(OnPropertyValueChanged);

        // Block editing of “hassle” properties
        _propertyGrid.Editing -= new PropertyGridItemEditingEventHandler(OnGridEditing);
        _propertyGrid.Editing += new PropertyGridItemEditingEventHandler(OnGridEditing);
    }

    /// <summary>
    /// Simply recreate a new RadPropertyStore and clear the setter map
    /// </summary>
    public void ResetStore()
    {
        // Setters are keyed by property name, so clearing the map together with the store stops a
        // new store from reusing a stale setter for a name it shares.
        _store = new RadPropertyStore();
        _itemSetters.Clear();
    }

    /// <summary>
    /// Stores the sensor list used to decide which channel items may be edited.
    /// </summary>
    /// <param name="sensorList"></param>
    public void SetSensorList(IList<xWaveSimulator.Sensor> sensorList)
    {
        _sensorList = sensorList;
    }

    /// <summary>
    /// Affects only items already in the current store; items added later keep their own readOnly
    /// flag.
    /// </summary>
    public void SetAllPropertiesReadOnly(bool readOnly)
    {
        foreach (PropertyStoreItem item in _store)
        {
            item.ReadOnly = readOnly;
        }
        _propertyGrid.Refresh();
    }

    /// <summary>
    /// Disabling sets the limit to int.MaxValue, but OnGridEditing checks _readOnlyEnabled first,
    /// so the limit only counts while the flag is on.
    /// </summary>
    public void SetReadOnlyLevels(bool readOnly, int maxLevels)
    {
        _readOnlyEnabled = readOnly;
        _maxReadOnlyLevel = readOnly ? maxLevels : int.MaxValue;
    }

    /// <summary>
    /// Adds a property to the store. When the user changes the property,
    /// call `setter(newValue)`.
    /// You can also retrieve the selected PropStoreItem from this method.
    /// </summary>
    public PropertyStoreItem AddToStore<T>(
        string name,
        string displayName,
        string category,
        string description,
        bool readOnly,
        Func<T> getter,
        Action<T> setter, 
        Object editor = null)
    {
        // The getter runs once here; the grid shows this snapshot, not a live value.
        T currentVal = getter();

        // Create a property store item
        var storeItem = new PropertyStoreItem(
            typeof(T),
            name,
            currentVal,
            description,
            category,
            readOnly)
        {
            Label = displayName
        };

        // If we have an object with attributes, apply them here.
        if (editor != null)
        {
            // Looks up a property with the same name on editor, so attributes such as editors or
            // converters carry over only when the names match exactly.
            var propInfo = editor.GetType().GetProperty(name);
            var attr = propInfo != null
                ? propInfo.GetCustomAttributes(true).OfType<Attribute>().ToArray()
                : new System.Attribute[] { };
            storeItem.Attributes.AddRange(attr);
        }

        _store.Add(storeItem);

        // Remember how to re-apply a new value to this property
        _itemSetters[name] = delegate (object obj) {
            // The cast throws if the grid hands back a value that is not of type T.
            setter((T)obj);
        };

        return storeItem;
    }

    /// <summary>
    /// Shows the property store in the grid, sorted by category.
    /// </summary>
    public void ApplyStoreToGrid()
    {
        // The store is handed to the grid as is; items added after this call only show up when it
        // is applied again.
        _propertyGrid.SelectedObject = _store;
        _propertyGrid.PropertySort = PropertySort.Categorized;
    }

    public void ApplyObjectToGrid(Object _object)
    {
        _propertyGrid.SelectedObject = _object;
        _propertyGrid.PropertySort = PropertySort.NoSort;
        _propertyGrid.ExpandAllGridItems();
    }

    #region Grid event handlers

    private void OnGridEditing(object sender, PropertyGridItemEditingEventArgs e)
    {
        if (_readOnlyEnabled)
        {
            // Top-level items count as level 1 and each parent adds one, so a maxLevels of 1
            // blocks only the top-level rows.
            int level = 1;
            PropertyGridItem parent = e.Item?.Parent as PropertyGridItem;
            while (parent != null)
            {
                level++;
                parent = parent.Parent as PropertyGridItem;
            }

            // Cancelling here does not return; the channel check below still runs but can only
            // cancel again.
            if (level <= _maxReadOnlyLevel)
                e.Cancel = true;
        }

        if (e.Item is not PropertyGridItem item)
            return;

        // Climbs to the top-level item so that any nested field of a channel is judged by the
        // channel that holds it.
        PropertyGridItem top = item;
        while (top.Parent is PropertyGridItem pg)
            top = pg;

        /* ---- Sub-item of a channel ---------------------------------------------- */
        if (top.Value is xWaveSimulator.Channel)
        {
            // Top names look like "S2_Ch..." with a 1-based sensor number, so "S2" maps to index 1
            // in _sensorList.
            var m = Regex.Match(top.Name, @"^S(\d+)_Ch");
            if (m.Success)
            {
                int sensorIndex = int.Parse(m.Groups[1].Value) - 1;      // 0-based
                // SetSensorList must be called before editing starts; a null list or a sensor
                // number past the end of the list throws here.
                if (_sensorList[sensorIndex].Datasimtype == xWaveSimulator.DataSimType.DataFromFile)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }
    }

    private void OnPropertyValidating(object? sender, PropertyValidatingEventArgs e)
    {
        var item = e.Item as PropertyGridItem;

        if (_propertyGrid == null || item == null)
            return;

        // This check compares Label, while Frequency below compares Name; the two only match the
        // same rows when the display name equals the property name.
        if (item.Label == "NumberOfChannels")
        {
            // Validate the new value
            var (isValid, errorMessage) = DxPropertyGridHelper.IsValidIntegerInRange(item.Name, e.NewValue.ToString(), 0, 100);
            if (!isValid)
            {
                item.ErrorMessage = errorMessage;
                e.Cancel = true;
                return;
            }
        }

        if (item.Name == "Frequency")
        {
            // Validate the new value
            var (isValid, errorMessage) = DxPropertyGridHelper.IsValidDoubleInRange(item.Name, Convert.ToString(e.NewValue, CultureInfo.InvariantCulture), -499.99, 499.99);
            if (!isValid)
            {
                item.ErrorMessage = errorMessage;
                e.Cancel = true;
                return;
            }
        }
    }

    /// <summary>
    /// Called whenever a user finishes editing a property.
    /// We look up the item’s newly set value and pass it to its setter.
    /// </summary>
    private void OnPropertyValueChanged(object sender, PropertyGridItemValueChangedEventArgs e)
    {
        // Item.Value is read after the change, so the setter gets the value that was actually
        // stored, not the raw text typed in.
        PropertyGridItem item = (PropertyGridItem)e.Item;
        object newVal = item.Value;
        string name = item.Name;

        // If we have a setter for this property, call it
        if (_itemSetters.TryGetValue(name, out Action<object> setterAction))
        {
            setterAction(newVal);
        }
     }

    #endregion

    #region Validation helpers

    /// <summary>
    /// Validates that the given string can be converted to a double within [minValue, maxValue].
    /// Returns (isValid, errorMessage).
    /// </summary>
    public static (bool isValid, string errorMessage) IsValidDoubleInRange(
        string prop, string value, double minValue, double maxValue)
    {
        string errorMessage = "";

        // Use InvariantCulture if you want to parse "." as decimal regardless of locale.
        if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double parsedValue))
        {
            if (parsedValue >= minValue && parsedValue <= maxValue)
            {
                // Everything’s fine
                return (true, errorMessage);
            }
            else
            {
                // The triple braces print the bounds in literal braces, e.g. "between {-499.99}
                // and {499.99}".
                errorMessage = $"The value of {prop} must be between {{{minValue}}} and {{{maxValue}}}.";
                return (false, errorMessage);
            }
        }
        else
        {
            errorMessage = $"The input is not a valid double value.";
            return (false, errorMessage);
        }
    }

    /// <summary>
    /// Example integer validation: [minValue, maxValue].
    /// Returns (isValid, errorMessage).
    /// </summary>
    public static (bool isValid, string errorMessage) IsValidIntegerInRange(
        string prop, string value, int minValue, int maxValue)
    {
        string errorMessage = "";

        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsedValue))
        {
            if (parsedValue >= minValue && parsedValue <= maxValue)
                return (true, errorMessage);
            else
            {
                errorMessage = $"The value of {prop} must be between {{{minValue}}} and {{{maxValue}}}.";
                return (false, errorMessage);
            }
        }
        else
        {
            errorMessage = $"The input is not a valid integer value.";
            return (false, errorMessage);
        }
    }

    /// <summary>
    /// Example integer validation: value must be in given int[] values.
    /// Returns (isValid, errorMessage).
    /// </summary>
    public static (bool isValid, string errorMessage) IsValidIntegerInList(
        string prop, string value, int[] validValues)
    {
        string errorMessage = "";

        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsedValue))
        {
            if (validValues.Contains(parsedValue))
                return (true, errorMessage);
            else
            {
                errorMessage = $"The value of {prop} must be one of the following: {string.Join(", ", validValues)}.";
                return (false, errorMessage);
            }
        }
        else
        {
            errorMessage = $"The input is not a valid integer value.";
            return (false, errorMessage);
        }
    }

    /// <summary>
    /// Ensures LoValue &lt; HiValue, else returns (false, errorMessage).
    /// </summary>
    public static (bool isValid, string errorMessage) IsCompareValid(
        string LoName, string LoValue, string HiName, string HiValue)
    {
        string errorMessage = "";

        // We'll parse them as doubles here (or adapt to int, if needed).
        double.TryParse(LoValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double loVal);
        double.TryParse(HiValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double hiVal);

        // Equal values fail; the low value must be strictly less than the high one.
        if (loVal < hiVal)
        {
            return (true, errorMessage);
        }
        else
        {
            errorMessage = $"The value of {HiName} must be greater than {LoName}.";
            return (false, errorMessage);
        }
    }

    /// <summary>
    /// Checks that the lower property stays below the higher one; returns the error text if not.
    /// </summary>
    private bool CheckPair(
        RadPropertyGrid grid,
        PropertyGridItem item,
        object newValObj,
        string lowerName,
        string higherName,
        out string errorMsg)
    {
        errorMsg = "";

        // The "other" property name, e.g. if we're editing "LowTempLimit", then we want "NormalTemp" if lowerName="LowTempLimit" and higherName="NormalTemp".
        string otherName = (item.Name == lowerName) ? higherName : lowerName;

        // Parse the new value as double (or relevant type).
        if (!double.TryParse(newValObj?.ToString(), out double newValue))
        {
            errorMsg = $"The new value '{newValObj}' is not a valid double.";
            return false;
        }

        // Find the other property in the grid
        PropertyGridItem otherItem = FindItemByName(grid.Items, otherName);
        if (otherItem == null)
        {
            // If the other property is missing, skip the check
            return true;
        }

        double otherValue;
        if (!double.TryParse(otherItem.Value?.ToString(), out otherValue))
        {
            // Other property is not numeric or not set; skip check
            return true;
        }

        // For 2-variable check: e.g. "LowTempLimit" < "NormalTemp"
        bool isValid = false;

        // Any name other than lowerName is treated as the higher property.
        if (item.Name == lowerName)
        {
            // e.g. low < normal => compare newValue < otherValue
            if (newValue < otherValue)
                isValid = true;
        }
        else
        {
            // item.Name == higherName => compare newValue > otherValue
            if (newValue > otherValue)
                isValid = true;
        }

        // if not valid:
        if (!isValid)
        {
            errorMsg = $"{higherName} must be greater than {lowerName}.";
            return false;
        }
        return true;
    }
    #endregion

    #region Misc finder

    /// <summary>
    /// Simple recursive search for a grid item with Name == nameToFind.
    /// </summary>
    private PropertyGridItem FindItemByName(PropertyGridItemCollection items, string nameToFind)
    {
        foreach (PropertyGridItem item in items)
        {
            // Depth-first search, so the first match wins when several nested items share a name.
            if (item.Name == nameToFind)
                return item;

            // Search children if item has a nested collection
            PropertyGridItem found = FindItemByName(item.GridItems, nameToFind);
            if (found != null)
                return found;
        }
        return null;
    }
    #endregion

}
