/*
 * Holds slope-stability results read back from the engine output files beside the project, and
 * exposes them per analysis method, mostly through read-only dictionaries. check_results_available
 * decides whether results are current. It compares a CRC stored with the compute input (in a zip,
 * an archive or a loose side file) against the CRC in the engine's results CRC file. The Read
 * methods open one cached BinIdxReader per method and file kind, fill the matching dictionary,
 * close the reader and recompute summary statistics; several run as background-worker DoWork
 * handlers that report progress. Inset cut and stamp mesh data go through a separate versioned
 * hierarchical document, written by WriteInsetCuts and loaded on demand by ReadInsetCuts. When a
 * results CRC is loaded, clearResults resets the main caches and asks every cached reader to
 * delete its temporary files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Alphaleonis.Win32.Filesystem;
using System.Text.RegularExpressions;
using RFC;
using Microsoft.Win32;
using Results = Slide3.Results;

namespace Slide3
{
    /// <summary>
    /// Extends PropertyChangedRaiser so views can bind to ResultsErrorMessage and listen for the
    /// SurfaceResultsChange notification. One instance belongs to one SlideProject, and its file
    /// names and reads depend on that project's Location, analysis settings and geometry graph.
    /// </summary>
    public class ResultsCache : PropertyChangedRaiser
    {
        public SlideProject Project { get; private set; }
        /// <summary>
        /// Root path of the engine result files: the project file's directory plus the file name
        /// without extension, with an ROI subfolder added when the cache was built for bombardment.
        /// For a project at D/slope.ext this gives D/slope, or D/slope/ROI. Each result file name
        /// is then appended after another separator.
        /// </summary>
        public string BaseFileName
        {
            get {
                return Path.GetDirectoryName(Project.Location) + Path.DirectorySeparatorChar +
                    Path.GetFileNameWithoutExtension(Project.Location) + (_bombardment ? Path.DirectorySeparatorChar + "ROI" : "");
            }
        }

        /// <summary>
        /// CRC parsed from the first line of the engine's results CRC file by
        /// check_results_available. Zero means nothing is loaded, and clearResults does nothing
        /// while it is zero.
        /// </summary>
        public uint ResultsCRC { get; private set; }
        /// <summary>
        /// CRC stored with the compute input. It is refreshed only when check_results_available is
        /// asked to update it; otherwise the cached value is reused for the comparison.
        /// </summary>
        public uint ComputeCRC { get; private set; }

        /// <summary>
        /// Version from the optional second line of the results CRC file. It keeps its previous
        /// value (1.0 after construction) when that line is absent or cannot be parsed.
        /// </summary>
        public double ResultsVersion { get; private set; }

        /// <summary>
        /// Compares only whole-number parts: the floored results version against the floored
        /// running engine version. Returns false and sets ResultsErrorMessage to the mismatch text
        /// only when the results come from a newer major version. A passing check does not clear an
        /// earlier message.
        /// </summary>
        public bool check_version()
        {
            // Example: a version string of 2.105 floors to 2. Results version 3.2 floors to 3, and
            // 3 > 2 fails the check, while results version 2.9 floors to 2 and passes.
            int engine_version = System.Convert.ToInt32(Math.Floor(Convert.ToDouble(GetVersionString())));
            if (System.Convert.ToInt32(Math.Floor(ResultsVersion)) > engine_version)
            {
                ResultsErrorMessage = COMPUTED_RESULTS_VERS_MISMATCH;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the string from the executing assembly's file version: the major part, a dot,
        /// then the minor, build and private parts joined with no separator. Major 2, minor 1,
        /// build 0 and private 5 yield 2.105, which check_version parses as a number.
        /// </summary>
        public string GetVersionString()
        {
            System.Diagnostics.FileVersionInfo version_info = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return $"{version_info.FileMajorPart}.{version_info.FileMinorPart}{version_info.FileBuildPart}{version_info.FilePrivatePart}";
        }

        /// <summary>
        /// Text placed in ResultsErrorMessage by check_version when the results were produced by a
        /// newer engine major version.
        /// </summary>
        public static string COMPUTED_RESULTS_VERS_MISMATCH = "File was computed with newer engine version. Program may show invalid data or crash";

        ////////////////
        // OUTPUT RESULTS
        ////////////////
        // global minimums results
        private string _resultsErrorMessage = "";
        /// <summary>
        /// Summary error text for the last read. The private setter raises a change notification,
        /// so a bound view updates whenever a read sets or clears it.
        /// </summary>
        public string ResultsErrorMessage
        {
            get
            {
                return _resultsErrorMessage;
            }
            private set
            {
                _resultsErrorMessage = value;
                RaisePropertyChanged("ResultsErrorMessage");
            }
        }

        /// <summary>
        /// One representative global-minimum surface per analysis method. ReadGlobalMinimums fills
        /// it with the lowest factor of safety among that method's entries.
        /// </summary>
        private Dictionary<Results.AnalysisMethod, SurfaceResults> _globalMinResults 
            = new Dictionary<Results.AnalysisMethod, SurfaceResults>();
        /// <summary>
        /// True when multiple global minima are present, or when at least one single global minimum
        /// has been read.
        /// </summary>
        public bool HasGlobalMinResults()
        {
            return HasMultiMinResults || GlobalMinResults.Count > 0;
        }
        public System.Collections.Generic.IReadOnlyDictionary<Results.AnalysisMethod, SurfaceResults> GlobalMinResults
        {
            get
            {
                return _globalMinResults;
            }
        }

        /// <summary>
        /// All global-minimum entries per method, in file order. Once any entry of a method reads,
        /// the stored list holds every entry of that method, whether or not each one read
        /// successfully.
        /// </summary>
        private Dictionary<Results.AnalysisMethod, List<SurfaceResults>> _globalMinResultsMM 
            = new Dictionary<Results.AnalysisMethod, List<SurfaceResults>>();
        public System.Collections.Generic.IReadOnlyDictionary<Results.AnalysisMethod, List<SurfaceResults>> GlobalMinResultsMM
        {
            get
            {
                return _globalMinResultsMM;
            }
        }

        /// <summary>
        /// Multiple minima count only when some method holds two or more entries; one entry per
        /// method leaves this false.
        /// </summary>
        public bool HasMultiMinResults
        {
            get
            {
                return GetNumResults() >= 2;
            }
        }

        /// <summary>
        /// Returns the largest per-method entry count in the multi-minimum map, or 0 when the map
        /// is null or empty. Null lists are skipped, so if every list is null the starting value of
        /// -1 comes back, which still leaves HasMultiMinResults false.
        /// </summary>
        private int GetNumResults()
        {
            int max = -1;

            if (_globalMinResultsMM == null) return 0;
            if (!_globalMinResultsMM.Any()) return 0;

            foreach (var results in _globalMinResultsMM.Values)
            {
                if (results == null) continue;
                if (results.Count > max)
                {
                    max = results.Count;
                }
            }

            return max;
        }

        // all surfaces results
        private Dictionary<Results.AnalysisMethod, AllResults> _allSurfaceMinResults
            = new Dictionary<Results.AnalysisMethod, AllResults>();
        /// <summary>
        /// Surfaces read for listing and drawing, per method, each set ordered by ascending factor
        /// of safety. The Read handlers below replace these sets or add to them.
        /// </summary>
        public System.Collections.Generic.IReadOnlyDictionary<Results.AnalysisMethod, AllResults> AllSurfaceMinResults
        {
            get
            {
                return _allSurfaceMinResults;
            }
        }

        // voxel grid results
        private Dictionary<Results.AnalysisMethod, VoxelGridResults> _voxelGrid
            = new Dictionary<Results.AnalysisMethod, VoxelGridResults>();
        /// <summary>
        /// Voxel grids per method holding factor-of-safety values, plus an AnalysisMethod.ALL entry
        /// holding pore pressure; ReadVoxelGridResults fills both.
        /// </summary>
        public System.Collections.Generic.IReadOnlyDictionary<Results.AnalysisMethod, VoxelGridResults> VoxelGrid
        {
            get
            {
                return _voxelGrid;
            }
        }

        // safety map results
        private Dictionary<Results.AnalysisMethod, SafetyMapResults> _safetyMap
            = new Dictionary<Results.AnalysisMethod, SafetyMapResults>();
        /// <summary>
        /// Safety map data per method. ReadSafetyMapData replaces it entry by entry, and only
        /// ClearSafetyMapData empties it.
        /// </summary>
        public System.Collections.Generic.IReadOnlyDictionary<Results.AnalysisMethod, SafetyMapResults> SafetyMap
        {
            get {
                return _safetyMap;
            }
        }

        // support results
        private SlideBoltResults _boltResults = new SlideBoltResults();
        /// <summary>
        /// Support force results. ReadBoltResults swaps in a new object, so a caller holding the
        /// old reference keeps the previously read object.
        /// </summary>
        public SlideBoltResults bolt_results
        {
            get
            {
                return _boltResults;
            }
        }

        //search grid results
        private Dictionary<Results.AnalysisMethod, SearchGridResults> _searchGridResults
            = new Dictionary<Results.AnalysisMethod, SearchGridResults>();
        /// <summary>
        /// Search grid centre results per method, filled by ReadSearchGridResults.
        /// </summary>
        public System.Collections.Generic.IReadOnlyDictionary<Results.AnalysisMethod, SearchGridResults> SearchGridResults
        {
            get
            {
                return _searchGridResults;
            }
        }

        ////////////////
        // STAMP RESULTS
        ////////////////
        Dictionary<Results.AnalysisMethod, InsetMeshModal> _stampMeshes
            = new Dictionary<Results.AnalysisMethod, InsetMeshModal>(4);
        /// <summary>
        /// Stamp mesh per method for the single-minimum case. ReadInsetCuts loads it from the inset
        /// cut file when the file version is above 1.0. The capacity of 4 matches the four methods
        /// get_methods can return and is only a starting size.
        /// </summary>
        public Dictionary<Results.AnalysisMethod, InsetMeshModal> StampMeshes
        {
            get
            {
                return _stampMeshes;
            }
        }
        Dictionary<Results.AnalysisMethod, List<InsetEntityData>> _cutEntities
            = new Dictionary<Results.AnalysisMethod, List<InsetEntityData>>(4);
        /// <summary>
        /// Inset cut entities per method for the single-minimum case. ReadInsetCuts treats the
        /// presence of a key as "already loaded".
        /// </summary>
        public Dictionary<Results.AnalysisMethod, List<InsetEntityData>> CutEntities
        {
            get
            {
                return _cutEntities;
            }
        }

        /// <summary>
        /// Stamp meshes for multiple minima, keyed by method and then by the mmo_index passed to
        /// ReadInsetCuts.
        /// </summary>
        Dictionary<Results.AnalysisMethod, Dictionary<int, InsetMeshModal>> _stampMeshesMMO 
            = new Dictionary<Results.AnalysisMethod, Dictionary<int, InsetMeshModal>>(4);
        public Dictionary<Results.AnalysisMethod, Dictionary<int, InsetMeshModal>> StampMeshesMMO
        {
            get
            {
                return _stampMeshesMMO;
            }
        }
        /// <summary>
        /// Cut entities for multiple minima, keyed the same way as StampMeshesMMO. The presence of
        /// the inner key marks that index as already loaded.
        /// </summary>
        Dictionary<Results.AnalysisMethod, Dictionary<int, List<InsetEntityData>>> _cutEntitiesMMO 
            = new Dictionary<Results.AnalysisMethod, Dictionary<int, List<InsetEntityData>>>(4);
        public Dictionary<Results.AnalysisMethod, Dictionary<int, List<InsetEntityData>>> CutEntitiesMMO
        {
            get
            {
                return _cutEntitiesMMO;
            }
        }

        ////////////////
        // FILTER RESULTS
        ////////////////
        private ResultsSurfaceFilter _surface_filter = new ResultsSurfaceFilter();
        /// <summary>
        /// Filter applied to the displayed results. The setter only swaps the object and raises no
        /// change notification.
        /// </summary>
        public ResultsSurfaceFilter SurfaceFilter
        {
            get
            {
                return _surface_filter;
            }
            set
            {
                _surface_filter = value;
            }
        }

        /// <summary>
        /// Starts with both CRCs at zero, so nothing counts as loaded and clearResults does nothing
        /// until check_results_available reads a results CRC. The bombardment flag is fixed here
        /// and only affects BaseFileName.
        /// </summary>
        public ResultsCache(SlideProject proj, bool bombardment=false)
        {
            Project = proj;
            ResultsCRC = 0;
            ComputeCRC = 0;
            ResultsVersion = 1.0;
            GlobalMinReaders = new Dictionary<Results.AnalysisMethod, BinIdxReader>();
            AllMinReaders = new Dictionary<Results.AnalysisMethod, BinIdxReader>();
            AllMaxReaders = new Dictionary<Results.AnalysisMethod, BinIdxReader>();
            MiscReaders = new Dictionary<Results.AnalysisMethod, BinIdxReader>();
            results_error_extended_message = new List<string>();
            _bombardment = bombardment;
        }

        /// <summary>
        /// Resets the loaded results, but only when a results CRC is set; with ResultsCRC at zero
        /// it returns without touching anything. Voxel grid, safety map, search grid, bolt and
        /// stamp mesh caches are not cleared here.
        /// </summary>
        public void clearResults()
        {
            if (ResultsCRC != 0)
            {
                ResultsCRC = 0;
                _globalMinResults.Clear();
                _allSurfaceMinResults.Clear();
                _globalMinResultsMM.Clear();
                // Readers from all four per-method maps and the bolt reader are gathered first, so
                // each can delete its temporary files before the maps drop their references.
                var readers = new List<BinIdxReader>();
                readers.AddRange(AllMinReaders.Values.ToList());
                readers.AddRange(AllMaxReaders.Values.ToList());
                readers.AddRange(GlobalMinReaders.Values.ToList());
                readers.AddRange(MiscReaders.Values.ToList());
                if (BoltReader != null) readers.Add(BoltReader);
                foreach (var reader in readers)
                {
                    reader.delete_temp_files();
                }
                // Emptying the reader maps makes the next open call create fresh readers, which
                // repeats the GUI-thread setup for the all-min and all-max ones.
                GlobalMinReaders.Clear();
                AllMinReaders.Clear();
                AllMaxReaders.Clear();
                MiscReaders.Clear();
                CutEntities.Clear();
                CutEntitiesMMO.Clear();

                ResultsErrorMessage = "";
                results_error_extended_message.Clear();

                // Listeners are notified after the error text is reset, and the geometry graph
                // then gets a zoom-fit suggestion.
                NotifyResultsChange();
                Project.GeomGraph.suggestZoomFit();
            }
        }
        /// <summary>
        /// Raises the name SurfaceResultsChange, which is not a property of this class; listeners
        /// must match that string to redraw after a read or clear.
        /// </summary>
        public void NotifyResultsChange()
        {
            RaisePropertyChanged("SurfaceResultsChange");
        }
        /// <summary>
        /// Returns true only when the compute CRC and the results CRC are both nonzero and equal.
        /// With update_compute_file_crc false, the cached ComputeCRC is reused and the project file
        /// is not opened. With it true, the CRC is reloaded from the project's storage and stored
        /// in ComputeCRC, even as zero when nothing could be read.
        /// </summary>
        public bool check_results_available(bool update_compute_file_crc)
        {
            uint compute_crc = 0;
            if (update_compute_file_crc)
            {
                // The project file may be a zip, another archive kind the Archiver recognizes, or
                // a plain file with loose side files. The zip test is checked first, so a file
                // passing both tests takes the zip path.
                bool has_zip_sig = RFCPersistence.has_zip_signature(Project.Location);
                bool is_valid_archive = RFC.IO.Archiver.is_valid_archive(Project.Location);

                string crc_name;
                if (has_zip_sig)
                {
                    string unzip_info = null;
                    // Two CRC entry names are tried in order, the slide3c2.crc one first. A null
                    // name means neither was found, and compute_crc stays zero.
                    crc_name = RFCPersistence.unzip_by_extension(Project.Location, "slide3c2.crc", ref unzip_info);
                    if (crc_name == null)
                        crc_name = RFCPersistence.unzip_by_extension(Project.Location, "slide3compute.crc", ref unzip_info);
                }
                else if (is_valid_archive)
                {
                    // The archive is opened at the project location and disposed by the using
                    // block once the crc entry has been copied out.
                    using (var archiver = RFC.IO.Archiver.open_at(Project.Location, false))
                    {
                        crc_name = null;

                        // In the archive form the CRC lives in an entry named crc. It is copied to
                        // a new temporary file so the same text-reading code below can parse it.
                        if (archiver.file_exists("crc"))
                        {
                            crc_name = Path.GetTempFileName();
                            using (var fs = File.Open(crc_name, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                            using (var crc_stream = archiver.deserialize("crc"))
                            {
                                crc_stream.CopyTo(fs);
                            }
                        }
                    }
                }
                else
                {
                    // Loose-file form: the CRC file sits beside the project with its extension
                    // replaced, again preferring the slide3c2 name and falling back to
                    // slide3compute.
                    crc_name = Path.ChangeExtension(Project.Location, "slide3c2") + ".crc";
                    if (!File.Exists(crc_name))
                        crc_name = Path.ChangeExtension(Project.Location, "slide3compute") + ".crc";
                }
                // The whole file must parse as one unsigned 32-bit number. Any read or parse
                // exception is swallowed and leaves compute_crc at zero, which makes the result
                // false.
                if (crc_name != null && File.Exists(crc_name))
                {
                    try
                    {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(File.Open(crc_name, System.IO.FileMode.Open)))
                        {
                            string line = reader.ReadToEnd();
                            compute_crc = System.Convert.ToUInt32(line);
                        }
                    }
                    catch (Exception) { }
                }

                // Only the zip and archive paths produce temporary extracted copies, so only those
                // are deleted; a loose CRC file beside the project stays in place.
                if ((has_zip_sig || is_valid_archive) && crc_name != null)
                    File.Delete(crc_name);

                ComputeCRC = compute_crc;
            }
            else compute_crc = ComputeCRC;

            // The results CRC file is read only when a compute CRC exists, so a zero compute CRC
            // skips it and the method returns false.
            var resfile = Results.getEngineCRCFilename(BaseFileName);
            uint results_crc = 0;
            // READ RESULT FILE CRC
            if (compute_crc != 0 && File.Exists(resfile))
            {
                try
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(File.Open(resfile, System.IO.FileMode.Open)))
                    {
                        string result_line = reader.ReadLine();
                        // A successful parse also updates ResultsCRC, which lets a later
                        // clearResults act. A parse failure leaves ResultsCRC at its previous
                        // value while results_crc stays zero.
                        ResultsCRC = results_crc = System.Convert.ToUInt32(result_line);
                        // A second line, when present, carries the results version used by
                        // check_version; a one-line file leaves ResultsVersion unchanged.
                        if (!reader.EndOfStream)
                        {
                            result_line = reader.ReadLine();
                            ResultsVersion = System.Convert.ToDouble(result_line);
                        }
                    }
                }
                catch (Exception) { }
            }
            // Results count as available only when both CRCs were read by this call and are
            // nonzero and equal; a zero from a missing or unparsable file always means "not
            // available".
            return compute_crc != 0 && results_crc != 0 && compute_crc == results_crc;
        }

        /// <summary>
        /// Deletes the results CRC file, so the next check_results_available finds no results CRC
        /// and reports results as unavailable. The result data files stay, and any deletion error
        /// is swallowed.
        /// </summary>
        public void invalidate_results_files()
        {
            var hslope_results_file = Results.getEngineCRCFilename(BaseFileName);
            try
            {
                // delete the results crc file
                if (File.Exists(hslope_results_file))
                {
                    File.Delete(hslope_results_file);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Lists the methods enabled in the analysis settings in a fixed order: BISHOP, GLE, JANBU,
        /// SPENCER. The per-method loops in the Read methods use this list, so a disabled method is
        /// skipped even when its file exists.
        /// </summary>
        internal List<Results.AnalysisMethod> get_methods()
        {
            List<Results.AnalysisMethod> methods = new List<Results.AnalysisMethod>();
            if (Project.AnalysisSetting.is_bishop)
                methods.Add(Results.AnalysisMethod.BISHOP);
            if (Project.AnalysisSetting.is_gle)
                methods.Add(Results.AnalysisMethod.GLE);
            if (Project.AnalysisSetting.is_janbu)
                methods.Add(Results.AnalysisMethod.JANBU);
            if (Project.AnalysisSetting.is_spencer)
                methods.Add(Results.AnalysisMethod.SPENCER);

            return methods;
        }

        /// <summary>
        /// Counts the same four flags as get_methods without building a list, so it equals
        /// get_methods().Count. ReadSurfaceResultMinData passes it to the overall-slope read.
        /// </summary>
        internal int get_num_methods()
        {
            var methods = 0;
            if (Project.AnalysisSetting.is_bishop)
                methods++;
            if (Project.AnalysisSetting.is_gle)
                methods++;
            if (Project.AnalysisSetting.is_janbu)
                methods++;
            if (Project.AnalysisSetting.is_spencer)
                methods++;

            return methods;
        }

        /// <summary>
        /// Reader cache per method for each result file kind. An entry is created on first open and
        /// kept even when opening fails, so clearResults can still ask it to delete temporary
        /// files.
        /// </summary>
        Dictionary<Results.AnalysisMethod, BinIdxReader> GlobalMinReaders;
        Dictionary<Results.AnalysisMethod, BinIdxReader> AllMinReaders;
        Dictionary<Results.AnalysisMethod, BinIdxReader> AllMaxReaders;
        Dictionary<Results.AnalysisMethod, BinIdxReader> MiscReaders;
        /// <summary>
        /// Single reader for the bolt results file, created lazily by open_bolt_reader.
        /// </summary>
        BinIdxReader BoltReader;
        /// <summary>
        /// Set once in the constructor; when true, BaseFileName points into the ROI subfolder.
        /// </summary>
        bool _bombardment=false;
        /// <summary>
        /// Returns the method's cached reader opened on its global-minimum file, or null when the
        /// file cannot be opened. The same reader object is reopened on each call, and callers
        /// close it when done.
        /// </summary>
        BinIdxReader open_global_min_reader(Results.AnalysisMethod method)
        {
            if (!GlobalMinReaders.TryGetValue(method, out BinIdxReader reader))
            {
                reader = new BinIdxReader();
                GlobalMinReaders[method] = reader;
            }
            // Path: BaseFileName passed through ReplaceTrailingSpaceWithUnderscore, a separator,
            // then the method's global-minimum file name indexed by the enum's integer value.
            var filename = StringExtension.ReplaceTrailingSpaceWithUnderscore(BaseFileName) +
                Path.DirectorySeparatorChar + Results.GLOBAL_MIN_FILE_NAMES[(int)method];
            // The RFCIDX index extension is tried before idx, each paired with the res data
            // extension; the first that opens is used.
            if (reader.Open(filename, "RFCIDX", "res"))
                return reader;
            if (reader.Open(filename, "idx", "res"))
                return reader;
            return null;
        }
        /// <summary>
        /// Same pattern as open_global_min_reader, for the all-surfaces minimum file that the
        /// surface listing and per-surface detail reads use.
        /// </summary>
        BinIdxReader open_all_min_reader(Results.AnalysisMethod method)
        {
            if (!AllMinReaders.TryGetValue(method, out BinIdxReader reader))
            {
                reader = new BinIdxReader();
                // set_keep_uncompressed_till_end runs on the GUI thread through the long-action
                // handler, and only when the reader is first created, not on each reopen.
                Project.LongActionHandler.ExecOnGUI(new Action(() =>
                {
                    reader.set_keep_uncompressed_till_end();
                }));
                AllMinReaders[method] = reader;
            }
            var filename = StringExtension.ReplaceTrailingSpaceWithUnderscore(BaseFileName) +
                Path.DirectorySeparatorChar + Results.ALL_MIN_FILE_NAMES[(int)method];
            if (reader.Open(filename, "RFCIDX", "res"))
                return reader;
            if (reader.Open(filename, "idx", "res"))
                return reader;
            return null;
        }
        /// <summary>
        /// Same pattern for the all-surfaces maximum file used by ReadSurfaceResultMaxData, with
        /// the same one-time GUI-thread setup.
        /// </summary>
        BinIdxReader open_all_max_reader(Results.AnalysisMethod method)
        {
            if (!AllMaxReaders.TryGetValue(method, out BinIdxReader reader))
            {
                reader = new BinIdxReader();
                Project.LongActionHandler.ExecOnGUI(new Action(() =>
                {
                    reader.set_keep_uncompressed_till_end();
                }));
                AllMaxReaders[method] = reader;
            }
            var filename = StringExtension.ReplaceTrailingSpaceWithUnderscore(BaseFileName) +
                Path.DirectorySeparatorChar + Results.ALL_MAX_FILE_NAMES[(int)method];
            if (reader.Open(filename, "RFCIDX", "res"))
                return reader;
            if (reader.Open(filename, "idx", "res"))
                return reader;
            return null;
        }
        /// <summary>
        /// Misc file reader shared by the safety map, voxel grid and search grid reads. Its name
        /// table is indexed by the method value itself, which also covers the ALL key used for pore
        /// pressure.
        /// </summary>
        BinIdxReader open_misc_reader(Results.AnalysisMethod method)
        {
            if (!MiscReaders.TryGetValue(method, out BinIdxReader reader))
            {
                reader = new BinIdxReader();
                MiscReaders[method] = reader;
            }
            var filename = StringExtension.ReplaceTrailingSpaceWithUnderscore(BaseFileName) +
                Path.DirectorySeparatorChar + Results.ALL_MISC_FILE_NAMES[method];
            if (reader.Open(filename, "RFCIDX", "res"))
                return reader;
            if (reader.Open(filename, "idx", "res"))
                return reader;
            return null;
        }
        /// <summary>
        /// Bolt results reader. Unlike the per-method readers it is not keyed by method, so one
        /// file serves all methods.
        /// </summary>
        BinIdxReader open_bolt_reader()
        {
            if (BoltReader == null)
                BoltReader = new BinIdxReader();
            var filename = StringExtension.ReplaceTrailingSpaceWithUnderscore(BaseFileName) +
                Path.DirectorySeparatorChar + Results.BOLT_RESULTS_FILE_NAME;
            if (BoltReader.Open(filename, "RFCIDX", "res"))
                return BoltReader;
            if (BoltReader.Open(filename, "idx", "res"))
                return BoltReader;
            return null;
        }

        /// <summary>
        /// Version metadata written into inset cut files. ReadInsetCuts treats any stored version
        /// above 1.0 as having a stamp mesh node before the cuts.
        /// </summary>
        public const string RESULT_CUT_FILE_VERSION_LABEL = "RESULT_CUT_FILE_VERSION";
        public const double RESULT_CUT_FILE_VERSION = 1.002;

        /// <summary>
        /// Creates a fresh document for an inset cut file. For writing it stamps the cut file
        /// version and a writer version entry. For reading it returns a bare document, and
        /// ReadInsetCuts reads the version from it after beginLoad.
        /// </summary>
        SerialHierarchicalDocumentWithMetadata open_cut_entities_data(Results.AnalysisMethod method, bool read = false)
        {
            SerialHierarchicalDocumentWithMetadata doc = new SerialHierarchicalDocumentWithMetadata();
            if (!read)
            {
                doc.addVersionMetadata(RESULT_CUT_FILE_VERSION_LABEL, RESULT_CUT_FILE_VERSION, "F3");
                doc.addVersionMetadata("EYESHOT_FILE_WRITER_VERSION_LABEL", 
                    1.005, "F3");
            }
            return doc;
        }

        /// <summary>
        /// Sets a count for each enabled method from the first token of the all-min file's num
        /// surfaces section. A file that cannot be opened, an absent section or an empty token list
        /// leaves that method at 0. It opens and closes the reader, so it runs before the main read
        /// reopens it.
        /// </summary>
        public void ReadNumAllSurfaces(out Dictionary<Results.AnalysisMethod, int> num_surfaces)
        {
            num_surfaces = new Dictionary<Results.AnalysisMethod, int>();
            foreach (var method in get_methods())
            {
                num_surfaces[method] = 0;
                BinIdxReader reader = open_all_min_reader(method);
                if (reader != null)
                {
                    if (reader.GetSectionTokens("num surfaces", out List<string> tokens)
                        && tokens.Count >= 1)
                    {
                        num_surfaces[method] = Convert.ToInt32(tokens[0]);
                    }
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Same as ReadNumAllSurfaces, but reads the num altered surfaces section of the same
        /// all-min file.
        /// </summary>
        public void ReadNumAltSurfaces(out Dictionary<Results.AnalysisMethod, int> num_surfaces)
        {
            num_surfaces = new Dictionary<Results.AnalysisMethod, int>();
            foreach (var method in get_methods())
            {
                num_surfaces[method] = 0;
                BinIdxReader reader = open_all_min_reader(method);
                if (reader != null)
                {
                    if (reader.GetSectionTokens("num altered surfaces", out List<string> tokens) 
                        && tokens.Count >= 1)
                    {
                        num_surfaces[method] = Convert.ToInt32(tokens[0]);
                    }
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Counts, per method, the global-minimum sections whose name contains q followed by a
        /// digit and whose tokens include one containing userid. ReadUserDefinedSurfaces uses these
        /// counts for progress.
        /// </summary>
        public void ReadNumUserSurfaces(out Dictionary<Results.AnalysisMethod, int> num_surfaces)
        {
            num_surfaces = new Dictionary<Results.AnalysisMethod, int>();
            foreach (var method in get_methods())
            {
                num_surfaces[method] = 0;
                BinIdxReader reader = open_global_min_reader(method);
                if (reader != null)
                {
                    // get the sections
                    reader.GetSections(out List<string> sections);
                    // for each section check if the token of the section has a surface id that matches our section id
                    foreach (var section in sections)
                    {
                        // get the id from the section name (format q%d) and check the token in the section to see 
                        // if the query_id matches
                        if (Regex.IsMatch(section, @"q\d"))
                        {
                            // The userid check is a substring match against every token of the
                            // section, not an exact token comparison.
                            reader.GetSectionTokens(section, out List<string> tokens);
                            if (tokens.Where(s => s.Contains("userid")).Count() > 0)
                            {
                                num_surfaces[method] += 1;
                            }
                        }
                    }
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// Same counting as ReadNumUserSurfaces, with autoquery in place of userid.
        /// </summary>
        public void ReadNumAutoQuerySurfaces(out Dictionary<Results.AnalysisMethod, int> num_surfaces)
        {
            num_surfaces = new Dictionary<Results.AnalysisMethod, int>();
            foreach (var method in get_methods())
            {
                num_surfaces[method] = 0;
                BinIdxReader reader = open_global_min_reader(method);
                if (reader != null)
                {
                    // get the sections
                    reader.GetSections(out List<string> sections);
                    // for each section check if the token of the section has a surface id that matches our section id
                    foreach (var section in sections)
                    {
                        // get the id from the section name (format q%d) and check the token in the section to see 
                        // if the query_id matches
                        if (Regex.IsMatch(section, @"q\d"))
                        {
                            reader.GetSectionTokens(section, out List<string> tokens);
                            if (tokens.Where(s => s.Contains("autoquery")).Count() > 0)
                            {
                                num_surfaces[method] += 1;
                            }
                        }
                    }
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Detailed per-method error lines from the last ReadGlobalMinimums, cleared at its start
        /// and by clearResults; ResultsErrorMessage holds only the short summary.
        /// </summary>
        public List<string> results_error_extended_message = new List<string>();
        /// <summary>
        /// Reads the global-minimum file of each enabled method. Each failure is recorded as a
        /// detailed line and as the method's name in a comma-separated list. ResultsErrorMessage is
        /// then set from that list, or to empty when nothing failed, and listeners are notified.
        /// Entries stored earlier for a method are not removed when its read fails.
        /// </summary>
        public void ReadGlobalMinimums()
        {
            results_error_extended_message.Clear();
            string string_error_list = "";
            foreach (var method in get_methods())
            {
                BinIdxReader reader = open_global_min_reader(method);
                if (reader != null)
                {
                    string error_result;
                    int n_mmso = 0;
                    // The min fs section holds two tokens per global minimum, so the entry count
                    // is half the token count, rounded down; six tokens give three entries.
                    if (reader.GetSectionTokens("min fs", out List<string> minFSTokens))
                    {
                        n_mmso = (int)(minFSTokens.Count / 2);
                    }
                    // An absent or empty min fs section counts as a failure for this method. The
                    // reader is closed here because the other branch closes it only after its
                    // loop.
                    if (n_mmso == 0)
                    {
                        if (string_error_list.Count() > 0)
                            string_error_list += ", ";
                        string_error_list += Results.SL_ANALYSIS_METHODS[(int)method];
                        string error_message = "Could not find global minimum result for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis";
                        reader.Close();
                        results_error_extended_message.Add(error_message);
                    }
                    else
                    {
                        List<SurfaceResults> surface_results_mmo = new List<SurfaceResults>();
                        for (int i_mmo = 0; i_mmo < n_mmso; i_mmo++)
                        {
                            SurfaceResults surface_results_method = new SurfaceResults();
                            // Each entry's mmo_index is twice its position, matching the two-token
                            // stride: entries 0, 1, 2 get 0, 2, 4.
                            surface_results_method.mmo_index = i_mmo * 2;
                            var result_read = surface_results_method.read_results_globalmin(reader, Project.GeomGraph.GlobalOffset, out error_result);
                            // The entry is appended before its read result is checked, so a failed
                            // entry still occupies its position in the list.
                            surface_results_mmo.Add(surface_results_method);
                            if (result_read)
                            {
                                if (!_globalMinResults.ContainsKey(method))
                                {
                                    _globalMinResults.Add(method, surface_results_method);
                                }
                                // A result left from an earlier read is replaced; within this read
                                // the lowest FS is kept.
                                else if (!surface_results_mmo.Contains(_globalMinResults[method]) ||
                                    surface_results_method.fos < _globalMinResults[method].fos)
                                {
                                    _globalMinResults[method] = surface_results_method;
                                }
                                // After each successful read, summary statistics are recomputed on
                                // whichever entry is now the method's representative.
                                _globalMinResults[method].ReComputeSummaryStats();

                                // The list stored here is the same object later entries are
                                // appended to, so after the loop it holds all of this method's
                                // entries.
                                if (!_globalMinResultsMM.ContainsKey(method))
                                {
                                    _globalMinResultsMM.Add(method, surface_results_mmo);
                                }
                                else
                                {
                                    _globalMinResultsMM[method] = surface_results_mmo;
                                }
                            }
                            else
                            {
                                // Each failing entry adds the method name to the summary list, so
                                // a method can appear more than once.
                                if (string_error_list.Count() > 0)
                                    string_error_list += ", ";
                                string_error_list += Results.SL_ANALYSIS_METHODS[(int)method];
                                string error_message = "Error reading " + Results.SL_ANALYSIS_METHODS[(int)method] + " results file: " + error_result;
                                results_error_extended_message.Add(error_message);
                            }
                        }
                        reader.Close();
                    }
                }
                else
                {
                    if (string_error_list.Count() > 0)
                        string_error_list += ", ";
                    string_error_list += Results.SL_ANALYSIS_METHODS[(int)method];
                    var error_message = "Could not find or open global minimum results file for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis";
                    results_error_extended_message.Add(error_message);
                }
            }
            // Example: with two failing methods A and B the message reads "Error reading A, B
            // global minimums", where A and B are names from SL_ANALYSIS_METHODS.
            ResultsErrorMessage = "";
            if (string_error_list.Count() > 0)
            {
                ResultsErrorMessage = "Error reading " + string_error_list + " global minimums";
            }
            NotifyResultsChange();
        }

        /// <summary>
        /// Background-worker handler that rebuilds AllSurfaceMinResults from the prob sections of
        /// each method's all-min file. For each sample number it keeps only the query with the
        /// lowest factor of safety. Progress is reported only when the sender is an
        /// RFCBackgroundWorker; otherwise worker is null and the read runs without reports.
        /// </summary>
        public void ReadOverallSlopeData(object sender, DoWorkEventArgs args)
        {
            RFCBackgroundWorker worker = sender as RFCBackgroundWorker; // Get the supplied worker
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Restart();

            List<Results.AnalysisMethod> methods = new List<Results.AnalysisMethod>();
            methods = get_methods();
            int n_method = methods.Count;

            // Every method gets the same sample count from the stats settings. It is used only in
            // the fallback query count below.
            Dictionary<Results.AnalysisMethod, int> num_samples = new Dictionary<Results.AnalysisMethod, int>();
            foreach (var method in methods)
            {
                num_samples.Add(method, Project.StatsSetting.num_samples);
            }

            int num_steps = 0;
            _allSurfaceMinResults.Clear();
            foreach (var method in methods)
            {
                BinIdxReader reader = open_all_min_reader(method);
                if (reader != null)
                {
                    // When get_max_query_id returns -1, the query count is estimated as methods ×
                    // samples × 3. With 2 methods and 100 samples that is 600 prob sections to
                    // try, and only those that read successfully are used.
                    string error_result;
                    // get the number of queries in the file
                    var n_queries = SurfaceResults.get_max_query_id(reader);
                    // older version of the results file didn't necessarily have the max query id
                    if (n_queries == -1)
                        n_queries = n_method * num_samples[method] * 3;

                    // report progress
                    if (worker != null)
                    {
                        var log = "Reading query 1 of " + n_queries.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                        // Percent is num_steps over the query count, and never below 1.
                        var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)n_queries)));
                        worker.ReportProgress(percent, log);
                    }

                    AllResults all_results_method = new AllResults();
                    SurfaceResults overall_best_result = null;
                    // Two maps keyed by sample number: the best result so far, and the prob index
                    // it came from, which is passed to AddResult with the result.
                    Dictionary<int, int> overall_best_result_index = new Dictionary<int, int>();
                    Dictionary<int, SurfaceResults> overall_hashed_results = new Dictionary<int, SurfaceResults>();
                    for (int i_query = 0; i_query < n_queries; i_query++)
                    {
                        string query_name = string.Format("prob{0}", i_query);
                        SurfaceResults results = new SurfaceResults();
                        // Starting fos at double.MaxValue means a result whose read leaves fos
                        // unset loses to any real value for the same sample.
                        results.fos = double.MaxValue;
                        // Only the outline is built here; ReadSurfaceResultMinData later rereads
                        // one surface with build_outline_only false for full detail.
                        results.build_outline_only = true;
                        bool result_read = SurfaceResults.read_results_overall_prob(results, reader,
                            Project.GeomGraph.GlobalOffset, query_name, out error_result);
                        // Only successfully read queries count. The first query for a sample is
                        // kept, and a later one replaces it only with a strictly lower factor of
                        // safety, so ties keep the earlier query.
                        if (result_read)
                        {
                            // if this is the first time we've came across this guess
                            if (!overall_hashed_results.TryGetValue(results.sample_num, out overall_best_result))
                            {
                                overall_hashed_results[results.sample_num] = results;
                                overall_best_result_index[results.sample_num] = i_query;
                            }
                            // otherwise, if it's better than what we have, save it for later
                            else if (results.fos < overall_hashed_results[results.sample_num].fos)
                            {
                                overall_hashed_results[results.sample_num] = results;
                                overall_best_result_index[results.sample_num] = i_query;
                            }
                            // The stopwatch limits progress reports to at most one per 100 ms.
                            if (worker != null && stopwatch.ElapsedMilliseconds > 100)
                            {
                                var log = "Reading query " + i_query.ToString() + " of " + n_queries.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                                var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)n_queries)));
                                worker.ReportProgress(percent, log);
                                stopwatch.Restart();
                                num_steps++;
                            }
                        }
                    }

                    // for each result, find the minimum prob outline by the sample number, then add it
                    foreach (var result in overall_hashed_results.Values)
                    {
                        // Each kept result becomes one outline whose id and name come from its
                        // sample number; sample 7 gives id 7 and name Sample 7.
                        string surf_name = "Sample "+result.sample_num.ToString();
                        all_results_method.AddResult(result.sample_num, surf_name, result.outline, result.fos,
                            result.RotationCenter, result.surf_metrics, result.search_iter_num, result.sample_num, overall_best_result_index[result.sample_num]);
                    }

                    // order
                    all_results_method.OrderResultsFOSAscending();

                    // set them
                    if (!_allSurfaceMinResults.ContainsKey(method))
                    {
                        _allSurfaceMinResults.Add(method, all_results_method);
                    }
                    else
                    {
                        _allSurfaceMinResults[method] = all_results_method;
                    }
                    reader.Close();
                    // Statistics are recomputed through the dictionary after the reader is closed,
                    // so they describe the stored, sorted set.
                    _allSurfaceMinResults[method].ReComputeSummaryStats();
                }
            }
            // report 100 at the end
            if (worker != null)
            {
                // Final 100 percent report once all methods are processed, even if some files
                // could not be opened.
                worker.ReportProgress(100);
            }
        }

        /// <summary>
        /// Background-worker handler for the normal mode. It clears AllSurfaceMinResults and
        /// refills it from numbered surfaces 1..n of each method's all-min file, reading outlines
        /// only, then sorts each method's set and recomputes its statistics.
        /// </summary>
        public void ReadAllSurfacesMinData(object sender, DoWorkEventArgs args)
        {
            RFCBackgroundWorker worker = sender as RFCBackgroundWorker; // Get the supplied worker
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Restart();

            List<Results.AnalysisMethod> methods = new List<Results.AnalysisMethod>();
            methods = get_methods();
            // The counts come from a separate pass over the same files. Summed across methods,
            // they give the progress denominator.
            ReadNumAllSurfaces(out Dictionary<Results.AnalysisMethod, int> num_surfaces);

            int num_surfaces_tot = 0;
            foreach (var method in methods)
            {
                num_surfaces_tot += num_surfaces[method];
            }

            int num_steps = 0;
            _allSurfaceMinResults.Clear();
            foreach (var method in methods)
            {
                BinIdxReader reader = open_all_min_reader(method);
                if (reader != null)
                {
                    string error_result;
                    var n_surf = num_surfaces[method];

                    // report progress
                    if (worker != null)
                    {
                        var log = "Reading surface 1 of " + n_surf.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                        // Progress spans all methods: with two methods of 50 surfaces each the
                        // total is 100, so the first report for the second method shows 50
                        // percent.
                        var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)num_surfaces_tot)));
                        worker.ReportProgress(percent, log);
                    }

                    AllResults all_results_method = new AllResults();
                    // Surface ids are 1-based. A surface that fails to read is skipped, which
                    // leaves a gap in the ids, but it still counts toward progress.
                    for (int i_surf = 1; i_surf <= n_surf; i_surf++)
                    {
                        SurfaceResults results = new SurfaceResults();
                        results.build_outline_only = true;
                        if (results.read_results_min(reader, Project.GeomGraph.GlobalOffset, i_surf, out error_result))
                        {
                            all_results_method.AddResult(i_surf, results.surfname, results.outline, results.fos,
                                results.RotationCenter, results.surf_metrics, results.search_iter_num);
                        }

                        if (worker != null && stopwatch.ElapsedMilliseconds > 100)
                        {
                            var log = "Reading surface " + i_surf.ToString() + " of " + n_surf.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                            var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)num_surfaces_tot)));
                            worker.ReportProgress(percent, log);
                            stopwatch.Restart();
                        }
                        // num_steps advances for every surface attempted, read or not, so
                        // percentages stay tied to the counts.
                        num_steps++;
                    }

                    // order
                    all_results_method.OrderResultsFOSAscending();

                    // set them
                    if (!_allSurfaceMinResults.ContainsKey(method))
                    {
                        _allSurfaceMinResults.Add(method, all_results_method);
                    }
                    else
                    {
                        _allSurfaceMinResults[method] = all_results_method;
                    }
                    reader.Close();
                    _allSurfaceMinResults[method].ReComputeSummaryStats();
                }
            }
            // report 100 at the end
            if (worker != null)
            {
                worker.ReportProgress(100);
            }
        }

        /// <summary>
        /// Adds altered surfaces to AllSurfaceMinResults without clearing it, so running it after
        /// ReadAllSurfacesMinData appends to each method's set. A method with no existing entry
        /// gets a new one.
        /// </summary>
        public void ReadAltSurfacesMinData(object sender, DoWorkEventArgs args)
        {
            RFCBackgroundWorker worker = sender as RFCBackgroundWorker; // Get the supplied worker
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Restart();

            List<Results.AnalysisMethod> methods = new List<Results.AnalysisMethod>();
            methods = get_methods();
            ReadNumAltSurfaces(out Dictionary<Results.AnalysisMethod, int> num_surfaces);

            int num_surfaces_tot = 0;
            foreach (var method in methods)
            {
                num_surfaces_tot += num_surfaces[method];
            }

            int num_steps = 0;
            foreach (var method in methods)
            {
                BinIdxReader reader = open_all_min_reader(method);
                if (reader != null)
                {
                    string error_result;
                    var n_surf = num_surfaces[method];

                    // report progress
                    if (worker != null)
                    {
                        var log = "Reading altered surface 1 of " + n_surf.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                        var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)num_surfaces_tot)));
                        worker.ReportProgress(percent, log);
                    }

                    AllResults all_results_method = new AllResults();
                    for (int i_surf = 1; i_surf <= n_surf; i_surf++)
                    {
                        SurfaceResults results = new SurfaceResults();
                        results.build_outline_only = true;
                        // The trailing true asks read_results_min for the altered form of surface
                        // i_surf, and AddResultAltered stores it.
                        if (results.read_results_min(reader, Project.GeomGraph.GlobalOffset, i_surf, out error_result, true))
                        {
                            all_results_method.AddResultAltered(i_surf, results.surfname, results.outline, results.fos,
                                results.RotationCenter, results.surf_metrics, results.search_iter_num);
                        }

                        if (worker != null && stopwatch.ElapsedMilliseconds > 100)
                        {
                            var log = "Reading surface " + i_surf.ToString() + " of " + n_surf.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                            var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)num_surfaces_tot)));
                            worker.ReportProgress(percent, log);
                            stopwatch.Restart();
                        }
                        num_steps++;
                    }
                    //add result 
                    if (!_allSurfaceMinResults.ContainsKey(method))
                    {
                        _allSurfaceMinResults.Add(method, all_results_method);
                    }
                    else
                    {
                        // AddRange merges into the existing set, which is then re-sorted by factor
                        // of safety as a whole.
                        _allSurfaceMinResults[method].AddRange(all_results_method);
                    }

                    // order
                    _allSurfaceMinResults[method].OrderResultsFOSAscending();

                    reader.Close();
                    _allSurfaceMinResults[method].ReComputeSummaryStats();
                }
            }
            // report 100 at the end
            if (worker != null)
            {
                worker.ReportProgress(100);
            }
        }

        /// <summary>
        /// Background-worker handler that clears AllSurfaceMinResults and refills it with the
        /// user-defined surfaces in each method's global-minimum file. These are the sections named
        /// like q12 that have a token containing userid.
        /// </summary>
        public void ReadUserDefinedSurfaces(object sender, DoWorkEventArgs args)
        {
            RFCBackgroundWorker worker = sender as RFCBackgroundWorker; // Get the supplied worker
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Restart();

            List<Results.AnalysisMethod> methods = new List<Results.AnalysisMethod>();
            methods = get_methods();
            ReadNumUserSurfaces(out Dictionary<Results.AnalysisMethod, int> num_surfaces);

            int num_surfaces_tot = 0;
            foreach (var method in methods)
            {
                num_surfaces_tot += num_surfaces[method];
            }

            int num_steps = 0;
            _allSurfaceMinResults.Clear();
            foreach (var method in methods)
            {
                int curr_surf = 1;
                BinIdxReader reader = open_global_min_reader(method);
                if (reader != null)
                {
                    var n_surf = num_surfaces[method];
                    // report progress
                    if (worker != null)
                    {
                        var log = "Reading surface 1 of " + n_surf.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                        var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)num_surfaces_tot)));
                        worker.ReportProgress(percent, log);
                    }
                    AllResults all_results_method = new AllResults();

                    // get the sections
                    reader.GetSections(out List<string> sections);
                    // for each section check if the token of the section has a surface id that matches our section id
                    foreach (var section in sections)
                    {
                        // get the id from the section name (format q%d) and check the token in the section to see 
                        // if the query_id matches
                        if (Regex.IsMatch(section, @"q\d"))
                        {
                            // The query id is the section name after its first character, so q12
                            // gives 12; it becomes the outline id.
                            int query_id = Convert.ToInt32(section.Substring(1));
                            reader.GetSectionTokens(section, out List<string> tokens);
                            if (tokens.Where(s => s.Contains("userid")).Count() > 0)
                            {
                                SurfaceResults results = new SurfaceResults();
                                // Unlike the autoquery read, build_outline_only is not set here,
                                // and the outline is taken through get_surface_outline with an
                                // empty argument.
                                if (results.read_global_min_from_section(reader, Project.GeomGraph.GlobalOffset,
                                    section, out string error_result))
                                {
                                    all_results_method.AddResultUserDefined(query_id, results.surfname, results.userID,
                                        results.get_surface_outline(""), results.fos, results.RotationCenter,results.isOptimized,results.surf_metrics, results.search_iter_num);
                                }

                                if (worker != null && stopwatch.ElapsedMilliseconds > 100)
                                {
                                    var log = "Reading surface " + curr_surf.ToString() + " of " + n_surf.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                                    var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)num_surfaces_tot)));
                                    worker.ReportProgress(percent, log);
                                    stopwatch.Restart();
                                }
                                // curr_surf numbers only the matching sections for the progress
                                // text; num_steps feeds the percentage across methods.
                                curr_surf++;
                                num_steps++;
                            }
                        }
                    }
                    // order
                    all_results_method.OrderResultsFOSAscending();

                    // set them
                    if (!_allSurfaceMinResults.ContainsKey(method))
                    {
                        _allSurfaceMinResults.Add(method, all_results_method);
                    }
                    else
                    {
                        _allSurfaceMinResults[method] = all_results_method;
                    }
                    reader.Close();
                    _allSurfaceMinResults[method].ReComputeSummaryStats();
                }
            }
        }
        // files read when query file generated
        public void ReadAutoQuerySurfaces(object sender, DoWorkEventArgs args)
        {
            // Handler run when a query file is generated. It adds autoquery surfaces from each
            // method's global-minimum file into the method's existing AllSurfaceMinResults set
            // instead of clearing it.
            RFCBackgroundWorker worker = sender as RFCBackgroundWorker; // Get the supplied worker
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Restart();

            List<Results.AnalysisMethod> methods = new List<Results.AnalysisMethod>();
            methods = get_methods();
            ReadNumAutoQuerySurfaces(out Dictionary<Results.AnalysisMethod, int> num_surfaces);

            int num_surfaces_tot = 0;
            foreach (var method in methods)
            {
                num_surfaces_tot += num_surfaces[method];
            }

            int num_steps = 0;
            foreach (var method in methods)
            {
                int curr_surf = 1;
                BinIdxReader reader = open_global_min_reader(method);
                // The total count is checked rather than the per-method one, so nothing is read
                // for any method when no method has autoquery sections.
                if (reader != null && num_surfaces_tot > 0)
                {
                    var n_surf = num_surfaces[method];
                    // report progress
                    if (worker != null)
                    {
                        var log = "Reading Miscellaneous Surface 1 of " + n_surf.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                        var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)num_surfaces_tot)));
                        worker.ReportProgress(percent, log);
                    }
                    AllResults all_results_method = new AllResults();
                    // The existing AllResults object is reused, so new surfaces are added to it in
                    // place; storing it back below assigns the same object.
                    if (_allSurfaceMinResults.ContainsKey(method))
                        all_results_method = _allSurfaceMinResults[method];

                    // get the sections
                    reader.GetSections(out List<string> sections);
                    // for each section check if the token of the section has a surface id that matches our section id
                    foreach (var section in sections)
                    {
                        // get the id from the section name (format q%d) and check the token in the section to see 
                        // if the query_id matches
                        if (Regex.IsMatch(section, @"q\d"))
                        {
                            int query_id = Convert.ToInt32(section.Substring(1));
                            reader.GetSectionTokens(section, out List<string> tokens);
                            if (tokens.Where(s => s.Contains("autoquery")).Count() > 0)
                            {
                                SurfaceResults results = new SurfaceResults();
                                results.build_outline_only = true;
                                // Only a section that reads and has a positive factor of safety is
                                // added; a zero or negative value is skipped.
                                if (results.read_global_min_from_section(reader, Project.GeomGraph.GlobalOffset,
                                    section, out string error_result)
                                    && results.fos > 0) //make sure this was actually generated
                                {
                                    all_results_method.AddResultAutoQuery(query_id, results.surfname, results.userID,
                                        results.get_surface_outline(""), results.fos, results.RotationCenter, results.isOptimized, results.surf_metrics, results.search_iter_num);
                                }

                                if (worker != null && stopwatch.ElapsedMilliseconds > 100)
                                {
                                    var log = "Reading Miscellaneous Surface " + curr_surf.ToString() + " of " + n_surf.ToString() + " for " + Results.SL_ANALYSIS_METHODS[(int)method] + " analysis method";
                                    var percent = Math.Max(1, (int)(100.0 * ((double)num_steps / (double)num_surfaces_tot)));
                                    worker.ReportProgress(percent, log);
                                    stopwatch.Restart();
                                }
                                curr_surf++;
                                num_steps++;
                            }
                        }
                    }
                    // order
                    all_results_method.OrderResultsFOSAscending();

                    // set them
                    if (!_allSurfaceMinResults.ContainsKey(method))
                    {
                        _allSurfaceMinResults.Add(method, all_results_method);
                    }
                    else
                    {
                        _allSurfaceMinResults[method] = all_results_method;
                    }
                    reader.Close();
                    _allSurfaceMinResults[method].ReComputeSummaryStats();
                }
            }
        }

        /// <summary>
        /// Looks up one surface by query id and a userID substring in the method's global-minimum
        /// file. Returns true only when a section for that id exists, one of its tokens contains
        /// userID, and the section reads. results stays null when no section matches.
        /// </summary>
        public bool ReadQuerySurfacesFromID(int id, string userID, Results.AnalysisMethod method,
            out SurfaceResults results)
        {
            results = null;
            bool success = false;
            // read the surfaces
            BinIdxReader reader = open_global_min_reader(method);
            if (reader != null)
            {
                // get the sections
                reader.GetSections(out List<string> sections);
                // for each section check if the token of the section has a surface id that matches our section id
                foreach (var section in sections)
                {
                    // get the id from the section name (format q%d) and check the token in the section to see 
                    // if the query_id matches
                    if (Regex.IsMatch(section, @"q\d"))
                    {
                        int query_id = Convert.ToInt32(section.Substring(1));
                        // if it's the same query that we're looking up, read it
                        if (id == query_id)
                        {
                            reader.GetSectionTokens(section, out List<string> tokens);
                            // Any token containing userID as a substring is enough for a match.
                            if (tokens.Where(s => s.Contains(userID)).Count() > 0)
                            {
                                results = new SurfaceResults();
                                success = results.read_global_min_from_section(reader, Project.GeomGraph.GlobalOffset,
                                    section, out string error_result);
                            }
                        }
                    }
                        
                }
                reader.Close();
            }
            return success;
        }

        /// <summary>
        /// Reads full detail for one surface from the all-min file into a new SurfaceResults and
        /// returns whether the read succeeded. In overall-slope mode surf_id is an outline id that
        /// is first mapped to its query id. Otherwise it is the surface number, and altered selects
        /// the altered form.
        /// </summary>
        public bool ReadSurfaceResultMinData(int surf_id, Results.AnalysisMethod method, out SurfaceResults results,
            bool altered = false)
        {
            results = null;
            bool success = false;
            // The enabled-method count is passed to the overall read only.
            int n_method = get_num_methods();
            // read the surfaces
            BinIdxReader reader = open_all_min_reader(method);
            if (reader != null)
            {
                results = new SurfaceResults();
                results.build_outline_only = false;
                if (Project.StatsSetting.IsOverallSlope())
                {
                    // This indexer requires AllSurfaceMinResults to hold the method, so
                    // ReadOverallSlopeData must run first; otherwise it throws
                    // KeyNotFoundException. When no outline has the id, surf_id is passed on
                    // unchanged.
                    var orderby_fos_outlines = _allSurfaceMinResults[method].SurfaceOutlines.FindAll(s => s.ID == surf_id);
                    if (orderby_fos_outlines!=null && orderby_fos_outlines.Count > 0)
                    {
                        // get the query id from the outline id
                        surf_id = orderby_fos_outlines[0].QueryID;
                    }
                    success = results.read_overall_results_min(reader, Project.GeomGraph.GlobalOffset,
                        surf_id, n_method, out string error_result);
                }
                else
                {
                    // Normal mode reads surface surf_id directly, in its altered form when altered
                    // is true.
                    success = results.read_results_min(reader, Project.GeomGraph.GlobalOffset,
                        surf_id, out string error_result, altered);
                }
                // The reader is closed whether or not the read succeeded, and results is non-null
                // whenever the reader opened.
                reader.Close();
            }
            return success;
        }

        /// <summary>
        /// Adds max data from the all-max file to an existing SurfaceResults. Returns false with an
        /// empty message when results is null. It also returns false, with an explanatory message,
        /// when the file cannot be opened or has no section for the surface.
        /// </summary>
        public bool ReadSurfaceResultMaxData(int surf_id, Results.AnalysisMethod method, 
            SurfaceResults results, out string str_error, bool altered = false)
        {
            str_error = "";
            if (results == null)
            {
                return false;
            }

            bool success = false;
            // read the surfaces
            BinIdxReader reader = open_all_max_reader(method);
            if (reader != null)
            {
                // Section names are the plain surface id, or alt followed by it for altered
                // surfaces: surface 12 is looked up as 12 or alt12.
                var surf_id_token = Convert.ToString(surf_id);
                if (altered)
                    surf_id_token = "alt" + Convert.ToString(surf_id);
                if (!reader.HasSection(surf_id_token))
                {
                    success = false;
                    str_error = "Max data not output for this outline. Try Recomputing with max data enabled in project settings results.";
                }
                else
                {
                    results.build_outline_only = false;
                    // build_outline_only is turned off on the caller's object before the max read
                    // fills it.
                    success = results.read_results_max(reader, Project.GeomGraph.GlobalOffset,
                        surf_id, out str_error, altered);
                    reader.Close();
                }
            }
            else
            {
                str_error = "Max data file not found. Try Recomputing with max data enabled in project settings results.";
            }
            return success;
        }

        /// <summary>
        /// Empties only the safety map cache; the other result caches are left as they are.
        /// </summary>
        public void ClearSafetyMapData()
        {
            _safetyMap.Clear();
        }

        /// <summary>
        /// Reads a safety map for each enabled method from its misc file. Methods that read
        /// successfully are stored even if another fails. log gets a single message if any method's
        /// file cannot be opened or read, and stays null otherwise.
        /// </summary>
        public void ReadSafetyMapData(out string log)
        {
            log = null;
            var error = false;
            foreach (var method in get_methods())
            {
                BinIdxReader reader = open_misc_reader(method);
                if (reader != null)
                {
                    SafetyMapResults safetyMap = new SafetyMapResults();
                    if (safetyMap.read_data(reader))
                    {
                        // Indexer assignment replaces an earlier map for the method or adds a new
                        // one.
                        _safetyMap[method] = safetyMap;
                    }
                    else
                    {
                        error = true;
                    }
                    reader.Close();
                }
                else
                {
                    error = true;
                }
            }
            if (error)
            {
                log = "Could not load safety map results file. Recompute the model and try again";
            }
        }

        /// <summary>
        /// Reads factor-of-safety voxel grids per method, then a pore pressure grid stored under
        /// AnalysisMethod.ALL. Returns false and sets log if any method failed, or if the ALL file
        /// opened but its geometry could not be read. An ALL file that cannot be opened does not by
        /// itself count as an error.
        /// </summary>
        public bool ReadVoxelGridResults(out string log)
        {
            log = null;
            var error = false;
            foreach (var method in get_methods())
            {
                BinIdxReader reader = open_misc_reader(method);
                if (reader != null)
                {
                    VoxelGridResults voxelGrid = new VoxelGridResults();
                    // Values are read only after the grid geometry loads; a geometry failure
                    // records an error and stores nothing for the method.
                    if (voxelGrid.read_geometry_info(reader))
                    {
                        voxelGrid.read_fos(reader);
                        if (!_voxelGrid.ContainsKey(method))
                        {
                            _voxelGrid.Add(method, voxelGrid);
                        }
                        else
                        {
                            _voxelGrid[method] = voxelGrid;
                        }
                        _voxelGrid[method].ReComputeSummaryStats();
                    }
                    else
                    {
                        error = true;
                    }
                    reader.Close();
                }
                else
                {
                    error = true;
                }
            }
            { // always read pwp
                // The ALL entry is read whichever methods are enabled, so it is present even when
                // no method is selected.
                var method = Results.AnalysisMethod.ALL;
                BinIdxReader reader = open_misc_reader(method);
                if (reader != null)
                {
                    VoxelGridResults voxelGrid = new VoxelGridResults();
                    if (voxelGrid.read_geometry_info(reader))
                    {
                        voxelGrid.read_pwp(reader);
                        if (!_voxelGrid.ContainsKey(method))
                        {
                            _voxelGrid.Add(method, voxelGrid);
                        }
                        else
                        {
                            _voxelGrid[method] = voxelGrid;
                        }
                        _voxelGrid[method].ReComputeSummaryStats();
                    }
                    else
                    {
                        error = true;
                    }
                    reader.Close();
                }
                // error also carries failures from the per-method loop, so one failed method makes
                // the call return false even when the ALL grid loaded.
                if (error) {
                    log = "Could not load voxel grid results file. Recompute the model and try again";
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Reads search grid centre results for each enabled method. Only a file that cannot be
        /// opened sets log. A file that opens but fails read_grid_search_centers_fos is closed and
        /// leaves the previous entry in place.
        /// </summary>
        public void ReadSearchGridResults(out string log)
        {
            log = null;
            var error = false;
            foreach (var method in get_methods())
            {
                BinIdxReader reader = open_misc_reader(method);
                if (reader != null)
                {
                    var searchGrid = new SearchGridResults();
                    if (searchGrid.read_grid_search_centers_fos(reader))
                    {
                        if (!_searchGridResults.ContainsKey(method))
                        {
                            _searchGridResults.Add(method, searchGrid);
                        }
                        else
                        {
                            _searchGridResults[method] = searchGrid;
                        }
                        _searchGridResults[method].RecomputeSummaryStats();
                    }
                    reader.Close();
                }
                else
                {
                    error = true;
                }
            }

            if (error)
            {
                log = "Could not load search grid results file. Recompute the model and try again";
            }
        }

        /// <summary>
        /// Does nothing, and leaves log null, when the geometry graph has no SlideBoltGeometryNode.
        /// Otherwise it replaces bolt_results with a new object, reads force diagrams shifted by
        /// offset, and attaches them to the geometry graph.
        /// </summary>
        public void ReadBoltResults(devDept.Geometry.Vector3D offset, out string log)
        {
            log = null;
            if (!Project.GeomGraph.Nodes.Any(x => x is SlideBoltGeometryNode))
                return;

            BinIdxReader reader = open_bolt_reader();
            if (reader != null)
            {
                _boltResults = new SlideBoltResults();
                _boltResults.read_bolt_force_diagrams(reader, offset);
                reader.Close();

                // The diagrams are attached after the reader is closed, so only the data already
                // in memory is used.
                _boltResults.assign_bolt_force_diagram(Project.GeomGraph);
            }
            else
            {
                // When the bolt file cannot be opened, the previous bolt_results stays in place
                // and the problem is reported through log.
                log = "Could not load support results file. Recompute the model and try again";
            }
        }

        public static string INSET_MESH_NAME = "INSET_MESH";
        /// <summary>
        /// Builds the inset cut file path from BaseFileName, a separator and the method's cut file
        /// name. An mmo_index other than -1 is appended as digits directly after the name, so index
        /// 4 adds 4 with no separator.
        /// </summary>
        string GetInsetFilepath(Results.AnalysisMethod method, int mmo_index = -1)
        {
            System.Text.StringBuilder insetfilepath = new System.Text.StringBuilder();
            if (mmo_index == -1)
            {
                insetfilepath.AppendFormat("{0}{1}{2}", 
                    StringExtension.ReplaceTrailingSpaceWithUnderscore(BaseFileName), 
                    Path.DirectorySeparatorChar, Results.INSET_CUT_NAMES[(int)method]);
            }
            else
            {
                insetfilepath.AppendFormat("{0}{1}{2}{3}",
                    StringExtension.ReplaceTrailingSpaceWithUnderscore(BaseFileName), 
                    Path.DirectorySeparatorChar, Results.INSET_CUT_NAMES[(int)method], mmo_index);
            }
            return insetfilepath.ToString();
        }

        /// <summary>
        /// Loads the stamp mesh and cut entities for a method, or for one multi-minimum index when
        /// mmo_index is not -1, from the inset cut file. Layout: a StampNode object only when the
        /// stored cut file version is above 1.0, then an Int32 count, then that many CutNode
        /// objects. Returns early with nothing changed when the data is already cached or the file
        /// is absent.
        /// </summary>
        public void ReadInsetCuts(Results.AnalysisMethod method, out string log, int mmo_index = -1)
        {
            log = null;
            // Cuts already loaded are not reread; a multi-minimum entry is looked up by its mode
            // index.
            if (mmo_index==-1 && _cutEntities.ContainsKey(method) ||
                mmo_index>-1 && _cutEntitiesMMO.ContainsKey(method) && _cutEntitiesMMO[method].ContainsKey(mmo_index))
                // aready loaded
                return;

            string insetfilepath = GetInsetFilepath(method, mmo_index);
            var doc = open_cut_entities_data(method, true);
            // An absent file sets log and caches nothing, so a later call tries the load again.
            if (!File.Exists(insetfilepath))
            {
                log = "File doesn't exist";
                return;
            }

            var root = doc.beginLoad(insetfilepath, "Root", ref log,
                System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            // A file at version 1.0 or below holds no StampNode, so the cut count is read from the
            // root directly.
            if (doc.getVersionMetadata(RESULT_CUT_FILE_VERSION_LABEL) > 1.0) // we have a stamp mesh, since it's > 1.0
            {
                var stampMesh = root.ReadObjectElement("StampNode");

                InsetMeshModal insetModel = new InsetMeshModal();
                insetModel.ReadData(doc, stampMesh, Project);

                if (mmo_index == -1)
                {
                    _stampMeshes[method] = insetModel;
                }
                else
                {
                    if (!_stampMeshesMMO.ContainsKey(method))
                        _stampMeshesMMO[method] = new Dictionary<int, InsetMeshModal>();
                    _stampMeshesMMO[method][mmo_index] = insetModel;
                }
            }

            // Cuts are gathered into a new list and stored only after all of them are read, so a
            // read that throws part-way leaves any earlier entry intact.
            List<InsetEntityData> cuts = new List<InsetEntityData>();
            var ncuts = root.ReadInt32();
            for (int i = 0; i < ncuts; i++)
            {
                var cutNode = root.ReadObjectElement("CutNode");
                InsetEntityData insetEntity = new InsetEntityData();
                insetEntity.ReadData(doc, cutNode, Project);
                cuts.Add(insetEntity);
            }

            if (mmo_index == -1)
            {
                // Add is used for the single-minimum map; the already-loaded check at the top
                // prevents a duplicate key here.
                _cutEntities.Add(method, cuts);
            }
            else
            {
                // For a multi-minimum index, the inner dictionary is created on demand and the
                // entry is set by index, overwriting any earlier one.
                if (!_cutEntitiesMMO.ContainsKey(method))
                    _cutEntitiesMMO[method] = new Dictionary<int, List<InsetEntityData>>();
                _cutEntitiesMMO[method][mmo_index] = cuts;
            }
            // endLoad runs only after every object has been read; an exception during reading
            // skips it.
            doc.endLoad();
        }
        /// <summary>
        /// Writes the inset cut file at the path ReadInsetCuts uses, replacing any existing file:
        /// StampNode first, then the cut count and one CutNode per cut, matching the above-1.0 read
        /// layout. stampMesh must not be null because WriteData is called on it; a null cuts list
        /// writes a count of zero. The caches are not updated, so data ReadInsetCuts has already
        /// cached stays in use.
        /// </summary>
        public void WriteInsetCuts(Results.AnalysisMethod method, InsetMeshModal stampMesh, 
            List<InsetEntityData> cuts, out string log, int mmo_index = -1)
        {
            string insetfilepath = GetInsetFilepath(method, mmo_index);

            SerialHierarchicalDocumentWithMetadata doc = open_cut_entities_data(method, false);
            var root = doc.beginSaveToFile(insetfilepath.ToString(), "Root", out log,
                System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
            var stampMesh_out = root.beginWriteNewObject("StampNode");

            stampMesh.WriteData(doc, stampMesh_out , Project);
            root.endWriteNewObject();

            int count = 0;
            if (cuts!=null)
                count = cuts.Count();
            root.Write(count);
            for (int i = 0; i < count; i++)
            {
                InsetEntityData cut = cuts[i];
                var cutNode = root.beginWriteNewObject("CutNode");
                cut.WriteData(doc, cutNode, Project);
                root.endWriteNewObject();
            }
            doc.endSave();
        }

        public List<ulong> getAllDataTypesForMaterial(Results.Material material)
        {
            return null;
        }
        public string DataTypeToName(Results.Material mat, ulong dataType)
        {
            return null;
        }
        /// <summary>
        /// Builds a display label for a surface result data type. Returns No Results when the
        /// method has no global minimum or its summary statistics lack the type. Otherwise it uses
        /// the enum's description and, when include_units is set and the unit name is non-empty,
        /// appends the unit in parentheses, as in Description (unit).
        /// </summary>
        public string SurfaceResultDataTypeToName(Results.AnalysisMethod method, Results.AnalysisDataType dataType,
            Units units, bool include_units)
        {
            if (!GlobalMinResults.Keys.Contains(method))
            {
                return "No Results";
            }
            if (!GlobalMinResults[method].SummaryStats.Keys.Contains(dataType))
            {
                return "No Results";
            }
            var str = EnumViewConverter.GetEnumDescription(dataType);
            if (include_units)
            {
                var unit_name = Results.getAnalysisDataTypeUnits(dataType, units);
                if (unit_name.Count()>0)
                    str = string.Format("{0} ({1})", str, Results.getAnalysisDataTypeUnits(dataType, units));
            }
            return str;
        }

        /// <summary>
        /// Data type value 0 takes the project's FOSNameOutput, so that label follows the project
        /// setting; other values index SL_VOXEL_DATA_TYPE by their integer value.
        /// </summary>
        public string VoxelGridDataTypeToName(Results.VoxelDataType voxelType)
        {
            if ((int)voxelType == 0)
                return Project.FOSNameOutput;
            return Results.SL_VOXEL_DATA_TYPE[(int)voxelType];
        }
    }
}
