using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;
using Point = System.Windows.Point;

namespace Slide3
{
    /// <summary>
    /// Section plane data that holds the slide results (global minimum surfaces) of a single section.
    /// </summary>
    public class SlideSectionPlaneNodeData:SectionPlaneNodeData
    {
        #region Section Key Values
        /// <summary>
        /// Section key under which the data of one section is stored.
        /// </summary>
        public const string SLIDE_SINGLE_SECTION_DATA_STRING="Slide Single Section Data";
        #endregion

        #region Private Member Variables

        private string _sectionExportId = string.Empty;
        /// <summary>
        /// Last-write time of the result file when it was last read. MinValue means never read, so
        /// any existing result file counts as newer.
        /// </summary>
        private DateTime _resultReadTime;
        private string _resultFileName = "";
        private string _slide2FileLocation = "";
        private SlopeDirection _slopeFailureDirection;
        private DateTime   _exportTime;
        /// <summary>
        /// Global minimum surfaces for each analysis type. An empty dictionary means the section
        /// has no results.
        /// </summary>
        private IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> _analysisTypeToMinSurfacesDict =
            new Dictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>>();

        /// <summary>
        /// Set by RefreshResults when the Slide2 file's write time differs from ExportTime.
        /// </summary>
        public bool ModifiedInSlide2;
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Constructs a new Single Section instance.  Don't use this for results.
        /// </summary>
        public SlideSectionPlaneNodeData()
            : base()
        {
            // Starting at MinValue makes the first CheckAndRefreshResultsIfNecessary read any
            // existing result file.
            _resultReadTime = DateTime.MinValue;
        }

        /// <summary>
        /// Constructs a new copy Single Section instance.
        /// </summary>
        public SlideSectionPlaneNodeData(SlideSectionPlaneNodeData other)
            : base(other)
        {
            _resultReadTime = other.ResultReadTime;
            // The copy shares the same dictionary instance as the source, so clearing results on
            // one affects the other.
            _analysisTypeToMinSurfacesDict = other.AnalysisTypeToMinSurfacesDict;
            ModifiedInSlide2 = other.ModifiedInSlide2;
            ExportTime = other.ExportTime;
            SlopeFailureDirection = other.SlopeFailureDirection;
            Slide2FileLocation = other.Slide2FileLocation;
            ResultFileName = other.ResultFileName;
        }

        #endregion

        #region Public Access to Private Variables

        /// <summary>
        /// Created lazily on first read, then kept. Every later read returns the same identifier.
        /// </summary>
        public string sectionExportID
        {
            get
            {
                // A new identifier is generated only while the field still holds an empty string.
                if (_sectionExportId == string.Empty)
                {
                    _sectionExportId = Guid.NewGuid().ToString();
                }

                return _sectionExportId;
            }
        }

        public bool HasResults
        {
            // Both a null dictionary and an empty dictionary count as no results.
            get { return AnalysisTypeToMinSurfacesDict != null && AnalysisTypeToMinSurfacesDict.Count > 0; }
        }

        /// <summary>
        /// Retrieves what time the results_file (if exists) was read into an internal structure.
        /// </summary>
        public DateTime ResultReadTime
        {
            get
            {
                return _resultReadTime;
            }
            set
            {
                _resultReadTime = value;
            }
        }

        /// <summary>
        /// Holds the full pathname for the result file for this structure. ("Spunch" file)
        /// </summary>
        public string ResultFileName
        {
            get
            {
                return _resultFileName;
            }
            set
            {
                if (_resultFileName != value)
                {
                    _resultFileName = value;
                    RaisePropertyChanged("ResultFileName");
                }
            }
        }

        /// <summary>
        /// Holds the full pathname for the Slide2 file for this structure. (.slim or .slmd)
        /// </summary>
        public string Slide2FileLocation
        {
            get
            {
                return _slide2FileLocation;
            }
            set
            {
                if (_slide2FileLocation != value)
                {
                    _slide2FileLocation = value;
                    RaisePropertyChanged("Slide2FileLocation");
                }
            }
        }

