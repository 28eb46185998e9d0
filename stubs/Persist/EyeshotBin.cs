// Stand-in for the framework's binary persistence of CAD entities (namespace RFC).

using System;
using System.Collections.Generic;
using System.IO;
using devDept.Eyeshot.Entities;

namespace RFC
{
    /// <summary>Reads entity types that the base reader does not know.</summary>
    public partial interface IEntityFactoryReader
    {
    }

    /// <summary>Writes entity types that the base writer does not know.</summary>
    public partial interface IEntityFactoryWriter
    {
    }

    /// <summary>Reads the entities written by EyeshotBinWriter from a serialized object.</summary>
    public partial class EyeshotBinReader
    {
        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shObject;

        public EyeshotBinReader(SerialHierarchicalDocumentWithMetadata shDoc, SerialHierarchicalObjectElement shObject)
        {
            _shDoc = shDoc;
            _shObject = shObject;
        }

        /// <summary>Sets up the readers of entity types beyond the standard ones.</summary>
        protected virtual void SetupFactories()
        {
        }

        /// <summary>Reads a count followed by that many entities.</summary>
        public Entity[] LoadElements()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>Writes entities into a serialized object.</summary>
    public partial class EyeshotBinWriter
    {
        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shObject;
        protected ICAD3DProject _cadProject;

        public EyeshotBinWriter(SerialHierarchicalDocumentWithMetadata shDoc, SerialHierarchicalObjectElement shObject, ICAD3DProject cadProject)
        {
            _shDoc = shDoc;
            _shObject = shObject;
            _cadProject = cadProject;
        }

        /// <summary>Sets up the writers of entity types beyond the standard ones.</summary>
        protected virtual void SetupFactories()
        {
        }

        /// <summary>Writes the count of entities followed by each entity.</summary>
        public void WriteElements(Entity[] entities)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>Reads entities from the older plain binary geometry files.</summary>
    public class LegacyEyeshotBinReader
    {
        private readonly BinaryReader _reader;

        public LegacyEyeshotBinReader(BinaryReader reader)
        {
            _reader = reader;
        }

        /// <summary>Reads one entity.</summary>
        public Entity LoadElement()
        {
            throw new NotImplementedException();
        }

        /// <summary>Reads a count followed by that many entities.</summary>
        public Entity[] LoadElements()
        {
            int count = _reader.ReadInt32();
            Entity[] entities = new Entity[count];
            for (int i = 0; i < count; i++)
            {
                entities[i] = LoadElement();
            }
            return entities;
        }
    }
}
