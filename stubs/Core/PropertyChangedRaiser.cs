// Stand-in for the framework's change-notification base in namespace RFC: INotifyPropertyChanged plus an extended event carrying old and new values.

using System.ComponentModel;

namespace RFC
{
    /// <summary>Arguments of the extended change event: the property name with its old and new values.</summary>
    public partial class PropertyChangedExtendedEventArgs : PropertyChangedEventArgs
    {
        public object OldValue { get; }
        public object NewValue { get; }
        /// <summary>Optional extra data passed by the raiser.</summary>
        public object Tag { get; }

        public PropertyChangedExtendedEventArgs(string propertyName, object oldValue, object newValue)
            : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public PropertyChangedExtendedEventArgs(string propertyName, object oldValue, object newValue, object tag)
            : this(propertyName, oldValue, newValue)
        {
            Tag = tag;
        }
    }

    public delegate void PropertyChangedExtendedEventHandler(object sender, PropertyChangedExtendedEventArgs e);

    /// <summary>
    /// Base class for objects that announce property changes. Every RaisePropertyChanged overload raises
    /// PropertyChanged and PropertyChangedExtended (the latter with the old and new values when given).
    /// </summary>
    public abstract partial class PropertyChangedRaiser : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangedExtendedEventHandler PropertyChangedExtended;

        public virtual void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName, null, null, null);
        }

        /// <summary>Raises the change of a property to a new value (old value unknown).</summary>
        public virtual void RaisePropertyChanged(string propertyName, object newValue)
        {
            RaisePropertyChanged(propertyName, null, newValue, null);
        }

        public virtual void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            RaisePropertyChanged(propertyName, oldValue, newValue, null);
        }

        public virtual void RaisePropertyChanged(string propertyName, object oldValue, object newValue, object tag)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            PropertyChangedExtended?.Invoke(this, new PropertyChangedExtendedEventArgs(propertyName, oldValue, newValue, tag));
        }
    }
}