        /// <summary>
        /// Returns or Sets the (optional) slope failure direction.  If set, this is used by result display as a constraint on
        /// safety maps and global minimum surfaces.
        /// </summary>
        public SlopeDirection SlopeFailureDirection
        {
            get
            {
                return _slopeFailureDirection;
            }
            set
            {
                // Unlike the other setters, this one raises no property change.
                if (_slopeFailureDirection != value)
                {
                    _slopeFailureDirection = value;
                }
            }
        }

        /// <summary>
        /// Returns or sets time that model was last exported to slide.
        /// </summary>
        public DateTime ExportTime
        {
            get
            {
                return _exportTime;
            }
            set
            {
                if (_exportTime != value)
                {
                    _exportTime = value;
                    RaisePropertyChanged("ExportTime");
                }
            }
        }

        public enum SlopeDirection
        {
            [DescriptionWithFileLabel("Auto", "Auto")]
            Auto,
            [DescriptionWithFileLabel("Left to Right", "LeftToRight")]
            LeftToRight,
            [DescriptionWithFileLabel("Right to Left", "RightToLeft")]
            RightToLeft
        };

        public IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> AnalysisTypeToMinSurfacesDict
        {
            get
            {
                return _analysisTypeToMinSurfacesDict;
            }
            set
            {
                // Reassigning the same instance raises no notification. Also, HasResults depends
                // on this dictionary, so both properties are announced.
                if (_analysisTypeToMinSurfacesDict != value)
                {
                    _analysisTypeToMinSurfacesDict = value;
                    RaisePropertyChanged("AnalysisTypeToMinSurfacesDict");
                    RaisePropertyChanged("HasResults");
                }
            }
        }
        #endregion Public Access to Private Variables

        #region Public Operations

        /// <summary> set no resut </summary>
        public void SetNoResults()
        {
            // With no results there is nothing to clear, so no notifications are raised either.
            if (HasResults)
            {
                // The dictionary is cleared in place instead of replaced, so every holder of the
                // same instance sees it empty.
                _analysisTypeToMinSurfacesDict.Clear();
                // Raises its own change only if the name was not already empty.
                ResultFileName = string.Empty;
                //Resetting these two so the load systems will update the viewports.
                RaisePropertyChanged("AnalysisTypeToMinSurfacesDict");
                RaisePropertyChanged("HasResults");
            }
        }

