// Stand-in for the framework's enum helpers in namespace RFC: descriptions and file labels of enum members read from DescriptionWithFileLabel.

using System;
using System.ComponentModel;
using System.Reflection;

namespace RFC
{
    /// <summary>Maps enum members to their description and file label, and file labels back to members.</summary>
    public static partial class EnumViewConverter
    {
        private static T MemberAttribute<T>(Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field?.GetCustomAttribute<T>();
        }

        /// <summary>The file label of a member; its name when it has none.</summary>
        public static string GetEnumFileLabel(this Enum value)
        {
            return MemberAttribute<DescriptionWithFileLabelAttribute>(value)?.FileLabel ?? value.ToString();
        }

        /// <summary>The description of a member; its name when it has none.</summary>
        public static string GetEnumDescription(Enum value)
        {
            return MemberAttribute<DescriptionWithFileLabelAttribute>(value)?.Description
                ?? MemberAttribute<DescriptionAttribute>(value)?.Description
                ?? value.ToString();
        }

        /// <summary>
        /// The member whose file label (or else name) is label; the first member of the enum when none matches.
        /// </summary>
        public static object GetEnumValueFromFileLabel(Type enumType, string label)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetCustomAttribute<DescriptionWithFileLabelAttribute>()?.FileLabel == label)
                {
                    return field.GetValue(null);
                }
            }
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (string.Equals(field.Name, label, StringComparison.OrdinalIgnoreCase))
                {
                    return field.GetValue(null);
                }
            }
            FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            return fields.Length > 0 ? fields[0].GetValue(null) : Enum.ToObject(enumType, 0);
        }
    }

    /// <summary>Extension methods for enum members.</summary>
    public static partial class EnumExtender
    {
        /// <summary>The display name (description) of a member.</summary>
        public static string GetDisplayName(this Enum value)
        {
            return EnumViewConverter.GetEnumDescription(value);
        }
    }
}
