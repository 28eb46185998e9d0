using devDept.Geometry;
using devDept.Eyeshot.Entities;
using RFC;

namespace Slide3
{
    /// <summary> Slide-specific implementation of EyeshotBinWriter class. </summary>
    public class SlideEyeshotBinWriter : EyeshotBinWriter
    {
        /// <summary> Constructs a new instance of the SlideEyeshotBinWriter class. </summary>
        /// <param name="shDoc"> (See SerialHierarchicalDocumentWithMetadata) The current document to write the data to. </param>
        /// <param name="shObject"> (See SerialHierarchicalObjectElement) The current object to write the data to. </param>
        /// <param name="cadProject"> (See ICAD3DProject) The current project that contains the current CAD self-reference. </param>
        public SlideEyeshotBinWriter(SerialHierarchicalDocumentWithMetadata shDoc, SerialHierarchicalObjectElement shObject, ICAD3DProject cadProject)
            : base(shDoc, shObject, cadProject)
        { }

        /// <summary> Sets up the entity factories. </summary>
        protected override void SetupFactories()
        {
            base.SetupFactories();

            // The instance is discarded, so any registration would have to happen in its
            // constructor.
            new SlideEntityFactoryWriter(_cadProject);

        }
    }

    /// <summary>
    /// Slide-specific implementation of IEntityFactoryWriter interface.
    /// </summary>
    public class SlideEntityFactoryWriter : IEntityFactoryWriter
    {
        private SerialHierarchicalDocumentWithMetadata _shDoc;
        private SerialHierarchicalObjectElement _shElementList;
        private SerialHierarchicalObjectElement _shCurrentElement;

        private ICAD3DProject _cadProject;

        /// <summary> Constructs a new instance of the SlideEntityFactoryWriter class. </summary>
        /// <param name="cad_project"> (See ICAD3DProject) The current project that contains the current CAD self-reference. </param>
        public SlideEntityFactoryWriter(ICAD3DProject cad_project)
        {
            _cadProject = cad_project;
        }

        /// <summary>
        /// Writes the entity to file.
        /// </summary>
        /// <param name="entity"> The entity to write </param>
        /// <param name="doc"> The current document to write the data to. </param>
        /// <param name="element_list"> (See SerialHierarchicalObjectElement)
        ///                                 A SerialHierarchicalObjectElement that contains a list/array of data. </param>
        /// <param name="current_element"> (See SerialHierarchicalObjectElement)
        ///                                 A SerialHierarchicalObjectElement that contains the current object data being written. </param>
        public void WriteElement(Entity entity, SerialHierarchicalDocumentWithMetadata doc, SerialHierarchicalObjectElement element_list, SerialHierarchicalObjectElement current_element)
        {
            _shDoc = doc;
            _shElementList = element_list;
            _shCurrentElement = current_element;

            // The type name is computed but not used, and nothing is written for the entity.
            var typeString = entity.GetType().ToString();
        }
    }


}
