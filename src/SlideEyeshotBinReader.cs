using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using RFC;

namespace Slide3
{
    /// <summary> Slide-specific implementation of the EyeshotBinReader class. </summary>
    internal class SlideEyeshotBinReader : EyeshotBinReader
    {
        /// <summary> Constructs a new SlideEyeshotBinReader object. </summary>
        /// <param name="shDoc"> The SerialHierarchicalDocumentWithMetadata from which to read data from. </param>
        /// <param name="shObject"> The SerialHierarchicalObjectElement to use. </param>
        public SlideEyeshotBinReader(SerialHierarchicalDocumentWithMetadata shDoc, SerialHierarchicalObjectElement shObject)
            : base(shDoc, shObject)
        { }

        /// <summary> Sets up the entity factories. </summary>
        protected override void SetupFactories()
        {
            base.SetupFactories();

            // The factory instance is not kept; any registration would have to happen inside its
            // constructor.
            new SlideEntityFactoryReader();
        }
    }

    /// <summary>
    /// Slide-specific implementation of IEntityFactoryReader interface.
    /// </summary>
    public class SlideEntityFactoryReader : IEntityFactoryReader
    {
        private SerialHierarchicalDocumentWithMetadata _shDoc;
        private SerialHierarchicalObjectElement _shElementList;
        private SerialHierarchicalObjectElement _shCurrentElement;
        private readonly HashSet<string> _logMessages = new HashSet<string>();

        /// <summary> Constructs a new instance of the SlideEntityFactoryReader class. </summary>
        public SlideEntityFactoryReader()
        {
            
        }

        /// <summary>
        /// Loads supported entity types that are not in the base RFC.EyeshotBinReader class.
        /// </summary>
        /// <param name="entityLabel"> Label representing the entity type. </param>
        /// <param name="doc"> Document associated with the entity. </param>
        /// <param name="element_list"> (See SerialHierarchicalObjectElement)
        /// The actual serial hierarchical element list containing data for the entity (this is a direct reference to the entity in the file). </param>
        /// <param name="current_element"> (See SerialHierarchicalObjectElement)
        /// The current serial hierarchical element where data will be loaded (this is a direct reference to the entity in the file). </param>
        public Entity LoadEntity(string entityLabel, SerialHierarchicalDocumentWithMetadata doc, 
                                 SerialHierarchicalObjectElement element_list, SerialHierarchicalObjectElement current_element)
        {
            _shDoc = doc;
            _shElementList = element_list;
            _shCurrentElement = current_element;

            // Always returns null, so this factory supplies no entity types of its own.
            return null;
        }

        /// <summary>
        /// Checks any load messages that were created as a result of the data reading.
        /// </summary>
        public IReadOnlyCollection<string> LogMessages { get { return _logMessages; } }
    }
}