        /// <summary>
        /// If the result file has been modified its read in and 
        /// the viewports are updated
        /// </summary>
        /// <returns> true iff results are refreshed </returns>
        public bool CheckAndRefreshResultsIfNecessary(string resultFileName)
        {
            // A missing result file clears existing results. The method still returns false in
            // that case.
            if (File.Exists(resultFileName))
            {
                // Strictly newer only: a file with the same write time as the last read is not
                // read again.
                if (File.GetLastWriteTime(resultFileName) > ResultReadTime)
                {
                    RefreshResults(resultFileName);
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
        /// Read result file from slide2 file info and
        /// </summary>
        public bool RefreshResults(string resultFileName)
        {
            var resReader = new Slide2ResultReader();
            bool successful = false;

            // An empty name skips the reader, so results stay unchanged and false is returned.
            if (resultFileName != string.Empty && resReader.ReadSlideResultFile(resultFileName))
            {
                successful = true;
                // Stores the file's own write time, not the current time, so the later comparison
                // in CheckAndRefreshResultsIfNecessary is between file timestamps.
                ResultReadTime = File.GetLastWriteTime(resultFileName);
                //update the global minimum surfaces
                _analysisTypeToMinSurfacesDict = resReader.GetMinimumSurfaces();
                //check the slide2 file info and replace if newer
                if (!string.IsNullOrWhiteSpace(Slide2FileLocation))
                {
                    if (File.Exists(Slide2FileLocation))
                    {
                        // An unset ExportTime (ticks 0) is taken from the Slide2 file. In that
                        // case the check below finds no modification.
                        if (ExportTime == new DateTime(0))
                        {
                            ExportTime = File.GetLastWriteTime(Slide2FileLocation);
                        }
                        // Any difference counts, whether the file is older or newer than the
                        // export.
                        ModifiedInSlide2 = File.GetLastWriteTime(Slide2FileLocation) != ExportTime;
                    }
                    else
                    {
                        // A Slide2 path that no longer exists is dropped, and ModifiedInSlide2
                        // keeps its previous value.
                        Slide2FileLocation = string.Empty;
                    }
                }
                else
                {
                    ModifiedInSlide2 = false;
                }

                //Resetting these two so the load systems will update the viewports.
                RaisePropertyChanged("AnalysisTypeToMinSurfacesDict");
                RaisePropertyChanged("HasResults");
            }
            return successful;
        }

        /// <summary> translates the global minimum surfaces </summary>
        public void TranslateGlobalMinimumSurfaces(IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> analysisTypeToMinSurfacesDict, Point translation)
        {
            if (analysisTypeToMinSurfacesDict != null)
            {
                foreach (var minSurfaces in analysisTypeToMinSurfacesDict.Values)
                {
                    foreach (var minSurface in minSurfaces)
                    {
                        // Translates each surface in place. A null dictionary is ignored.
                        minSurface.Translate(translation);
                    }
                }
            }
        }


        /// <summary> convert the polygon to 2D counter </summary>
        private List<PolygonWithHoles> PolygonTo2DContoursInWorldSpace(List<PolygonWithHoles> og_poly_with_holes)
        {
            // Builds new 2D point lists, so the source polygons are never changed.
            var poly_with_holes_list = new List<PolygonWithHoles>();

            for (int i = 0; i < og_poly_with_holes.Count; i++)
            {
                {
                    var bound_in_world = og_poly_with_holes[i].Boundary;
                    var bound = new List<Point>(bound_in_world.Count);
                    bound.AddRange(bound_in_world);


                    for (int j = 0; j < bound.Count; j++)
                    {
                        // Each point is rebuilt from X and Y only.
                        bound[j] = new Point(bound_in_world[j].X, bound_in_world[j].Y);
                    }

                    var holes_in_world = og_poly_with_holes[i].Holes;
                    var holes = new List<List<Point>>(holes_in_world.Count);

                    for (int j = 0; j < holes_in_world.Count; j++)
                    {
                        var hole = new List<Point>();
                        for (int ii = 0; ii < holes_in_world[j].Count; ii++)
                        {
                            var p = holes_in_world[j][ii];
                            hole.Add(new Point(p.X, p.Y));
                        }

                        holes.Add(hole);
                    }
                    poly_with_holes_list.Add(new PolygonWithHoles(bound, holes));
                }
            }

            return poly_with_holes_list;
        }

        public IDictionary<PropertyData, List<PolygonWithHoles>> MaterialRegionContoursInWorldSpace()
        {
            IDictionary<PropertyData, List<PolygonWithHoles>> pd_list =
                new Dictionary<PropertyData, List<PolygonWithHoles>>();

            // Output keys are the same PropertyData keys, each with converted copies of its
            // polygons.
            foreach (var poly_pair in _materialRegionContoursDictionary)
            {
                pd_list.Add(poly_pair.Key, PolygonTo2DContoursInWorldSpace(poly_pair.Value));
            }

            return pd_list;
        }

        /// <summary> returns a 2d contours in world space </summary>
        public IDictionary<GeometryNode, List<PolygonWithHoles>> GeometryTo2DContoursInWorldSpace()
        {
            var p_geom_list = new Dictionary<GeometryNode, List<PolygonWithHoles>>();

            foreach (var geom_pair in _geometryTo2DContoursDictionary)
            {
                p_geom_list.Add(geom_pair.Key, PolygonTo2DContoursInWorldSpace(geom_pair.Value));
            }

            return p_geom_list;
        }

        /// <summary>
        /// Returns the 2D to 3D transform.  This representes the cross section surface transformed into the world coordinates.
        /// </summary>
        public Transformation Get2DWorldSpaceTo3DTransform()
        {
            return get_transformation3();
        }
    }

    #endregion Public Operations
}
