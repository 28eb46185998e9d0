// Stand-in for the framework's dynamic property namespace RFC.PropertyDefinitions: values whose provider can be swapped, plus metadata.

using System;
using System.Collections.Generic;

namespace RFC.PropertyDefinitions
{
    /// <summary>
    /// A value of type T read through a replaceable data provider, with a list of metadata that
    /// describes where the value may come from.
    /// </summary>
    public partial class DynamicProperty<T>
    {
        public DynamicProperty()
        {
            metaData = new List<MetaData>();
        }

        /// <summary>A copy holding its own copy of each metadata entry; the owner attaches its own provider.</summary>
        public DynamicProperty(DynamicProperty<T> other)
        {
            metaData = other.metaData.ConvertAll(meta => meta.Copy());
        }

        /// <summary>The provider currently supplying the value.</summary>
        public DataProvider<T> data { get; private set; }

        /// <summary>Metadata entries; a property (not a field) because callers find it by reflection.</summary>
        public List<MetaData> metaData { get; set; }

        /// <summary>Replaces the provider that supplies the value.</summary>
        public void UpdatedProvider(DataProvider<T> provider)
        {
            data = provider;
        }

        public override string ToString()
        {
            return data == null ? string.Empty : Convert.ToString(data.GetUnderDefaultContext());
        }
    }

    /// <summary>Supplies a value of type T.</summary>
    public abstract partial class DataProvider<T>
    {
        /// <summary>The value when no particular context (location, sample) is given.</summary>
        public abstract T GetUnderDefaultContext();
    }

    /// <summary>A provider holding one stored value.</summary>
    public partial class StandardProvider<T> : DataProvider<T>
    {
        public StandardProvider()
        {
        }

        public StandardProvider(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        public void SetUnderDefaultContext(T value)
        {
            Value = value;
        }

        public override T GetUnderDefaultContext()
        {
            return Value;
        }
    }

    /// <summary>Base of metadata attached to a dynamic property.</summary>
    public abstract partial class MetaData
    {
        internal MetaData Copy()
        {
            return (MetaData)MemberwiseClone();
        }
    }

    /// <summary>Human-readable name of a dynamic property.</summary>
    public partial class DescriptionMeta : MetaData
    {
        public string name { get; set; }
    }

    /// <summary>Tells whether the block-model parameter behind a dynamic property exists and may be used.</summary>
    public partial class BlockModelParamExistsMeta : MetaData
    {
        /// <summary>Called with the current disabled flag; returns whether the parameter exists.</summary>
        public Func<bool, bool> blockModelParamExists { get; set; }

        public bool disabled { get; set; }

        public string disabledTooltip { get; set; }
    }

    /// <summary>The user's choice to take a dynamic property's value from the block model.</summary>
    public partial class UseBlockModelParamMeta : MetaData
    {
        public bool useBlockModelParam { get; set; }
    }

    /// <summary>Metadata that can tell whether a block model is present.</summary>
    public partial interface IBlockModelExistsMeat
    {
    }

    /// <summary>A data provider that can describe its data as text.</summary>
    public partial interface IStringProvidingDataProvider
    {
    }
}
