// Stand-in for the outside library namespace RFC: a plain replacement written from its callers in src/.

using System;

namespace RFC
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class DisplayPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class DescriptionWithFileLabelAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class SearchablePropertyAttribute : Attribute
    {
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
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ComboPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ListComboPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ListComboPropertyDataPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ImportExportPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class DisplayReadonlyStringValuePropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class SearchableSelectorPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class ShowHidePropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class PropertyDataPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class BlockModelParameterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public partial class WriteToOutputAttribute : Attribute
    {
    }

    public abstract partial class PropertyChangedRaiser
    {
    }

    public partial class PropertyChangedExtendedEventArgs : EventArgs
    {
    }

    public partial class Units
    {
    }

    public partial class Unit
    {
    }

    public partial class XObjectElement
    {
    }

    public partial class XDocumentWithMetadata
    {
    }

    public partial class SerialHierarchicalObjectElement
    {
    }

    public partial class SerialHierarchicalDocumentWithMetadata
    {
    }

    public partial interface ISerialHierarchicalConvertible
    {
    }

    public partial interface IXMLConvertible
    {
    }

    public partial interface IUnitConvertable
    {
    }

    public partial class RFCPropertyTree
    {
    }

    public partial class DelayedObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
    }

    public partial interface IReadOnlyObservableCollection<T> : System.Collections.Generic.IReadOnlyList<T>, System.Collections.Specialized.INotifyCollectionChanged
    {
    }

    public partial interface ILongActionHandler
    {
    }

    public partial class RFCBackgroundWorker : System.ComponentModel.BackgroundWorker
    {
    }

    public abstract partial class UndoableAction
    {
    }

    public partial class UndoRedoManager
    {
    }

    public enum eRFCIOStrings
    {
    }

    public partial interface IGenerateAppData
    {
    }

    public delegate void PropertyChangedExtendedEventHandler(object sender, PropertyChangedExtendedEventArgs e);

    public static partial class EnumViewConverter
    {
    }

    public enum SearchableSelectorLocation
    {
    }

}
