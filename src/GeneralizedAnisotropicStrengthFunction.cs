/*
 * Holds a named generalized anisotropic strength function tied to a base material, made up of an
 * orientation scheme, a mapping scheme and an observable list of per-point data. Every constructor
 * reaches restoreDefault, which sets DIP_DIPDIR and MAPPING_A_B with one default point; the copy
 * constructor then overwrites that state through copyProperties, which clones each point. toXML
 * and fromXML persist identity, base material, points and both enums as file labels, and
 * AllowedEntries derives column names from the two enums. The remaining methods walk every point
 * to convert units, remap surface IDs or refresh block-model enable flags, using the project
 * captured at construction.
 */
using RFC;
using RFC.PropertyDefinitions;
using Slide3BlockModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Slide3
{
    public class GeneralizedAnisotropicStrengthFunction : FunctionData, IXMLConvertible, IImportableProperty, IUnitConvertable
    {
        /// <summary>
        /// Cast from the constructor argument, so it is null when that argument is not a
        /// SlideProject; every point this class creates receives it.
        /// </summary>
        SlideProject _slideProj;

        private string _baseMaterialID = "";
        private string _baseMaterialName = "";

        private AnisotropyDefinition _anisotropyDefinition;
        private eAnisotropyMappingFunction _anisotropyMappingFunction;

        private DelayedObservableCollection<SlideGeneralizedAnisotropicPoint> _dataPoints;

        private List<string> _allowedEntries;


        public GeneralizedAnisotropicStrengthFunction(IStagedProject proj) : this(Guid.NewGuid().ToString(), proj)
        {
        }

        public GeneralizedAnisotropicStrengthFunction(string uuid, IStagedProject proj)
        {
            UUID = uuid;
            _slideProj = proj as SlideProject;
            // Must run in the constructor because _dataPoints and _allowedEntries are created only
            // in restoreDefault; without it DataPoints and AllowedEntries would be null.
            restoreDefault();
        }

        /// <summary>
        /// The chained constructor first assigns a fresh GUID and a default point, then
        /// copyProperties replaces the UUID with the other function's and the points with clones of
        /// its points.
        /// </summary>
        public GeneralizedAnisotropicStrengthFunction(GeneralizedAnisotropicStrengthFunction other, IStagedProject proj) : this(proj)
        {
            copyProperties(other);
        }

        public string BaseMaterialID
        {
            get { return _baseMaterialID; }
            set
            {
                // These setters notify only when the value actually differs, while the DataPoints
                // setter notifies on every assignment.
                if (_baseMaterialID != value)
                {
                    _baseMaterialID = value;
                    RaisePropertyChanged("BaseMaterialID");
                }
            }
        }
        public string BaseMaterialName
        {
            get { return _baseMaterialName; }
            set
            {
                if (_baseMaterialName != value)
                {
                    _baseMaterialName = value;
                    RaisePropertyChanged("BaseMaterialName");
                }
            }
        }
        public AnisotropyDefinition anisotropyDefinition
        {
            get { return _anisotropyDefinition; }
            set
            {
                if (_anisotropyDefinition != value)
                {
                    _anisotropyDefinition = value;
                    RaisePropertyChanged("anisotropyDefinition");
                }
            }
        }
        public eAnisotropyMappingFunction anisotropyMappingFunction
        {
            get { return _anisotropyMappingFunction; }
            set
            {
                if (_anisotropyMappingFunction != value)
                {
                    _anisotropyMappingFunction = value;
                    RaisePropertyChanged("anisotropyMappingFunction");
                }
            }
        }

        public DelayedObservableCollection<SlideGeneralizedAnisotropicPoint> DataPoints
        {
            get { return _dataPoints; }
            set
            {
                _dataPoints = value;
                RaisePropertyChanged("DataPoints");
            }
        }

        public List<string> AllowedEntries
        {
            get
            {
                // The same list instance is cleared and refilled on every read, so a list obtained
                // earlier changes on the next read. For example, DIP_DIPDIR with MAPPING_A_B gives
                // Dip, DipDir, A1, B1, and any other enum value adds nothing.
                _allowedEntries.Clear();

                switch (anisotropyDefinition)
                {
                    case AnisotropyDefinition.DIP_DIPDIR:
                        _allowedEntries.Add("Dip");
                        _allowedEntries.Add("DipDir");
                        break;
                    default:
                        break;
                }

                switch (anisotropyMappingFunction)
                {
                    case eAnisotropyMappingFunction.MAPPING_A_B:
                        _allowedEntries.Add("A1");
                        _allowedEntries.Add("B1");
                        break;
                    default:
                        break;
                }

                return _allowedEntries;
            }
            set
            {
                // Replaces the backing list, but the next read still clears and refills whatever
                // list is stored here.
                _allowedEntries = value;
            }
        }

        public string DisplayNameOfType
        {
            get
            {
                return "Generalized Anisotropic Function";
            }
        }

        public override FunctionData clone()
        {
            return new GeneralizedAnisotropicStrengthFunction(this, _slideProj);
        }

        public override void copyProperties(FunctionData to_copy)
        {
            // Passing any other FunctionData type leaves this instance unchanged.
            if (to_copy is GeneralizedAnisotropicStrengthFunction function_to_copy)
            {
                UUID = to_copy.UUID;
                Name = to_copy.Name;
                BaseMaterialID = function_to_copy.BaseMaterialID;
                BaseMaterialName = function_to_copy.BaseMaterialName;
                anisotropyDefinition = function_to_copy.anisotropyDefinition;
                anisotropyMappingFunction = function_to_copy.anisotropyMappingFunction;

                // Each point is cloned, so later edits to this function's points do not reach the
                // source's points; the existing collection is refilled rather than replaced.
                DataPoints.ClearAndAddRange(function_to_copy.DataPoints.Select(point => (point.clone() as SlideGeneralizedAnisotropicPoint)));
            }
        }

        public void restoreDefault()
        {
            // Fields are assigned directly, so no property-change notifications fire during a
            // reset.
            _dataPoints = new DelayedObservableCollection<SlideGeneralizedAnisotropicPoint>();
            _anisotropyDefinition = AnisotropyDefinition.DIP_DIPDIR;
            _anisotropyMappingFunction = eAnisotropyMappingFunction.MAPPING_A_B;

            _dataPoints.Add(new SlideGeneralizedAnisotropicPoint(_slideProj));
            _allowedEntries = new List<string>();
        }

        public void fromXML(XObjectElement xFunctionDefinitions, XDocumentWithMetadata xDoc)
        {
            // A missing UUID produces a new GUID rather than keeping the current one, so a file
            // without it gives the function a new identity.
            UUID = xFunctionDefinitions.Item("UUID", Guid.NewGuid().ToString());
            Name = xFunctionDefinitions.Item("Name", Name);
            BaseMaterialID = xFunctionDefinitions.Item("BaseMaterialID", BaseMaterialID);
            BaseMaterialName = xFunctionDefinitions.Item("BaseMaterialName", BaseMaterialName);

            // The point list is replaced outright, dropping the default point, so if no DataPoints
            // element is found the function ends up with zero points.
            DataPoints = new DelayedObservableCollection<SlideGeneralizedAnisotropicPoint>();
            xFunctionDefinitions.Item("DataPointsCount", 0);

            int i = 0;
            XObjectElement inner_single_datapoints = xFunctionDefinitions.ObjectElement("DataPoints");

            if (inner_single_datapoints != null)
            {
                // Points are read only when the DataPoints lookup returns an element distinct from
                // the function's own element.
                if (!inner_single_datapoints.Equals(xFunctionDefinitions))
                {
                    foreach (XObjectElement one_data_point in inner_single_datapoints.ObjectElements())
                    {
                        SlideGeneralizedAnisotropicPoint new_data_point = new SlideGeneralizedAnisotropicPoint(_slideProj);
                        new_data_point.fromXML(one_data_point, xDoc);
                        DataPoints.Add(new_data_point);
                        i++;
                    }
                }
            }

            // Enums are stored as file labels with the current value's label as the fallback, so a
            // missing entry keeps the current setting; the fields are written directly, so no
            // notification is raised.
            string fileLabel = xFunctionDefinitions.Item("anisotropyDefinition", EnumViewConverter.GetEnumFileLabel(_anisotropyDefinition));
            _anisotropyDefinition = (AnisotropyDefinition) EnumViewConverter.GetEnumValueFromFileLabel(typeof(AnisotropyDefinition), fileLabel);

            fileLabel = xFunctionDefinitions.Item("anisotropyMappingFunction", EnumViewConverter.GetEnumFileLabel(_anisotropyMappingFunction));
            _anisotropyMappingFunction = (eAnisotropyMappingFunction) EnumViewConverter.GetEnumValueFromFileLabel(typeof(eAnisotropyMappingFunction), fileLabel);
        }

        public XObjectElement toXML(XObjectElement xFunctionDefinitions, XDocumentWithMetadata xDoc)
        {
            xFunctionDefinitions.Item("UUID", UUID);
            xFunctionDefinitions.Item("Name", Name);
            xFunctionDefinitions.Item("BaseMaterialID", BaseMaterialID);
            xFunctionDefinitions.Item("BaseMaterialName", BaseMaterialName);

            // The count is written next to the point list, while fromXML rebuilds the points from
            // the child elements.
            xFunctionDefinitions.Add(new XObjectElement("DataPointsCount", typeof(int), DataPoints.Count));
            XObjectElement xmldatapoints = new XObjectElement("DataPoints", typeof(System.Collections.ObjectModel.ObservableCollection<SlideGeneralizedAnisotropicPoint>));
            foreach (SlideGeneralizedAnisotropicPoint onedatapoint in DataPoints)
            {
                // Each point serializes into its own one_data_point child, which fromXML reads
                // back one per point.
                xmldatapoints.Add(onedatapoint.toXML(new XObjectElement("one_data_point", onedatapoint.GetType()), xDoc));
            }
            xFunctionDefinitions.Add(xmldatapoints);

            xFunctionDefinitions.Item("anisotropyDefinition", EnumViewConverter.GetEnumFileLabel(_anisotropyDefinition));
            xFunctionDefinitions.Item("anisotropyMappingFunction", EnumViewConverter.GetEnumFileLabel(_anisotropyMappingFunction));

            return xFunctionDefinitions;
        }

        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            foreach (SlideGeneralizedAnisotropicPoint point in _dataPoints)
            {
                point.ConvertToUnit(oldUnit, newUnit);
            }
        }

        // in case a surface has changed for some reason, we have to update the IDs of the surfaces with the other functions
        public void UpdateSurfaceDataPoints(string oldSurfaceID, string newSurfaceID)
        {
            // Only exact string matches are remapped; if nothing matches, every point is left as
            // it was.
            foreach (SlideGeneralizedAnisotropicPoint point in _dataPoints)
            {
                if (point.SurfaceID == oldSurfaceID)
                    point.SurfaceID = newSurfaceID;
            }
        }

        public void UpdateBlockModelParametersDisabled()
        {
            foreach (SlideGeneralizedAnisotropicPoint point in _dataPoints)
            {
                // Each point's Dip and DipDir must carry at least one BlockModelParamExistsMeta,
                // because First throws InvalidOperationException otherwise, and only the first one
                // is updated. disabled is the negation of whether the project enables that
                // block-model parameter, and _slideProj must be non-null here.
                point.Dip.metaData.OfType<BlockModelParamExistsMeta>().First().disabled = !_slideProj.IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.Dip, false);
                point.Dip.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip = BlockModelStrength.GetDisabledBlockModelTooltip(_slideProj, Slide3BlockModelDataTypeNamesSingleton.Instance.Dip);
                point.DipDir.metaData.OfType<BlockModelParamExistsMeta>().First().disabled = !_slideProj.IsBlockModelParameterEnabled(Slide3BlockModelDataTypeNamesSingleton.Instance.DipDirection, false);
                point.DipDir.metaData.OfType<BlockModelParamExistsMeta>().First().disabledTooltip = BlockModelStrength.GetDisabledBlockModelTooltip(_slideProj, Slide3BlockModelDataTypeNamesSingleton.Instance.DipDirection);
            }
        }
    }
}
