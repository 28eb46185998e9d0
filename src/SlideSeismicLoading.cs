/*
 * Holds the seismic loading options: analysis switches, target factor of safety, strength methods,
 * horizontal and vertical coefficients, orientation mode and per-stage factors. copyFrom,
 * restoreDefaults and fromXML set fields directly and raise no notifications, while the public
 * setters raise property-changed events. The IsComputeKY and IsNewmarkDisplacements setters keep
 * those two flags opposite, and the SeismicType setter keeps Orientation.DirectionType in step.
 * toXML and fromXML use matching keys, storing enums as file labels and stage factors as nested
 * elements. When stages are removed from the project, OnPreviewStagesChange drops their stage
 * factors.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Slide3
{
    public class SlideSeismicLoading : RFC.SeismicLoading
    {

        private bool _advancedSeismicAnalysis;
        private bool _isComputeKY;
        private bool _isNewmarkDisplacements;
        private double _targetFS;
        private bool _stagedPsuedostaticStrength;
        private SeismicPsuedostaticStrength _psuedostaticStrengthType;
        private SeismicUndrainedStrengthInterpolation _undrainedStrengthInterpolationMethod;
        /// <summary>
        /// SLIP_DIRECTION is set by this initializer and again by restoreDefaults.
        /// </summary>
        private SeismicOrientationType _seismicType = SeismicOrientationType.SLIP_DIRECTION;
        private double _horzCoefficient;
        private double _vertCoefficient;

        private bool _isLoadExcessPP;
        /// <summary>
        /// The second attribute argument is the text saved to file. The label "DuncanWrightWong"
        /// also appears in SeismicUndrainedStrengthInterpolation, which works because every lookup
        /// passes the enum type.
        /// </summary>
        public enum SeismicPsuedostaticStrength
        {
            [RFC.DescriptionWithFileLabel("Effective Stress", "EffectiveStress")]
            EFFECTIVE_STRESS,

            [RFC.DescriptionWithFileLabel("Duncan, Wright, Wong 3 Stage (1990)", "DuncanWrightWong")]
            DUNCAN_WRIGHT_WRONG,

            [RFC.DescriptionWithFileLabel("Army Corp. Eng. 2 Stage (1970)", "ArmyCorpEng")]
            ARMY_CORP_2_STAGE

        }
      
        public enum SeismicUndrainedStrengthInterpolation
        {
            [RFC.DescriptionWithFileLabel("Duncan, Wright, Wong (1990)", "DuncanWrightWong")]
            DUNCAN_WRIGHT_WONG,

            [RFC.DescriptionWithFileLabel("VandenBerge, Wright (2016)", "VandenBergeWright" )]
            VANDENBERGE_WRIGHT
        }

        /// <summary>
        /// Choosing SLIP_DIRECTION through SeismicType leaves Orientation.DirectionType unchanged.
        /// The other two values set the matching direction type.
        /// </summary>
        public enum SeismicOrientationType
        {
            [RFC.DescriptionWithFileLabel("Slip Direction", "SlipDirection")]
            SLIP_DIRECTION,

            [RFC.DescriptionWithFileLabel("Trend/Plunge", "TrendPlunge")]
            TREND_PLUNGE,

            [RFC.DescriptionWithFileLabel("Vector", "Vector")]
            VECTOR,
        } 

        public SlideSeismicLoading(RFC.IStagedProject project) : base(project) { }

        /// <summary>
        /// After the base copy, copyFrom is called explicitly so the Slide-specific fields are
        /// taken from other.
        /// </summary>
        public SlideSeismicLoading(RFC.SeismicLoading other) : base(other) { copyFrom(other); }
        public override void copyFrom(RFC.SeismicLoading other)
        {
            base.copyFrom(other);
            
            // Only a SlideSeismicLoading source supplies these fields. From a plain
            // SeismicLoading, a freshly built copy keeps the C# defaults: TargetFS 0, both flags
            // false and _seismicType SLIP_DIRECTION.
            if (other != null && other is SlideSeismicLoading)
            {
                var other1 = other as SlideSeismicLoading;
                // The fields are copied raw, so the KY/Newmark pair is kept exactly as the source
                // had it, even when both are false.
                _advancedSeismicAnalysis = other1.AdvancedSeismicAnalysis;
                _targetFS = other1._targetFS;
                _stagedPsuedostaticStrength = other1._stagedPsuedostaticStrength;
                _psuedostaticStrengthType = other1._psuedostaticStrengthType;
                _undrainedStrengthInterpolationMethod = other1._undrainedStrengthInterpolationMethod;
                _advancedSeismicAnalysis = other1._advancedSeismicAnalysis;
                _isComputeKY = other1._isComputeKY;
                _isNewmarkDisplacements = other1._isNewmarkDisplacements;
                _isLoadExcessPP = other1._isLoadExcessPP;
                _seismicType = other1._seismicType;
                _horzCoefficient = other1._horzCoefficient;
                _vertCoefficient = other1._vertCoefficient;
            }
        }

        /// <summary>
        /// The fields are written directly, so no events fire. Both IsComputeKY and
        /// IsNewmarkDisplacements end up false, a pair the setters alone never produce.
        /// </summary>
        public override void restoreDefaults(RFC.Units units)
        {
            base.restoreDefaults(units);
            _horzCoefficient = 0;
            _vertCoefficient = 0;
            _seismicType = SeismicOrientationType.SLIP_DIRECTION;
            _targetFS = 1.0;
            _stagedPsuedostaticStrength = false;
            _psuedostaticStrengthType = SeismicPsuedostaticStrength.EFFECTIVE_STRESS;
            _undrainedStrengthInterpolationMethod = SeismicUndrainedStrengthInterpolation.DUNCAN_WRIGHT_WONG;
            _advancedSeismicAnalysis = false;
            _isComputeKY = false;
            _isNewmarkDisplacements = false;
            _isLoadExcessPP = false;
        }

        /// <summary>
        /// Every key that toXML writes is read here by this method itself, including StartStage and
        /// SeismicCoefficient.
        /// </summary>
        public override void fromXML(RFC.XObjectElement xSeismicLoading, RFC.XDocumentWithMetadata xDoc)
        {
            // The saved UID is first compared with the BEFORE_FIRST and AFTER_LAST sentinels.
            // Otherwise it is looked up in xDoc.ArbitraryData, so stages must be placed there
            // under their UIDs before this runs. An unknown UID falls back to AFTER_LAST, and an
            // entry that is not a Stage becomes null through the as cast.
            string startStageUid = xSeismicLoading.Item("StartStage", "");
            _startStage = startStageUid == RFC.Stage.BEFORE_FIRST.UID ? RFC.Stage.BEFORE_FIRST :
                          startStageUid == RFC.Stage.AFTER_LAST.UID ? RFC.Stage.AFTER_LAST :
                          xDoc.ArbitraryData.ContainsKey(startStageUid) ? xDoc.ArbitraryData[startStageUid] as RFC.Stage :
                          RFC.Stage.AFTER_LAST;
            _seismicCoefficient = xSeismicLoading.Item("SeismicCoefficient", _seismicCoefficient);
            _horzCoefficient = xSeismicLoading.Item("HorzCoefficient", _horzCoefficient);
            _vertCoefficient = xSeismicLoading.Item("VertCoefficient", _vertCoefficient);

            // The fallback is the current value's own label, so the converted result is the enum
            // value matching that label.
            string seismicTypeFileLabel = xSeismicLoading.Item("SeismicType", RFC.EnumViewConverter.GetEnumFileLabel(_seismicType));
            _seismicType = (SeismicOrientationType)RFC.EnumViewConverter.GetEnumValueFromFileLabel(typeof(SeismicOrientationType), seismicTypeFileLabel);

            // Reads the nested element that toXML adds under the name "Orientation".
            Orientation.fromXML(xSeismicLoading.ObjectElement("Orientation"), xDoc);

            _targetFS = xSeismicLoading.Item("TargetFS", _targetFS);
            _stagedPsuedostaticStrength = xSeismicLoading.Item("StagedPsuedostaticStrength", _stagedPsuedostaticStrength);

            string psuedostaticStrengthTypeFileLabel = xSeismicLoading.Item("PsuedostaticStrengthType", RFC.EnumViewConverter.GetEnumFileLabel(_psuedostaticStrengthType));
            _psuedostaticStrengthType = (SeismicPsuedostaticStrength)RFC.EnumViewConverter.GetEnumValueFromFileLabel(typeof(SeismicPsuedostaticStrength), psuedostaticStrengthTypeFileLabel);

            string undrainedStrengthInterpolationMethodFileLabel = xSeismicLoading.Item("UndrainedStrengthInterpolationMethod", RFC.EnumViewConverter.GetEnumFileLabel(_undrainedStrengthInterpolationMethod));
            _undrainedStrengthInterpolationMethod = (SeismicUndrainedStrengthInterpolation)RFC.EnumViewConverter.GetEnumValueFromFileLabel(typeof(SeismicUndrainedStrengthInterpolation), undrainedStrengthInterpolationMethodFileLabel);
            _advancedSeismicAnalysis = xSeismicLoading.Item("AdvancedSeismicAnalysis", _advancedSeismicAnalysis);

            _isComputeKY = xSeismicLoading.Item("IsComputeKY", _isComputeKY);

            //on upgrade from 2.0 to 2.1, always set this to false
            if (xDoc.getVersionMetadata("SLIDE_FILE_VERSION") < 2.006)
            {
                _isComputeKY = false;
            }

            _isNewmarkDisplacements = xSeismicLoading.Item("IsNewmarkDisplacements", _isNewmarkDisplacements);

            _isLoadExcessPP = xSeismicLoading.Item("IsLoadExcessPP", _isLoadExcessPP);

            _useStageFactors = xSeismicLoading.Item("UseStageFactors", _useStageFactors);
            // Clearing first means that loading replaces the existing stage factors rather than
            // merging with them.
            StageFactors.Clear();
            xSeismicLoading.Item("StageFactorsCount", 0);
            var xStageFactors = xSeismicLoading.ObjectElement("StageFactors");
            foreach (var kvp1 in xStageFactors.ObjectElements())
            {
                var stageF = new RFC.SeismicLoadingStageFactors();
                // toXML writes each child as "StageFactor" containing "Factor", so the first
                // lookup finds it; the "StageFactor" name is tried when a child holds that element
                // directly.
                var xStageFactor = kvp1.ObjectElement("Factor");
                if (xStageFactor == null)
                {
                    xStageFactor = kvp1.ObjectElement("StageFactor");
                }

                if (xStageFactor != null)
                {
                    stageF.fromXML(xStageFactor, xDoc);
                    // Entries whose stage did not resolve are skipped, so they are not added under
                    // a null key.
                    if (stageF.Stage != null)
                    {
                        StageFactors.Add(stageF.Stage, stageF);
                    }
                }
            }
        }

        /// <summary>
        /// The keys are written in the same order and under the same names that fromXML reads.
        /// </summary>
        public override RFC.XObjectElement toXML(RFC.XObjectElement xSeismicLoading, RFC.XDocumentWithMetadata xDoc)
        {
            xSeismicLoading.Item("StartStage", _startStage.UID);
            xSeismicLoading.Item("SeismicCoefficient", _seismicCoefficient);
            xSeismicLoading.Item("HorzCoefficient", _horzCoefficient);
            xSeismicLoading.Item("VertCoefficient", _vertCoefficient);
            xSeismicLoading.Item("SeismicType", RFC.EnumViewConverter.GetEnumFileLabel(_seismicType));

            xSeismicLoading.Add(Orientation.toXML(new RFC.XObjectElement("Orientation", Orientation.GetType()), xDoc));
            xSeismicLoading.Item("TargetFS", _targetFS);
            xSeismicLoading.Item("StagedPsuedostaticStrength", _stagedPsuedostaticStrength);
            xSeismicLoading.Item("PsuedostaticStrengthType", RFC.EnumViewConverter.GetEnumFileLabel(_psuedostaticStrengthType));
            xSeismicLoading.Item("UndrainedStrengthInterpolationMethod", RFC.EnumViewConverter.GetEnumFileLabel(_undrainedStrengthInterpolationMethod));
            xSeismicLoading.Item("AdvancedSeismicAnalysis", _advancedSeismicAnalysis);
            xSeismicLoading.Item("IsComputeKY", _isComputeKY);
            xSeismicLoading.Item("IsNewmarkDisplacements", _isNewmarkDisplacements);
            xSeismicLoading.Item("IsLoadExcessPP", _isLoadExcessPP);
            xSeismicLoading.Item("UseStageFactors", _useStageFactors);
            xSeismicLoading.Item("StageFactorsCount", StageFactors.Count);
            // The element is tagged with Dictionary<Stage, double> as its type. Each entry becomes
            // a "StageFactor" wrapper whose "Factor" child holds the factor's own XML, taken in
            // the order given by OrderedStageValues.
            var xStageFactors = new RFC.XObjectElement("StageFactors", typeof(Dictionary<RFC.Stage, double>));
            foreach (KeyValuePair<RFC.Stage, RFC.SeismicLoadingStageFactors> kvp1 in StageFactors.OrderedStageValues())
            {
                var xStageFactor = new RFC.XObjectElement("StageFactor", kvp1.GetType());
                xStageFactor.Add(kvp1.Value.toXML(new RFC.XObjectElement("Factor", typeof(RFC.SeismicLoadingStageFactors)), xDoc));
                xStageFactors.Add(xStageFactor);
            }
            xSeismicLoading.Add(xStageFactors);
            return xSeismicLoading;
        }

        public bool AdvancedSeismicAnalysis
        {
            get { return _advancedSeismicAnalysis; }
            set
            {
                _advancedSeismicAnalysis = value;
                RaisePropertyChanged(nameof(AdvancedSeismicAnalysis));
            }
        }

        /// <summary>
        /// Setting one flag sets the other to its opposite, and both notifications fire. For
        /// example, IsComputeKY = true gives IsNewmarkDisplacements = false. There is no equality
        /// check.
        /// </summary>
        public bool IsComputeKY
        {
            get { return _isComputeKY; }
            set
            {
                _isComputeKY = value;
                _isNewmarkDisplacements = !value;
                RaisePropertyChanged(nameof(IsComputeKY));
                RaisePropertyChanged(nameof(IsNewmarkDisplacements));
            }
        }

        /// <summary>
        /// This mirrors IsComputeKY: assigning true here makes IsComputeKY false, and both events
        /// are raised.
        /// </summary>
        public bool IsNewmarkDisplacements
        {
            get { return _isNewmarkDisplacements; }
            set
            {
                _isNewmarkDisplacements = value;
                _isComputeKY = !value;
                RaisePropertyChanged(nameof(IsComputeKY));
                RaisePropertyChanged(nameof(IsNewmarkDisplacements));
            }
        }

        public double TargetFS
        {
            get { return _targetFS; }
            set
            {
                _targetFS = value;
                RaisePropertyChanged(nameof(TargetFS));
            }
        }

        public bool StagedPsuedostaticStrength
        {
            get { return _stagedPsuedostaticStrength; }
            set
            {
                _stagedPsuedostaticStrength = value;
                RaisePropertyChanged(nameof(StagedPsuedostaticStrength));
            }
        }

        public SeismicPsuedostaticStrength PsuedostaticStrengthType
        {
            get { return _psuedostaticStrengthType; }
            set
            {
                _psuedostaticStrengthType = value;
                RaisePropertyChanged(nameof(PsuedostaticStrengthType));
            }
        }

        public SeismicUndrainedStrengthInterpolation SeismicUndrainedStrengthInterpolationMethod
        {
            get { return _undrainedStrengthInterpolationMethod; }
            set
            {
                _undrainedStrengthInterpolationMethod = value;
                RaisePropertyChanged(nameof(SeismicUndrainedStrengthInterpolationMethod));
            }
        }

        /// <summary>
        /// Only a real change does anything. The notification carries the old and new values and is
        /// raised before Orientation.DirectionType is updated, so listeners still see the previous
        /// direction type.
        /// </summary>
        public SeismicOrientationType SeismicType
        {
            get { return _seismicType; }
            set
            {
                if (_seismicType != value)
                {

                    var oldValue = _seismicType;
                    _seismicType = value;
                    RaisePropertyChanged(nameof(SeismicType), oldValue, value);

                    if (_seismicType == SeismicOrientationType.TREND_PLUNGE)
                    {
                        Orientation.DirectionType = RFC.LinearDirectionType.TREND_PLUNGE;
                    }
                    else if (_seismicType == SeismicOrientationType.VECTOR)
                    {
                        Orientation.DirectionType = RFC.LinearDirectionType.VECTOR;
                    }
                }
            }
        }


        /// <summary>
        /// The comparison is an exact double equality, so assigning the same value again raises no
        /// event.
        /// </summary>
        public double HorzCoefficient
        {
            get { return _horzCoefficient; }
            set
            {
                if (_horzCoefficient != value)
                {
                    var oldValue = _horzCoefficient;
                    _horzCoefficient = value;
                    RaisePropertyChanged(nameof(HorzCoefficient), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Behaves like HorzCoefficient: an event with the old and new values fires only on an
        /// exact change.
        /// </summary>
        public double VertCoefficient
        {
            get { return _vertCoefficient; }
            set
            {
                if (_vertCoefficient != value)
                {
                    var oldValue = _vertCoefficient;
                    _vertCoefficient = value;
                    RaisePropertyChanged(nameof(VertCoefficient), oldValue, value);
                }
            }
        }


        /// <summary>
        /// Notifies with the old and new values only when the flag actually flips.
        /// </summary>
        public bool IsLoadExcessPP
        {
            get { return _isLoadExcessPP; }
            set
            {
                if (_isLoadExcessPP != value)
                {
                    bool _oldValue = _isLoadExcessPP;
                    _isLoadExcessPP = value;
                    RaisePropertyChanged(nameof(IsLoadExcessPP), _oldValue, value);
                }
            }

        }



        #region RFC Stageable implementation
        /// <summary>
        /// Dormant instances ignore stage changes entirely. Add does nothing, and Remove drops
        /// factors for each stage in OldItems. Replace, Move and Reset are left unhandled and fall
        /// through to default.
        /// </summary>
        public override void OnPreviewStagesChange(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (IsDormant) { return; }

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    List<RFC.Stage> removedStages = null;
                    if (args.NewItems != null)
                    {
                        List<RFC.Stage> newStages = (from e1 in args.NewItems.Cast<RFC.Stage>() select e1).ToList();
                    }

                    if (args.OldItems != null)
                    {
                        removedStages = (from e1 in args.OldItems.Cast<RFC.Stage>() select e1).ToList();
                    }

                    if (removedStages != null)
                    {
                        foreach (var rs in removedStages)
                        {
                            // A removed stage's factor is deleted only when
                            // StageFactors.ProjectContainsStage reports true for it.
                            if (StageFactors.ProjectContainsStage(rs))
                            {
                                StageFactors.Remove(rs);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        } //end OnPreviewStagesChange
        #endregion
    }
}
