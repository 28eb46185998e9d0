// Stand-in for the framework's property attributes in namespace RFC: plain attribute classes that keep their arguments.

using System;

namespace RFC
{
    /// <summary>Display name, valid range, unit type and file label of an editable property.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class DisplayPropertyAttribute : Attribute
    {
        public string displayString;
        public string range;
        public Unit.UnitType unitType = Unit.UnitType.NONE;
        public Unit.QUANTITY quantity = Unit.QUANTITY.DIMENSIONLESS;
        public string fileLabel;

        public DisplayPropertyAttribute(string displayString, string fileLabel)
        {
            this.displayString = displayString;
            this.fileLabel = fileLabel;
        }

        public DisplayPropertyAttribute(string displayString, string range, Unit.UnitType unitType, string fileLabel)
        {
            this.displayString = displayString;
            this.range = range;
            this.unitType = unitType;
            this.fileLabel = fileLabel;
        }

        public DisplayPropertyAttribute(string displayString, string range, Unit.QUANTITY quantity, string fileLabel)
        {
            this.displayString = displayString;
            this.range = range;
            this.quantity = quantity;
            this.fileLabel = fileLabel;
        }
    }

    /// <summary>Human readable description and file label of an enum member or property.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class DescriptionWithFileLabelAttribute : Attribute
    {
        public string Description { get; }
        public string FileLabel { get; }

        public DescriptionWithFileLabelAttribute(string description, string fileLabel)
        {
            Description = description;
            FileLabel = fileLabel;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class SearchablePropertyAttribute : Attribute
    {
        public bool Searchable { get; }
        public bool Recursive { get; }

        public SearchablePropertyAttribute()
        {
        }

        public SearchablePropertyAttribute(bool searchable)
        {
            Searchable = searchable;
        }

        public SearchablePropertyAttribute(bool searchable, bool recursive)
        {
            Searchable = searchable;
            Recursive = recursive;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class StatisticalPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ResettingPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class SubDialogPropertyAttribute : Attribute
    {
        public string ButtonText { get; }
        public string Icon { get; }
        public string ToolTip { get; }

        public SubDialogPropertyAttribute()
        {
        }

        public SubDialogPropertyAttribute(string buttonText)
        {
            ButtonText = buttonText;
        }

        public SubDialogPropertyAttribute(string buttonText, string icon)
        {
            ButtonText = buttonText;
            Icon = icon;
        }

        public SubDialogPropertyAttribute(string buttonText, string icon, string toolTip)
        {
            ButtonText = buttonText;
            Icon = icon;
            ToolTip = toolTip;
        }
    }

    /// <summary>Marks a property edited through a combo box over the members of an enum.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ComboPropertyAttribute : Attribute
    {
        public Type EnumType { get; }
        public string Label { get; }

        public ComboPropertyAttribute(Type enumType)
        {
            EnumType = enumType;
        }

        public ComboPropertyAttribute(Type enumType, string label)
        {
            EnumType = enumType;
            Label = label;
        }
    }

    /// <summary>Marks a property chosen from a list of objects of a type, shown by one member and stored by another.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ListComboPropertyAttribute : Attribute
    {
        public Type ItemType { get; }
        public string DisplayMember { get; }
        public string TargetProperty { get; }
        public string ValueMember { get; }

        public ListComboPropertyAttribute(Type itemType, string displayMember, string targetProperty, string valueMember)
        {
            ItemType = itemType;
            DisplayMember = displayMember;
            TargetProperty = targetProperty;
            ValueMember = valueMember;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ListComboPropertyDataPropertyAttribute : ListComboPropertyAttribute
    {
        public ListComboPropertyDataPropertyAttribute(Type itemType, string displayMember, string targetProperty, string valueMember)
            : base(itemType, displayMember, targetProperty, valueMember)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ImportExportPropertyAttribute : Attribute
    {
        public string DisplayName { get; }
        public string FileLabel { get; }

        public ImportExportPropertyAttribute(string displayName, string fileLabel)
        {
            DisplayName = displayName;
            FileLabel = fileLabel;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class DisplayReadonlyStringValuePropertyAttribute : Attribute
    {
        public string Value { get; }

        public DisplayReadonlyStringValuePropertyAttribute(string value)
        {
            Value = value;
        }
    }

    /// <summary>Where a searchable selector is shown in a property tree.</summary>
    public enum SearchableSelectorLocation
    {
        ONLY_ROOT_SELECTOR_TOP_NODE,
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class SearchableSelectorPropertyAttribute : Attribute
    {
        public string GetValueMethod { get; }
        public string GetTypeMethod { get; }
        public SearchableSelectorLocation SelectorLocation { get; }
        public SearchableSelectorLocation ValueLocation { get; }
        public bool Searchable { get; }
        public bool Recursive { get; }
        public bool ShowSelector { get; }

        public SearchableSelectorPropertyAttribute(string getValueMethod, string getTypeMethod, SearchableSelectorLocation selectorLocation,
            SearchableSelectorLocation valueLocation, bool searchable, bool recursive, bool showSelector)
        {
            GetValueMethod = getValueMethod;
            GetTypeMethod = getTypeMethod;
            SelectorLocation = selectorLocation;
            ValueLocation = valueLocation;
            Searchable = searchable;
            Recursive = recursive;
            ShowSelector = showSelector;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ShowHidePropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class PropertyDataPropertyAttribute : Attribute
    {
        public bool Value { get; }

        public PropertyDataPropertyAttribute(bool value)
        {
            Value = value;
        }
    }

    /// <summary>Marks a property whose value may come from a block model parameter.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class BlockModelPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class BlockModelParameterAttribute : Attribute
    {
    }

    /// <summary>Marks a member written to the analysis output.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class WriteToOutput : Attribute
    {
        public enum AttributeOption
        {
            MaterialId,
        }

        public AttributeOption Option { get; }

        public WriteToOutput(AttributeOption option)
        {
            Option = option;
        }
    }
}
