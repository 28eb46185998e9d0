// Stand-in for the framework's general helper library (namespace GeneralLib): contour ranges, search type decorators, reflection helpers.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GeneralLib
{
    /// <summary>The value range a contour legend covers.</summary>
    public class ContourRange
    {
    }

    public enum TypeDecoratorKind
    {
        GROUP_BY_NAME,
    }

    /// <summary>A named group of types for the node search (for example all material types).</summary>
    public class TypeDecorator
    {
        public TypeDecorator(string name, TypeDecoratorKind kind, IEnumerable<Type> types)
        {
            Name = name;
            Kind = kind;
            Types = types.ToList();
        }

        public string Name { get; }
        public TypeDecoratorKind Kind { get; }
        public List<Type> Types { get; }
    }

    /// <summary>
    /// Searching the model's nodes by type groups. Derived services choose the assemblies to scan and
    /// add their own groups; nothing is displayed.
    /// </summary>
    public class NodeSearchEngineService
    {
        public NodeSearchEngineService()
        {
        }

        /// <summary>The assemblies whose types are searched: all loaded ones.</summary>
        protected virtual List<Assembly> GenerateInitRelevantAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().ToList();
        }

        /// <summary>The common type groups; there are none here, derived services add theirs.</summary>
        protected virtual List<TypeDecorator> GenerateInitTypeDecorators(IEnumerable<Assembly> relevantAssemblies)
        {
            return new List<TypeDecorator>();
        }
    }

    public static class ReflectionExtension
    {
        /// <summary>
        /// The non-abstract classes in the assemblies that derive from (or implement) baseType;
        /// baseType itself is included when includeBaseType is true and it is a concrete class.
        /// Types that can't be loaded (missing dependencies) are skipped.
        /// </summary>
        public static List<Type> FindAllDerivedTypes(Type baseType, IEnumerable<Assembly> assemblies, bool includeBaseType)
        {
            var result = new List<Type>();
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    try
                    {
                        if (t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t) && (includeBaseType || t != baseType))
                        {
                            result.Add(t);
                        }
                    }
                    catch (Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException)
                    {
                        // A type whose dependencies are missing at run time can't be a match.
                    }
                }
            }
            return result;
        }
    }
}
