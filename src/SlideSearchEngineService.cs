/*
 * Supplies the node search service with the assemblies to scan and the type decorators to group
 * by. The scan covers every assembly loaded in the current domain except those whose full name
 * contains "RS3_Model". The decorator list is the base class's common decorators followed by three
 * name-grouped decorators for materials, slip surfaces and supports, each built from every type
 * derived from its base data type. The three decorator properties are set inside
 * GenerateInitTypeDecorators, so they stay null until that method runs.
 */
using RFC;
using System;
using System.Collections.Generic;
using System.Linq;
using Slide3BlockModel;
using GeneralLib;

namespace Slide3
{
    public class SlideSearchEngineService : NodeSearchEngineService
    {
        public TypeDecorator MaterialTypeDecorator { get; protected set; }
        public TypeDecorator SlipSurfacesTypeDecorator { get; protected set; }
        public TypeDecorator BoltTypeDecorator { get; protected set; }

        public SlideSearchEngineService()
        {

        }

        protected  override List<System.Reflection.Assembly> GenerateInitRelevantAssemblies()
        {
            // Contains matches anywhere in the full name, so any assembly whose name includes that
            // text is left out.
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.FullName.Contains("RS3_Model")).ToList();
        }

        protected override List<TypeDecorator> GenerateInitTypeDecorators(IEnumerable<System.Reflection.Assembly> relevantAssemblies)
        {
            //Create the Common Type Decorators
            var result = base.GenerateInitTypeDecorators(relevantAssemblies);

            //Create Slide Specific Type Decorators
            MaterialTypeDecorator = new TypeDecorator("Material", TypeDecoratorKind.GROUP_BY_NAME, ReflectionExtension.FindAllDerivedTypes(typeof(MaterialData), relevantAssemblies, true));
            // The third argument to FindAllDerivedTypes is true in all three calls, so each
            // decorator is built the same way.
            SlipSurfacesTypeDecorator = new TypeDecorator("Slip Surfaces", TypeDecoratorKind.GROUP_BY_NAME, ReflectionExtension.FindAllDerivedTypes(typeof(SlopeLimitData), relevantAssemblies, true));
            BoltTypeDecorator = new TypeDecorator("Support", TypeDecoratorKind.GROUP_BY_NAME, ReflectionExtension.FindAllDerivedTypes(typeof(SlideBoltData), relevantAssemblies, true));

           
            // Appending after the base list keeps the common decorators first, followed by
            // Material, Slip Surfaces and Support in that order.
            result.Add(MaterialTypeDecorator);
            result.Add(SlipSurfacesTypeDecorator);
            result.Add(BoltTypeDecorator);

            return result;
        }


    }
}
