using DesignStandards;
using RFC;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Slide3
{
    /// <summary>
    /// Holds the list of design standards and the selected one. Only editable standards go to the
    /// file; the built-in defaults are rebuilt by the constructor, and fromXML appends the saved
    /// ones to them.
    /// </summary>
    public class DesignStandardSettings : PropertyChangedRaiser, IXMLConvertible
    {

        /// <summary>
        /// Number of built-in standards the constructor creates. AllowExportPartialFactors depends
        /// on this count.
        /// </summary>
        private const int NUM_DEFAULT_DESIGNS = 7;

        private string _selectedDesignStandardID;
        private DesignStandard _selectedDesignStandard;



        public DesignStandards.DesignStandard SelectedDesignStandard
        {
            get { return _selectedDesignStandard; }
            set
            {
                _selectedDesignStandard = value;
                RaisePropertyChanged(nameof(SelectedDesignStandard));

                //Only set the ID for use during deserialization if it is not null,
                //because when DesignNotSet is chosen, we don't want to lose the last selected actual standard
                if (value != null)
                {
                    // Remembered GUID used by fromXML to find the selected standard again after
                    // load and by toXML to save it.
                    _selectedDesignStandardID = _selectedDesignStandard?.GUID;

                    RaisePropertyChanged(nameof(EnableViewEditPartialFactors));
                    RaisePropertyChanged(nameof(AllowExportPartialFactors));
                    //Going to reraise the design standards list to force a redraw of the radio buttons, which need
                    //to be redrawn if this save happens after editing, because editing the labels replaces the entire design standard
                    //with a new one
                    RaisePropertyChanged(nameof(DesignStandards));
                }
            }
        }

        /// <summary>
        /// Convenience method to determine if editing design standards/partial factors should be available in the settings window
        /// </summary>
        public bool EnableViewEditPartialFactors
        {
            // Throws if no standard is selected. Editable standards stay editable even when their
            // type is NOT_SET.
            get { return _selectedDesignStandard.editable || _selectedDesignStandard.DesignType != DesignStandardType.NOT_SET; }
        }


        /// <summary>
        /// Determines if the "Export..." button for the partial factor editor should be available.  Assumes the 7th and greater
        /// design standard in the list are "default" readonly factors.  Underetmined if this is true.
        /// </summary>
        public bool AllowExportPartialFactors
        {
            // True only when user standards were added beyond the built-in ones. It assumes the
            // built-ins are always first and there are exactly NUM_DEFAULT_DESIGNS of them.
            get { return DesignStandards.Count > NUM_DEFAULT_DESIGNS; }
        }

        public ObservableCollection<DesignStandard> DesignStandards { get; set; }


        public bool SingleFactor { get; set; } = true;

        //At one point in development, there were two loading factors that could be applied to permanent loading so this is a little awkward...
        public bool ApplyPermanentLoadingFactor { get; set; }


        /// <summary>
        /// Convenience property to determine if the Design Standard should be in use
        /// </summary>
        public bool DesignStandardInUse
        {
            // Throws when SelectedDesignStandard is null.
            get { return this.SelectedDesignStandard.DesignType != DesignStandardType.NOT_SET; }
        }


        public DesignStandardSettings()
        {
            DesignStandards = new ObservableCollection<DesignStandards.DesignStandard>(
                ManageDesignStandards.CreateDefaultDesignStandards());

            // The first default is the initial selection and is also where fromXML falls back.
            SelectedDesignStandard = DesignStandards[0];
        }


        public DesignStandardSettings(DesignStandardSettings other)
        {
            // DesignStandards starts null here and is created by copyFrom.
            copyFrom(other);
        }


        public virtual void copyFrom(DesignStandardSettings other)
        {
            // A new collection holding the same standard objects, so edits to a standard in place
            // show up in both settings.
            DesignStandards = new ObservableCollection<DesignStandards.DesignStandard>(other.DesignStandards);
            SelectedDesignStandard = other.SelectedDesignStandard;
            SingleFactor = other.SingleFactor;
            ApplyPermanentLoadingFactor = other.ApplyPermanentLoadingFactor;
        }


        #region Serialization

        /// <summary>
        /// Expects the built-in defaults to be in DesignStandards already. Saved standards are
        /// appended after them, so calling this twice adds the standards twice.
        /// </summary>
        public void fromXML(XObjectElement xDesignStandardSettings, XDocumentWithMetadata xDoc)
        {
            if (xDesignStandardSettings is null)
                return;


            // With no count, nothing is read from DesignType keys, and any saved Standard element
            // would have no type to match.
            int numDesignStandards = xDesignStandardSettings.Item("NumDesignStandards", 0);

            _selectedDesignStandardID = xDesignStandardSettings.Item("_selectedDesignStandardID", _selectedDesignStandardID);
            SingleFactor = xDesignStandardSettings.Item("SingleFactor", SingleFactor);
            ApplyPermanentLoadingFactor = xDesignStandardSettings.Item("ApplyPermanentLoadingFactor", ApplyPermanentLoadingFactor);

            List<DesignStandardType> designStandardTypes = new List<DesignStandardType>();

            for (int i = 0; i < numDesignStandards; i++)
            {
                string str = xDesignStandardSettings.Item($"{nameof(DesignStandard.DesignType)}{i}", string.Empty);

                // The types are read first because each saved Standard element must be built as
                // the right subclass before its own fromXML runs.
                DesignStandardType id = (DesignStandardType)EnumViewConverter.GetEnumValueFromFileLabel(typeof(DesignStandardType), str);

                designStandardTypes.Add(id);
            }

            //need separate iterator ID because design  standards types list need to  correlate to the individual design standards,
            //but both parts can't be iterated over  in the same foreach loop
            int designStandardIterator = 0;

            XObjectElement xDesignStandards = xDesignStandardSettings.ObjectElement("DesignStandards");

            if(xDesignStandards != null)
            {
                foreach (XObjectElement xStandard in xDesignStandards.ObjectElements())
                {
                    DesignStandard designStandard = new DesignStandard();

                    // Relies on the nth DesignType key matching the nth child element. A file with
                    // more children than keys throws here.
                    switch (designStandardTypes[designStandardIterator])
                    {
                        case DesignStandardType.EUROCODE_G2:
                        case DesignStandardType.EUROCODE_GENERAL:
                        case DesignStandardType.EUROCODE_G1:
                        case DesignStandardType.EUROCODE_G3:
                        case DesignStandardType.EUROCODE_CUSTOM:
                            designStandard = new EurocodeDesignStandard();
                            designStandard.fromXML(xStandard, xDoc);
                            break;
                        case DesignStandardType.BRITISH_GENERAL:
                        case DesignStandardType.BRITISH_PERMANENT:
                        case DesignStandardType.BRITISH_TEMPORARY:
                            designStandard = new BSDesignStandard();
                            designStandard.fromXML(xStandard, xDoc);
                            break;
                        case DesignStandardType.NOT_SET:
                            designStandard.fromXML(xStandard, xDoc);
                            break;
                    }

                    // The type is set after loading so the value from the separate key always
                    // wins.
                    designStandard.DesignType = designStandardTypes[designStandardIterator];
                    DesignStandards.Add(designStandard);
                    designStandardIterator++;
                }
            }


            //Find the previous selected design standard and update the one that is actually the one selected 
            List<DesignStandard> foundDesigns = DesignStandards.Where(i => i.GUID == _selectedDesignStandardID).ToList();

            // The Where result is never null, so only Any decides which branch runs. With no GUID
            // match the first built-in standard is selected.
            if (  ( foundDesigns is object) && foundDesigns.Any())
            {
                SelectedDesignStandard = foundDesigns.First();
            }
            else
            {
                SelectedDesignStandard = DesignStandards.First();
            }

        }


        public XObjectElement toXML(XObjectElement xDesignStandardSettings, XDocumentWithMetadata xDoc)
        {
            // Built-in, non-editable standards are left out because the constructor recreates them
            // on load.
            var editableDesignStandards = this.DesignStandards.Where(i => i.editable).ToList();

            xDesignStandardSettings.Item("NumDesignStandards", editableDesignStandards.Count);
            xDesignStandardSettings.Item("_selectedDesignStandardID", _selectedDesignStandardID);
            xDesignStandardSettings.Item("SingleFactor", SingleFactor);
            xDesignStandardSettings.Item("ApplyPermanentLoadingFactor", ApplyPermanentLoadingFactor);

            //design type must be saved separately  from the design standard ojects so that it can be correlated the right object type during
            //deserialization
            for(int i = 0; i < editableDesignStandards.Count; i++)
            {
                // Index i here must match the order of the elements written below, since fromXML
                // pairs them by position.
                xDesignStandardSettings.Item($"{nameof(DesignStandard.DesignType)}{i}", 
                    EnumViewConverter.GetEnumFileLabel(editableDesignStandards[i].DesignType));
            }

            XObjectElement xDesignStandardsElement = new XObjectElement("DesignStandards", typeof(List<DesignStandard>));
            foreach (DesignStandard designStandard in editableDesignStandards )
            {
                // A type not listed here writes no element while its DesignType key is still
                // written, which would shift the pairing on load.
                switch ( designStandard.DesignType )
                {
                    case DesignStandardType.EUROCODE_G2:
                    case DesignStandardType.EUROCODE_GENERAL:
                    case DesignStandardType.EUROCODE_G1:
                    case DesignStandardType.EUROCODE_G3:
                    case DesignStandardType.EUROCODE_CUSTOM:
                        xDesignStandardsElement.Add(designStandard.toXML(new XObjectElement("Standard", typeof(EurocodeDesignStandard)), xDoc));
                        break;
                    case DesignStandardType.BRITISH_GENERAL:
                    case DesignStandardType.BRITISH_PERMANENT:
                    case DesignStandardType.BRITISH_TEMPORARY:
                        xDesignStandardsElement.Add(designStandard.toXML(new XObjectElement("Standard", typeof(BSDesignStandard)), xDoc));
                        break;
                    case DesignStandardType.NOT_SET:
                        xDesignStandardsElement.Add(designStandard.toXML(new XObjectElement("Standard", typeof(DesignStandard)), xDoc));
                        break;
                }
            }

            xDesignStandardSettings.Add(xDesignStandardsElement);
            return xDesignStandardSettings;
        }

        #endregion
    }
}
