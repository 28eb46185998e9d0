/*
 * Parses a line-oriented Slide result text file into slip surfaces and per-analysis-type global
 * minimum surfaces. ReadSlideResultFile walks the file line by line. On each recognised header it
 * passes the same StreamReader to a section reader, which consumes the lines that section owns and
 * then returns control to the loop. The analysis count and names must come before the surface
 * sections, because the names list fixes the order of the factor-of-safety columns. After the
 * whole file is read, each global minimum is matched against the parsed surfaces and replaced by
 * copies carrying that surface's ID, geometry and factors of safety. Numbers are parsed with the
 * current culture, and unparsable tokens leave their target unset.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

namespace Slide3 {
    using Point = System.Windows.Point;

    public class Slide2ResultReader {

        public void Slide2DFileReader() {

        }

        //Reads the file version stored on the second line of the Slide result file
        //Returns 0 if the version could not be read
        public static double GetSlideResultFileVersion(string filePath) {
            // The first line is discarded. Any exception from opening or reading is swallowed, and
            // TryParse also writes 0 when it fails, so every failure path returns this 0.
            double version = 0;
            try {
                using (StreamReader slideResultReader = new StreamReader(filePath)) {
                    slideResultReader.ReadLine();
                    double.TryParse(slideResultReader.ReadLine(), out version);
                }
            }
            catch (Exception) {
            }

            return version;
        }

        //This is the main reader of the Slide results file.
        //Requires: full path to Slide result file
        //Ensures: all slip surface data and global minimum data is accessible in the class, FALSE if the read did not work
        public bool ReadSlideResultFile(string filePath) {

            // Both collections are replaced at the start of every call, so data from an earlier
            // read never mixes with this one. If an exception stops the read, they keep whatever
            // was parsed up to that point, and the global minima stay unmatched.
            _lstSurfaces = new List<SlideSurface>();
            _dictGlobalMinimumSurfaces = new Dictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>>();

            try {
                string path = Path.GetFullPath(filePath);

                using (StreamReader slideResultReader = new StreamReader(path)) {
                    string line = slideResultReader.ReadLine();

                    // Stays 0 until the count header is seen. With 0, the names reader and the
                    // global-minimum reader read nothing.
                    int analysisTypeCount = 0;
                    // Null until the names header is read. A surface section parsed before that
                    // dereferences this null list once it reaches factor-of-safety columns, and
                    // the exception ends the read with false.
                    IList<SlideAnalysisTypes> analysisTypes = null;

                    // Each branch below leaves the reader just after its section, so the ReadLine
                    // at the bottom fetches the next candidate header. Lines matching no header
                    // are skipped.
                    while (line != null) {
                        //Check if this is the number of analysis types
                        if (line.Equals(GetNumAnalysisHeader())) {
                            analysisTypeCount = ReadNumAnalysisTypes(slideResultReader);
                        }

                        //Check if this is the array of analysis types
                        else if (line.Equals(GetAnalysisNamesHeader())) {
                            analysisTypes = ReadAnalysisTypes(slideResultReader, analysisTypeCount);
                        }

                        //Check for the three-point surfaces
                        else if (line.Equals(GetThreePointSurfaceHeader())) {
                            List<SlideSurface> three_point_surfaces = ReadThreePointSurface(slideResultReader, analysisTypes);
                            // Assigning rather than appending means surfaces gathered from earlier
                            // surface-id sections are dropped, while surfaces from later sections
                            // are appended to this list.
                            _lstSurfaces = three_point_surfaces;
                        }

                        // Check for surface header
                        else if (line.Equals(GetSurfaceHeader())) {
                            // Appends into _lstSurfaces: one surface in data-file mode, or every
                            // surface listed for a center in circular mode.
                            ReadSurface(slideResultReader, _lstSurfaces, analysisTypes);
                        }

                        //Check if this the start of the global minimum surfaces
                        else if (line.Equals(GetGlobalMinFSHeader())) {
                            bool read_next_line = true;
                            // One row per analysis type is expected. read_next_line comes back
                            // false when a second global-minimum header appears among those rows.
                            IDictionary<SlideAnalysisTypes, GlobalMinimumSurface> new_min_surfaces = ReadGlobalMinSurfaces(slideResultReader, analysisTypeCount, out read_next_line);

                            // Repeated global-minimum blocks accumulate, with each analysis type
                            // collecting one entry per block. With two blocks, a type's list holds
                            // two candidates.
                            foreach (KeyValuePair<SlideAnalysisTypes, GlobalMinimumSurface> kv_pair in new_min_surfaces) {
                                if (!_dictGlobalMinimumSurfaces.ContainsKey(kv_pair.Key)) {
                                    _dictGlobalMinimumSurfaces[kv_pair.Key] = new List<GlobalMinimumSurface>();
                                }
                                _dictGlobalMinimumSurfaces[kv_pair.Key].Add(kv_pair.Value);
                            }

                            // The inner reader has already consumed the interrupting header, and
                            // line still holds that same header text. Skipping the ReadLine
                            // therefore makes the next pass treat it as the start of a new block.
                            if (!read_next_line) {
                                continue;
                            }
                        }

                        line = slideResultReader.ReadLine();
                    }
                
                }

                // Matching needs the complete surface list, so it runs only after the file has
                // been read to the end.
                _dictGlobalMinimumSurfaces = FindTargetGlobalMinSurfaces(_lstSurfaces, _dictGlobalMinimumSurfaces);
            }

            catch (Exception e) {
                // A message box appears only when the path exceeds 255 characters, whatever the
                // exception was. Otherwise the failure is reported only through the false result.
                // Count() here counts characters through LINQ.
                if (filePath.Count() > 255) {
                    MessageBox.Show(@"The filepath for the Slide2 results is too long. Please try shortening your project name or moving your project to a directory closer to the root.", "Path Too Long", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the field itself, not a copy. It is null before the first read, and after a
        /// successful read it holds one list of matched copies per analysis type.
        /// </summary>
        public IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> GetMinimumSurfaces() {
            return _dictGlobalMinimumSurfaces;
        }


        //Update Global Min surface to reflect the ID of the surface
        private IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> FindTargetGlobalMinSurfaces(IList<SlideSurface> lstSurfaces, IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> dictGlobalMinimumSurfaces) {
            // Builds a fresh dictionary instead of editing the input, so the lists read from the
            // file stay as they were.
            IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> new_dict_global_min_surfaces = new Dictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>>();

            // Every analysis type keeps its key even when none of its minima matches a surface;
            // its list is then empty.
            foreach (KeyValuePair<SlideAnalysisTypes, List<GlobalMinimumSurface>> kv_pair in dictGlobalMinimumSurfaces) {
                SlideAnalysisTypes analysis_type = kv_pair.Key;
                List<GlobalMinimumSurface> surfaces_of_analysis_type = new List<GlobalMinimumSurface>();

                foreach (GlobalMinimumSurface min_surface_of_analysis_type in kv_pair.Value) {
                    // Each surface for which Match is true yields its own copy, so one minimum can
                    // produce zero, one or several entries.
                    foreach (SlideSurface surface in lstSurfaces) {
                        if (min_surface_of_analysis_type.Match(surface)) {
                            GlobalMinimumSurface new_min_surface = new GlobalMinimumSurface(min_surface_of_analysis_type);
                            new_min_surface.ID = surface.ID;
                            new_min_surface.DataMode = surface.DataMode;
                            // The factor-of-safety map and the vertex list go into new
                            // collections, so later changes to them on the minimum do not touch
                            // the parsed surface's collections.
                            new_min_surface.AnalysisTypeToFS = new Dictionary<SlideAnalysisTypes, double>(surface.AnalysisTypeToFS);

                            new_min_surface.Vertices = new List<Point>(surface.Vertices);
                            new_min_surface.B1 = surface.B1;

                            surfaces_of_analysis_type.Add(new_min_surface);

                        }
                    }
                }

                new_dict_global_min_surfaces.Add(analysis_type, surfaces_of_analysis_type);
            }


            return new_dict_global_min_surfaces;
        }


        //Parse Slide result file for analysis types
        //Return IList that contains all of the analysis types 
        private IList<SlideAnalysisTypes> ReadAnalysisTypes(StreamReader slideResultReader, int numAnalysisTypes) {
            IList<SlideAnalysisTypes> analysisTypes = new List<SlideAnalysisTypes>();
            for (int i = 0; i < numAnalysisTypes; ++i) {
                // Reads exactly numAnalysisTypes following lines, one name per line, in the order
                // the FS columns use.
                string analysisType = slideResultReader.ReadLine();
                // Names that map to None are kept in place, because later FS columns are indexed
                // by position in this list; their FS values are not stored.
                analysisTypes.Add(analysisType.ToAnalysisType());
            }
            return analysisTypes;
        }


        //Parse Slide result file for global minimum surface data
        //Return IDictionary that contains all of global minimums
        private IDictionary<SlideAnalysisTypes, GlobalMinimumSurface> ReadGlobalMinSurfaces(StreamReader slideResultReader, int numAnalysisTypes, out bool read_next_line) {
            // Starts true so that a normal block lets the caller read on as usual.
            read_next_line = true;

            IDictionary<SlideAnalysisTypes, GlobalMinimumSurface> dictAnalysisTypeToGlobalMinFSSurface
                            = new Dictionary<SlideAnalysisTypes, GlobalMinimumSurface>();

            for (int i = 0; i < numAnalysisTypes; i++) {
                GlobalMinimumSurface globalMinSurface = new GlobalMinimumSurface();

                // Each row is read as xc yc r x1 y1 x2 y2 fs, followed by the analysis name, which
                // may itself contain spaces.
                string line = slideResultReader.ReadLine();
                string[] tokens = line.Split(' ');

                // More than eight tokens means at least one name token follows the eight numbers.
                // Shorter lines that are not the header are consumed and skipped, and they still
                // count toward numAnalysisTypes.
                if (tokens.Length > 8) {

                    double x, y;
                    if (double.TryParse(tokens[0], out x) && double.TryParse(tokens[1], out y)) {
                        globalMinSurface.SetCenter(x, y);
                    }

                    double r;
                    if (double.TryParse(tokens[2], out r)) {
                        globalMinSurface.Radius = r;
                    }

                    double entryX, entryY;
                    if (double.TryParse(tokens[3], out entryX) && double.TryParse(tokens[4], out entryY)) {
                        globalMinSurface.EntryPoint = new Point(entryX, entryY);
                    }

                    double exitX, exitY;
                    if (double.TryParse(tokens[5], out exitX) && double.TryParse(tokens[6], out exitY)) {
                        globalMinSurface.ExitPoint = new Point(exitX, exitY);
                    }

                    double fos;
                    if (double.TryParse(tokens[7], out fos)) {
                        globalMinSurface.FOS = fos;
                    }

                    string[] analysis_type_tokens = new string[tokens.Length - 8];
                    for (int j = 0; j < analysis_type_tokens.Length; ++j) {
                        analysis_type_tokens[j] = tokens[j + 8];
                    }
                    // The name tokens are rejoined with single spaces, so a name split over three
                    // tokens is matched as one string.
                    SlideAnalysisTypes min_surface_analysis_type = String.Join(" ", analysis_type_tokens).ToAnalysisType();
                    // An unrecognised name still produces an entry keyed under None, with the
                    // surface's AnalysisType left at its default.
                    if (min_surface_analysis_type != SlideAnalysisTypes.None) {
                        globalMinSurface.AnalysisType = min_surface_analysis_type;
                    }

                    // Add throws if two rows in one block map to the same analysis type, including
                    // two unrecognised names that both map to None. ReadSlideResultFile catches
                    // that exception and returns false.
                    dictAnalysisTypeToGlobalMinFSSurface.Add(min_surface_analysis_type, globalMinSurface);
                } else if (line == GLOBAL_MIN_FS_HEADER) {
                    read_next_line = false;
                    break;
                }
            }

            return dictAnalysisTypeToGlobalMinFSSurface;
        }

        //Parse Slide result file for number of analysis types
        private int ReadNumAnalysisTypes(StreamReader slideResultReader) {
            int analysisTypeCount = 0;
            // A missing or non-integer line gives 0, so later sections read no names and no global
            // minima.
            int.TryParse(slideResultReader.ReadLine(), out analysisTypeCount);
            return analysisTypeCount;
        }

        //Parse Slide Result file for three point surface data
        //Returns list of SlideSurfaces the were parsed
        private List<SlideSurface> ReadThreePointSurface(StreamReader slideResultReader, IList<SlideAnalysisTypes> analysisTypes) {
            List<SlideSurface> lstSurfaces = new List<SlideSurface>();
            string line;
            if (slideResultReader != null) {
                // Rows are read until a line equals $end. If the file ends first, ReadLine returns
                // null, Split throws, and the whole read returns false.
                line = slideResultReader.ReadLine();

                while (line != "$end") {
                    IList<string> values = line.Split(' ');

                    // Only rows with exactly 11 + n tokens are kept, where n is the number of
                    // analysis types. For n = 2 that is 13 tokens; other rows are skipped
                    // silently.
                    if (values.Count == NUM_CONST_THREE_POINT_COLUMNS + analysisTypes.Count) {
                        SlideSurface surface = new SlideSurface();

                        double center_x, center_y;
                        if (double.TryParse(values[0], out center_x) && double.TryParse(values[1], out center_y)) {
                            surface.SetCenter(center_x, center_y);
                        }

                        double radius;
                        if (double.TryParse(values[2], out radius)) {
                            surface.Radius = radius;
                        }

                        double x1, y1;
                        // Columns 3 (yleft) and 8 (yright) are never read. x1,y1 become the first
                        // vertex, which CreateCircularSurface uses as its start.
                        if (double.TryParse(values[4], out x1) && double.TryParse(values[5], out y1)) {
                            surface.AddVertex(x1, y1);
                        }

                        double x2, y2;
                        // A failed parse leaves x2 or y2 at 0, and the arc is still built toward
                        // that point.
                        double.TryParse(values[6], out x2); double.TryParse(values[7], out y2);
                        CreateCircularSurface(surface, x2, y2);

                        double fs;
                        for (int i = 0; i < analysisTypes.Count; ++i) {
                            // FS values sit in columns 9 to 8 + n, in the same order as
                            // analysisTypes. For n = 2 they are columns 9 and 10.
                            if (double.TryParse(values[INDEX_OF_FIRST_THREE_POINT_SURFACE_ANALYSIS + i], out fs)) {
                                surface.AddFSForType(analysisTypes[i], fs);
                            }
                        }

                        double b1;
                        // b1 is taken from column 10 + n, the last column. For n = 2 that is
                        // column 12, and column 11 is not read.
                        if (double.TryParse(values[FIRST_INDEX_OF_POSSIBLE_B_THREE_POINT_SURFACE + analysisTypes.Count], out b1)) {
                            surface.B1 = b1;
                        }

                        lstSurfaces.Add(surface);
                    }

                    line = slideResultReader.ReadLine();
                }
            }

            return lstSurfaces;
        }


        /// <summary>
        /// Approximates the arc from the first vertex to (x2, y2) with 7 equal angular steps
        /// followed by the end point, for 9 vertices in total. The arc runs from the start angle to
        /// the end angle within the atan2 range, so it never crosses the ±π cut. For example,
        /// angles of -3 and 3 rad give the 6 rad arc, not the 0.28 rad one.
        /// </summary>
        private void CreateCircularSurface(SlideSurface surface_for_center, double x2, double y2) {
            // Vertices[0] must already hold the start point, and Center and Radius must be set
            // before this call.
            double x1 = surface_for_center.Vertices[0].X;
            double y1 = surface_for_center.Vertices[0].Y;
            double cx = surface_for_center.Center.X;
            double cy = surface_for_center.Center.Y;

            //Calculate angle of rotation
            double angle1 = Math.Atan2(y1 - cy, x1 - cx);
            double angle2 = Math.Atan2(y2 - cy, x2 - cx);
            // Example: center (0,0), radius 1, start (1,0) at angle 0 and end (0,1) at π/2 give a
            // step of π/14. The arc points then fall at π/14, 2π/14, up to 7π/14.
            double deltaAngle = (angle2 - angle1) / NUM_THREE_POINT_SURFACE_DIVISIONS;

            double theta = angle1;
            //Iterate prematurely once to skip first point shared with surface start
            for (int j = 0; j < NUM_THREE_POINT_SURFACE_DIVISIONS; j++) {
                // Because theta is advanced before the first point is plotted, the start angle is
                // never added again. The last step lands exactly on the end angle, so (x2, y2) is
                // added as well, giving the end point twice.
                theta += deltaAngle;
                //Plot vertex
                double x = cx + (surface_for_center.Radius * Math.Cos(theta));
                // Intermediate points use Radius, not the distance from the center to the end
                // points. They lie on the Radius circle even when the file's end points do not.
                double y = cy + (surface_for_center.Radius * Math.Sin(theta));
                surface_for_center.AddVertex(x, y);
            }
            //Plot end point
            surface_for_center.AddVertex(x2, y2);
        }

        /// <summary>
        /// Reads one circular-center block: the center line, the surface-count header, the count,
        /// two lines it skips, then for each surface a numbered data marker and one data line. Each
        /// surface also takes one extra line per analysis type after the first.
        /// </summary>
        private void ReadCircularSurface(StreamReader slideResultReader, string initial_header, IList<SlideSurface> surfaces, IList<SlideAnalysisTypes> analysisTypes) {
            if (initial_header.Equals(GetCircularSurfaceHeader())) {

                #region READ CENTER
                // Initialize single surface to retrieve center
                SlideSurface surface_for_center = new SlideSurface();

                // The first two tokens are the center. They are read into a scratch surface and
                // copied into every surface of this block.
                string[] center_tokens = slideResultReader.ReadLine().Split(' ');
                ReadCenter(center_tokens, ref surface_for_center);
                #endregion

                // Continue reading surfaces if read surface header is expected
                if (slideResultReader.ReadLine().Equals(GetSurfacesForCenterHeader())) {
                    int num_surfaces_for_center = 0;
                    if (int.TryParse(slideResultReader.ReadLine(), out num_surfaces_for_center)) {

                        // Skip unused lines
                        slideResultReader.ReadLine();
                        slideResultReader.ReadLine();

                        // The number in the marker counts from 0, so the first surface must be
                        // introduced by the marker for surface 0.
                        for (int surface_num_for_center = 0; surface_num_for_center < num_surfaces_for_center; ++surface_num_for_center) {
                            SlideSurface surface = new SlideSurface();
                            surface.SetCenter(surface_for_center.Center.X, surface_for_center.Center.Y);

                            if (slideResultReader.ReadLine().Equals(String.Format("* surface {0} data (r,x1,y1,x2,y2,fs)", surface_num_for_center))) {
                                string[] surface_tokens = slideResultReader.ReadLine().Split(' ');

                                // Exactly seven tokens are required. Tokens 0 to 5 are r, x1, y1,
                                // x2, y2 and fs, and token 6 is not read.
                                if (surface_tokens.Length == 7) {
                                    double radius;
                                    if (double.TryParse(surface_tokens[0], out radius)) {
                                        surface.Radius = radius;
                                    }

                                    double x1, y1;
                                    if (double.TryParse(surface_tokens[1], out x1) && double.TryParse(surface_tokens[2], out y1)) {
                                        surface.AddVertex(x1, y1);
                                    }

                                    double x2, y2;
                                    double.TryParse(surface_tokens[3], out x2);
                                    double.TryParse(surface_tokens[4], out y2);
                                    CreateCircularSurface(surface, x2, y2);

                                    double fs;
                                    if (double.TryParse(surface_tokens[5], out fs)) {
                                        // The first analysis type's FS comes from this line, so
                                        // analysisTypes must hold at least one entry.
                                        surface.AddFSForType(analysisTypes[0], fs);
                                    }
                                    // Each further analysis type has its own line, whose token 5
                                    // holds its FS. With three types, two more lines are consumed
                                    // per surface.
                                    for (int i = 1; i < analysisTypes.Count; ++i) {
                                        surface_tokens = slideResultReader.ReadLine().Split(' ');
                                        if (double.TryParse(surface_tokens[5], out fs)) {
                                            surface.AddFSForType(analysisTypes[i], fs);
                                        }
                                    }

                                    surfaces.Add(surface);
                                }
                            }
                        }
                    }
                }
            }
        }


        //Parse Slide result file for surface data
        private void ReadSurface(StreamReader slideResultReader, IList<SlideSurface> surfaces, IList<SlideAnalysisTypes> analysisTypes) {
            if (slideResultReader != null) {

                SlideSurface surface = new SlideSurface();
                // The id line holds the surface id and its data mode. The mode decides whether the
                // surface is read in full or rebuilt from a center.
                ReadSurfaceIdDataMode(slideResultReader, ref surface);

                // This header line is consumed in every mode. In circular mode it is passed on as
                // the block's opening header, and a mode matching neither branch drops the surface
                // after this line.
                string surface_data_header = slideResultReader.ReadLine();
                int num_vertices = 0;

                // Read entire surface from data file
                if (surface.DataMode == SlideSurfaceDataModes.FROM_DATA_FILE) {
                    if (surface_data_header.Equals(GetDataHeader())) {
                        num_vertices = ReadCenterRadiusNumVertFS(slideResultReader, analysisTypes, ref surface);
                    }

                    // num_vertices stays 0 when the data header was missing, and then no
                    // coordinate lines are read.
                    if (slideResultReader.ReadLine().Equals(GetCoordinatesHeader())) {
                        ReadSurfaceCoordinates(slideResultReader, num_vertices, ref surface);
                    }

                    // The surface is added even if one or both headers did not match, in which
                    // case it lacks that section's data.
                    surfaces.Add(surface);
                }

                // Calculate surface vertices based off of center
                else if (surface.DataMode == SlideSurfaceDataModes.CIRCULAR_CENTER) {
                    // ReadCircularSurface builds its own surfaces, so the id and data mode parsed
                    // above are not passed to them.
                    ReadCircularSurface(slideResultReader, surface_data_header, surfaces, analysisTypes);
                }
            }
        }

        private void ReadSurfaceIdDataMode(StreamReader slideResultReader, ref SlideSurface surface) {
            string[] surface_tokens = slideResultReader.ReadLine().Split(' ');

            int surfaceID;
            // Tokens 0 and 1 are the id and the mode. An unparsable token leaves the surface's
            // default in place, while a line with only one token throws.
            if (int.TryParse(surface_tokens[0], out surfaceID)) {
                surface.ID = surfaceID;
            }

            int dataMode = 0;
            if (int.TryParse(surface_tokens[1], out dataMode)) {
                surface.DataMode = dataMode;
            }
        }

        private void ReadCenter(string[] tokens, ref SlideSurface surface) {
            double x, y;
            int token_idx = 0;
            // The center is set only when both of the first two tokens parse.
            if (double.TryParse(tokens[token_idx++], out x)) {
                if (double.TryParse(tokens[token_idx++], out y)) {
                    surface.SetCenter(x, y);
                }
            }
        }

        /// <summary>
        /// Reads one line laid out as xc yc r nverts fs1 to fsn b1 and returns nverts. With n = 2,
        /// the FS values are tokens 4 and 5 and b1 is token 6.
        /// </summary>
        private int ReadCenterRadiusNumVertFS(StreamReader slideResultReader, IList<SlideAnalysisTypes> analysisTypes, ref SlideSurface surface) {
            string[] surface_data_tokens = slideResultReader.ReadLine().Split(' ');
            ReadCenter(surface_data_tokens, ref surface);

            // Starts at 2 because ReadCenter has already used tokens 0 and 1.
            int token_idx = 2;
            double radius;
            if (double.TryParse(surface_data_tokens[token_idx++], out radius)) {
                surface.Radius = radius;
            }

            int num_vertices;
            // An unparsable count leaves 0, so no coordinate lines are read for this surface.
            int.TryParse(surface_data_tokens[token_idx++], out num_vertices);

            double fs;
            for (int i = 0; i < analysisTypes.Count; ++i) {
                if (double.TryParse(surface_data_tokens[token_idx++], out fs)) {
                    surface.AddFSForType(analysisTypes[i], fs);
                }
            }

            double b1;
            if (double.TryParse(surface_data_tokens[token_idx++], out b1)) {
                surface.B1 = b1;
            }


            return num_vertices;
        }

        private void ReadSurfaceCoordinates(StreamReader slideResultReader, int numVertices, ref SlideSurface surface) {
            for (int i = 0; i < numVertices; ++i) {
                // Each pair sits on its own line as x y. Exactly numVertices lines are consumed
                // even when some of them fail to parse.
                string[] coordinates = slideResultReader.ReadLine().Split(' ');
                double x, y;
                if (double.TryParse(coordinates[0], out x) && double.TryParse(coordinates[1], out y)) {
                    surface.AddVertex(x, y);
                }
            }
        }

        //Headers

        // Analysis type headers
        protected virtual string GetNumAnalysisHeader() {
            // The header getters are virtual so a derived reader can match different header text
            // while reusing the parsing. Lines are compared to them with exact, ordinal equality.
            return NUM_ANALYSIS_HEADER;
        }

        protected virtual string GetAnalysisNamesHeader() {
            return ANALYSIS_NAMES_HEADER;
        }


        // Surface headers
        protected virtual string GetSurfaceHeader() {
            return SURFACE_HEADER;
        }

        protected virtual string GetThreePointSurfaceHeader() {
            return THREE_POINT_SURFACE_HEADER;
        }

        protected virtual string GetCircularSurfaceHeader() {
            return CIRCULAR_SURFACE_HEADER;
        }

        protected virtual string GetSurfacesForCenterHeader() {
            return CIRCULAR_SURFACE_NUM_SURFACE_HEADER;
        }

        protected virtual string GetDataHeader() {
            return DATA_HEADER;
        }

        protected virtual string GetCoordinatesHeader() {
            return COORDINATES_HEADER;
        }


        // Min surface headers
        protected virtual string GetGlobalMinFSHeader() {
            return GLOBAL_MIN_FS_HEADER;
        }

        //Members
        private IList<SlideSurface> _lstSurfaces;
        /// <summary>
        /// Holds a list of global minimum surfaces per analysis type. While reading these are the
        /// raw rows from the file; afterwards they are the matched copies built by
        /// FindTargetGlobalMinSurfaces.
        /// </summary>
        private IDictionary<SlideAnalysisTypes, List<GlobalMinimumSurface>> _dictGlobalMinimumSurfaces;

        private const string NUM_ANALYSIS_HEADER = "* Number of analysis types";
        private const string ANALYSIS_NAMES_HEADER = "* Analysis names";
        private const string SURFACE_HEADER = "* surface#,data mode (0=max,1=min)";
        private const string CIRCULAR_SURFACE_HEADER = "* surface center";
        private const string CIRCULAR_SURFACE_NUM_SURFACE_HEADER = "* # surfaces for this center";
        private const string THREE_POINT_SURFACE_HEADER = "* Three Point Surfaces (xc,yc,r,yleft,x1,y1,x2,y2,yright,fs1,fs2,...,b1)";
        private const string DATA_HEADER = "* data (xc,yc,r,#vertices,fs all methods,b1)";
        private const string COORDINATES_HEADER = "* surface coordinates (x1,y1,x2,y2...)";
        private const string GLOBAL_MIN_FS_HEADER = "* Global Minimum FS (xc,yc,r,x1,y1,x2,y2,fs,name)";

        private const int MIN_NUM_TOKENS_REQUIRED = 8;
        /// <summary>
        /// The nine columns before the FS values plus the two after them, so a three-point row has
        /// 11 + n tokens.
        /// </summary>
        private const int NUM_CONST_THREE_POINT_COLUMNS = 11;
        /// <summary>
        /// Number of equal angular steps between the two end points of a rebuilt circular surface.
        /// </summary>
        private const int NUM_THREE_POINT_SURFACE_DIVISIONS = 7;
        private const int INDEX_OF_FIRST_THREE_POINT_SURFACE_ANALYSIS = 9;
        private const int FIRST_INDEX_OF_POSSIBLE_B_THREE_POINT_SURFACE = 10;
    }
}
