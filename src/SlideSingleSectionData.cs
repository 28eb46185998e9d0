/*
 * Holds one section's slope-analysis state. This includes the result file path and the time it was
 * read, the linked model file path and its export time, the slope failure direction, and the
 * global minimum surfaces grouped by analysis type. CheckAndRefreshResultsIfNecessary compares the
 * result file's write time with ResultReadTime and, when the file is newer, calls RefreshResults.
 * RefreshResults reloads the surfaces through Slide2ResultReader, shifts them by (0, -Z) and
 * re-derives ModifiedInSlide2 from the model file's write time. CheckEquivalent, copyProperties
 * and the XML pair carry the same fields. HasResults is derived from the surfaces dictionary, so
 * the setter, SetNoResults and RefreshResults raise notifications for both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml;
using RFC;

namespace Slide3
{
    public class SlideSingleSectionData : SingleSectionData
    {
        public const string SLIDE_SINGLE_SECTION_DATA_STRING = "Slide Single Section Data";

        private string _resultFileName = "";
        /// <summary>
        /// Holds the write time of the result file at the last successful read. DateTime.MinValue
        /// means the file has never been read, so any existing file counts as newer.
        /// </summary>
        private DateTime _resultReadTime;

        private string _slide2FileLocation = "";
        private SlopeDirection _slopeFailureDirection;


        /// <summary>
        /// Stays at the default DateTime, which is zero ticks, until it is set. RefreshResults
        /// treats that value as "no export time yet".
        /// </summary>
        private DateTime _exportTime;

        /// <summary>
        /// This is a public field, so changing it raises no notification. It is true when the
        /// linked model file's write time differs from ExportTime.
        /// </summary>
        public bool ModifiedInSlide2 = false;

        /// <summary>
        /// Starts empty, so a new section has no results.
        /// </summary>
        private IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> _analysisTypeToMinSurfacesDict = new Dictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>>();

        public SlideSingleSectionData() : base()
        {
            FileLabel = SLIDE_SINGLE_SECTION_DATA_STRING;
            _resultReadTime = DateTime.MinValue;
        }

        public SlideSingleSectionData( string parentID )
            : base( parentID )
        {
            FileLabel = SLIDE_SINGLE_SECTION_DATA_STRING;
            _resultReadTime = DateTime.MinValue;
        }

        /// <summary>
        /// False both when the dictionary is null, which the setter allows, and when it is empty.
        /// </summary>
        public bool HasResults
        {
            get
            {
                return AnalysisTypeToMinSurfacesDict != null && AnalysisTypeToMinSurfacesDict.Count > 0;
            }
        }

        public DateTime ResultReadTime
        {
            get { return _resultReadTime; }
            set { _resultReadTime = value; }
        }

        public string ResultFileName
        {
            get { return _resultFileName; }
            set
            {
                if (_resultFileName != value)
                {
                    _resultFileName = value;
                    RaisePropertyChanged( "ResultFileName" );
                }
            }
        }

        public string Slide2FileLocation
        {
            get { return _slide2FileLocation; }
            set
            {
                if (_slide2FileLocation != value)
                {
                    _slide2FileLocation = value;
                    RaisePropertyChanged( "Slide2FileLocation" );
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises no change notification.
        /// </summary>
        public SlopeDirection SlopeFailureDirection
        {
            get { return _slopeFailureDirection; }
            set
            {
                if (_slopeFailureDirection != value)
                {
                    _slopeFailureDirection = value;
                }
            }
        }

        public DateTime ExportTime
        {
            get { return _exportTime; }
            set
            {
                if (_exportTime != value)
                {
                    _exportTime = value;
                    RaisePropertyChanged( "ExportTime" );
                }
            }
        }

        /// <summary>
        /// Changes are detected by reference only, so editing the existing dictionary in place
        /// raises nothing here.
        /// </summary>
        public IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> AnalysisTypeToMinSurfacesDict
        {
            get { return _analysisTypeToMinSurfacesDict; }
            set
            {
                if (_analysisTypeToMinSurfacesDict != value)
                {
                    _analysisTypeToMinSurfacesDict = value;
                    RaisePropertyChanged( "AnalysisTypeToMinSurfacesDict" );
                    RaisePropertyChanged( "HasResults" );
                }
            }
        }

        /// <summary>
        /// Does nothing when there are no results, so ResultFileName is kept in that case.
        /// Otherwise it empties the dictionary in place, clears the file name (which raises its own
        /// notification) and announces both result properties.
        /// </summary>
        public void SetNoResults()
        {
            if (HasResults)
            {
                _analysisTypeToMinSurfacesDict.Clear();
                ResultFileName = string.Empty;
                RaisePropertyChanged( "AnalysisTypeToMinSurfacesDict" );
                RaisePropertyChanged( "HasResults" );
            }
        }

        /// <summary>
        /// A missing file clears the results and returns false. An existing file is reloaded only
        /// when it is newer than ResultReadTime. For example, if the file was written after the
        /// last read, RefreshResults is called and the method returns true whatever that call
        /// returned.
        /// </summary>
        public bool CheckAndRefreshResultsIfNecessary( string resultFileName )
        {
            if (System.IO.File.Exists( resultFileName ))
            {
                if (System.IO.File.GetLastWriteTime( resultFileName ) > ResultReadTime)
                {
                    RefreshResults( resultFileName );
                    return true;
                }
            }
            else
            {
                SetNoResults();
            }
            return false;
        }

        /// <summary>
        /// Returns false, leaving all state unchanged, when the name is empty or the reader reports
        /// failure.
        /// </summary>
        public bool RefreshResults( string resultFileName )
        {
            Slide2ResultReader slide2ResultReader = new Slide2ResultReader();
            if (resultFileName != "" && slide2ResultReader.ReadSlideResultFile( resultFileName ))
            {
                // Stores the file's write time rather than the current time, so the next check
                // compares two file timestamps.
                ResultReadTime = System.IO.File.GetLastWriteTime( resultFileName );
                _analysisTypeToMinSurfacesDict = slide2ResultReader.GetMinimumSurfaces();
                // add shifting:
                TranslateGlobalMinimumSurfaces( _analysisTypeToMinSurfacesDict, new System.Windows.Point( 0, -Z ) );

                // A blank model path means there is no link, so ModifiedInSlide2 is false. An
                // existing file is compared with ExportTime. A missing file clears the path and
                // leaves ModifiedInSlide2 unchanged.
                if (string.IsNullOrWhiteSpace( Slide2FileLocation ))
                    ModifiedInSlide2 = false;
                else if (System.IO.File.Exists( Slide2FileLocation ))
                {
                    // Zero ticks means no export time is recorded yet. Adopting the current write
                    // time makes the comparison below false on this first pass.
                    if (ExportTime == new DateTime( 0 ))
                    {
                        ExportTime = System.IO.File.GetLastWriteTime( Slide2FileLocation );
                    }
                    ModifiedInSlide2 = System.IO.File.GetLastWriteTime( Slide2FileLocation ) != ExportTime;
                }
                else
                {
                    Slide2FileLocation = string.Empty;
                }

                // These are raised here because the dictionary was replaced through the field,
                // which bypasses the setter's notifications.
                RaisePropertyChanged( "AnalysisTypeToMinSurfacesDict" );
                RaisePropertyChanged( "HasResults" );

                return true;
            }
            return false;

        }

        /// <summary>
        /// Shifts every surface in every list by the same offset; RefreshResults passes (0, -Z). A
        /// null dictionary is a no-op.
        /// </summary>
        public static void TranslateGlobalMinimumSurfaces( IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> analysisTypeToMinSurfacesDict, Point translation )
        {
            if (analysisTypeToMinSurfacesDict == null)
                return;

            foreach (var gms_list in analysisTypeToMinSurfacesDict.Values)
            {
                foreach (var gms in gms_list)
                {
                    gms.Translate( translation );
                }
            }

        }

        /// <summary>
        /// Combines the base check with every extra stored field except the surfaces. Any other
        /// SectionData type gives false, even when the base check passes.
        /// </summary>
        public override bool CheckEquivalent( SectionData other )
        {
            bool flag = base.CheckEquivalent( other );

            SlideSingleSectionData otherSSSD = other as SlideSingleSectionData;
            if (otherSSSD != null)
            {
                flag &= (this.ResultFileName == otherSSSD.ResultFileName);
                flag &= (this.Slide2FileLocation == otherSSSD.Slide2FileLocation);
                flag &= (this.SlopeFailureDirection == otherSSSD.SlopeFailureDirection);
                flag &= (this.ResultReadTime == otherSSSD.ResultReadTime);
                flag &= (this.ExportTime == otherSSSD.ExportTime);
                flag &= (this.ModifiedInSlide2 == otherSSSD.ModifiedInSlide2);

                return flag;
            }
            else
                return false;
        }

        /// <summary>
        /// The cast is not null-checked, so other must be a SlideSingleSectionData. Surfaces are
        /// appended to this dictionary as new lists that hold the same surface objects, and Add
        /// throws for a key that is already present.
        /// </summary>
        public override void copyProperties( PropertyData other )
        {
            base.copyProperties( other );
            var other_sssd = other as SlideSingleSectionData;

            this.ResultFileName = other_sssd.ResultFileName;
            this.ResultReadTime = other_sssd.ResultReadTime;
            this.SlopeFailureDirection = other_sssd.SlopeFailureDirection;

            this.Slide2FileLocation = other_sssd.Slide2FileLocation;
            this.ExportTime = other_sssd.ExportTime;
            this.ModifiedInSlide2 = other_sssd.ModifiedInSlide2;

            foreach (var kvp in other_sssd.AnalysisTypeToMinSurfacesDict)
            {
                this._analysisTypeToMinSurfacesDict.Add( kvp.Key, new List<GlobalMinimumSurface>( kvp.Value ) );
            }

        }

        public override void fromXML( XObjectElement xPropertyData, XDocumentWithMetadata xDoc )
        {
            base.fromXML( xPropertyData, xDoc );

            // Each Item call passes the current value as its default, so a missing entry keeps
            // what the object already holds.
            string s = xPropertyData.Item( "SlopeFailureDirection", EnumViewConverter.GetEnumFileLabel( this.SlopeFailureDirection ) );
            this.SlopeFailureDirection = (SlopeDirection)EnumViewConverter.GetEnumValueFromFileLabel( typeof( SlopeDirection ), s );

            this.ResultFileName = xPropertyData.Item( "ResultFileName", this.ResultFileName );
            // A missing or unparseable read time becomes MinValue, so the next check treats any
            // existing result file as newer.
            string resultDateS = xPropertyData.Item( "ResultReadTime", XmlConvert.ToString( DateTime.MinValue, XmlDateTimeSerializationMode.Local ) );
            try
            {
                this.ResultReadTime = XmlConvert.ToDateTime( resultDateS, XmlDateTimeSerializationMode.Local );
            }
            catch (Exception)
            {
                this.ResultReadTime = DateTime.MinValue;
            }

            // Surfaces are saved as one flat list and regrouped here by each surface's own
            // AnalysisType. They are added to the existing dictionary without any notification.
            foreach (var minSurfaceElement in xPropertyData.ObjectElement( "GlobalMinimumSurfaces" ).ObjectElements())
            {
                GlobalMinimumSurface gms = new GlobalMinimumSurface();
                gms.fromXML( minSurfaceElement, xDoc );
                SlideAnalysisTypes key = gms.AnalysisType;
                if (!_analysisTypeToMinSurfacesDict.ContainsKey( key ))
                    _analysisTypeToMinSurfacesDict[key] = new List<GlobalMinimumSurface>();
                _analysisTypeToMinSurfacesDict[key].Add( gms );
            }

            this.Slide2FileLocation = xPropertyData.Item( "Slide2FileLocation", this.Slide2FileLocation );
            // ExportTime is saved as DateTime.ToBinary ticks. A missing value gives 0, which
            // FromBinary turns into the zero-tick marker that RefreshResults checks.
            long edateTime = 0;
            edateTime = xPropertyData.Item( "ExportTime", edateTime );
            this.ExportTime = DateTime.FromBinary( edateTime );
            this.ModifiedInSlide2 = xPropertyData.Item( "ModifiedInSlide2", this.ModifiedInSlide2 );
        }

        /// <summary>
        /// Writes the same keys that fromXML reads. All surfaces are flattened into one element and
        /// rely on their own AnalysisType to be regrouped on load.
        /// </summary>
        public override XObjectElement toXML( XObjectElement xPropertyData, XDocumentWithMetadata xDoc )
        {
            xPropertyData = base.toXML( xPropertyData, xDoc );
            xPropertyData.Item( "SlopeFailureDirection", EnumViewConverter.GetEnumFileLabel( this.SlopeFailureDirection ) );
            xPropertyData.Item( "ResultFileName", this.ResultFileName );
            // The read time is written as local-mode XML date text, while ExportTime uses binary
            // ticks, so each must be read back in its own format.
            xPropertyData.Item( "ResultReadTime", XmlConvert.ToString( this.ResultReadTime, XmlDateTimeSerializationMode.Local ) );

            var minSurfacesElement = new XObjectElement( "GlobalMinimumSurfaces", AnalysisTypeToMinSurfacesDict.GetType() );
            foreach (var kvp in this.AnalysisTypeToMinSurfacesDict)
            {
                foreach (var minSurface in kvp.Value)
                {
                    XObjectElement xMinSurface = new XObjectElement( "GlobalMinimumSurface", typeof( GlobalMinimumSurface ) );
                    minSurface.toXML( xMinSurface, xDoc );
                    minSurfacesElement.Add( xMinSurface );
                }
            }
            xPropertyData.Add( minSurfacesElement );

            xPropertyData.Item( "Slide2FileLocation", this.Slide2FileLocation );
            xPropertyData.Item( "ExportTime", this.ExportTime.ToBinary() );
            xPropertyData.Item( "ModifiedInSlide2", this.ModifiedInSlide2 );
            return xPropertyData;
        }

        /// <summary>
        /// Each member carries display text and a file label. The file label is what toXML writes
        /// and fromXML parses.
        /// </summary>
        public enum SlopeDirection { [DescriptionWithFileLabel("Auto", "Auto"), ]Auto, [DescriptionWithFileLabel( "Left to Right", "LeftToRight" ) ] LeftToRight, [DescriptionWithFileLabel( "Right to Left", "RightToLeft" ) ] RightToLeft };

    }
}
