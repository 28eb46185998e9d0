/*
 * Adds a load-action setting on top of the base load conditions and saves or restores the whole
 * set of load values as one XML element. Copying goes through copyProperties, and Clone builds the
 * copy through the copy constructor with the current staged project. toXML lets the base class
 * write first and then adds fixed keys to the same element. fromXML reads those same keys back in
 * the same order. Stage changes are ignored here, while SlideSeismicLoading prunes its stage
 * factors.
 */
using System.Collections.Specialized;
namespace Slide3
{
    public class SlideLoadConditions : RFC.LoadConditions
    {
        /// <summary>
        /// Held only in this class. It is copied by copyProperties, saved as an enum file label by
        /// toXML and rebuilt from that label by fromXML.
        /// </summary>
        private RFC.LoadConditions.eLoadAction _loadAction;


        public SlideLoadConditions(RFC.IStagedProject project, string name, LoadAttachmentType attachment) : base(project, name, attachment)
        {
        }

        public SlideLoadConditions(RFC.IStagedProject project) : base(project)
        {

        }

        /// <summary>
        /// Clone uses this constructor to build a copy bound to the given staged project.
        /// </summary>
        public SlideLoadConditions(RFC.LoadConditions other, RFC.IStagedProject project) : base(other, project)
        {
        }



        public override void copyProperties(RFC.PropertyData other)
        {
            base.copyProperties(other);

            // copyProperties accepts any PropertyData. Only a SlideLoadConditions source hands
            // over its load action; any other source leaves _loadAction at its current value after
            // the base copy.
            if (other != null && other is SlideLoadConditions)
            {
                var other1 = other as SlideLoadConditions;
                _loadAction = other1._loadAction;
            }
        }

        public override object Clone()
        {
            // Passing StagedProject keeps the clone tied to the same project as the original.
            return new SlideLoadConditions(this, StagedProject);
        }

        public RFC.LoadConditions.eLoadAction LoadAction
        {
            get { return _loadAction; }
            set
            {
                _loadAction = value;
                // There is no equality check, so listeners are notified on every assignment, even
                // when the value is unchanged.
                RaisePropertyChanged(nameof(LoadAction));
            }
        }


        public override RFC.XObjectElement toXML(RFC.XObjectElement xLoadData, RFC.XDocumentWithMetadata xDoc)
        {
            // The base writes first, so these keys are appended to the element it has already
            // filled.
            base.toXML(xLoadData, xDoc); //base class write to XML at the beginning

            // Enums are stored as their integer values, and fromXML casts them back to the same
            // enum types.
            xLoadData.Item("LoadTypeIndex", (int)_loadTypeIndex);
            xLoadData.Item("LoadAttachmentType", (int)_loadAttachment);

            // Each sub-load is nested under its own element name, which fromXML looks up again
            // through ObjectElement.
            xLoadData.Add(UniformLoad.toXML(new RFC.XObjectElement("UniformLoad", UniformLoad.GetType()), xDoc));
            xLoadData.Add(NonUniformLoad.toXML(new RFC.XObjectElement("NonUniformLoad", NonUniformLoad.GetType()), xDoc));
            xLoadData.Add(ElevationLoad.toXML(new RFC.XObjectElement("ElevationLoad", ElevationLoad.GetType()), xDoc));

            xLoadData.Item("OrientationType", (int)_orientationType);
            xLoadData.Item("FlipOrientation", _flipOrientation);

            // These values are written through the public properties but restored straight into
            // the backing fields, so loading runs no property setters.
            xLoadData.Item("VectorX", VectorX);
            xLoadData.Item("VectorY", VectorY);
            xLoadData.Item("VectorZ", VectorZ);
            xLoadData.Item("Trend", Trend);
            xLoadData.Item("Plunge", Plunge);

            xLoadData.Item("IsLoadExcessPP", IsLoadExcessPP);

            // LoadAction is saved as the file label text from EnumViewConverter rather than as a
            // number.
            xLoadData.Item("LoadAction", RFC.EnumViewConverter.GetEnumFileLabel(LoadAction));

            return xLoadData;
        }

        public override void fromXML(RFC.XObjectElement xLoadData, RFC.XDocumentWithMetadata xDoc)
        {
            base.fromXML(xLoadData, xDoc); //base class read from XML at the beginning

            // Each read passes the field's current value as its fallback argument.
            _loadTypeIndex = (LoadType)xLoadData.Item("LoadTypeIndex", (int)_loadTypeIndex);
            _loadAttachment = (LoadAttachmentType)xLoadData.Item("LoadAttachmentType", (int)_loadAttachment);

            UniformLoad.fromXML(xLoadData.ObjectElement("UniformLoad"), xDoc);
            NonUniformLoad.fromXML(xLoadData.ObjectElement("NonUniformLoad"), xDoc);
            ElevationLoad.fromXML(xLoadData.ObjectElement("ElevationLoad"), xDoc);

            _orientationType = (LoadOrientationType)xLoadData.Item("OrientationType", (int)_orientationType);

            _flipOrientation = xLoadData.Item("FlipOrientation", _flipOrientation);

            _vectorX = xLoadData.Item("VectorX", _vectorX);
            _vectorY = xLoadData.Item("VectorY", _vectorY);
            _vectorZ = xLoadData.Item("VectorZ", _vectorZ);

            _trend = xLoadData.Item("Trend", _trend);
            _plunge = xLoadData.Item("Plunge", _plunge);

            _isLoadExcessPP = xLoadData.Item("IsLoadExcessPP", _isLoadExcessPP);

            var loadActionFileLabel = xLoadData.Item("LoadAction", string.Empty);
            // The label is converted back by passing the enum type, so it is matched only against
            // eLoadAction's own labels.
            _loadAction = (RFC.LoadConditions.eLoadAction)RFC.EnumViewConverter.GetEnumValueFromFileLabel(typeof(RFC.LoadConditions.eLoadAction), loadActionFileLabel);
        }

        #region RFC Stageable implementation
        public override void OnPreviewStagesChange(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Do nothing for LoadCondidtions because it has none, nor would we want any, StageFactors
            return;
        }
        #endregion
    }
}
