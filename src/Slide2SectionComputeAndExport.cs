/*
 * Exports planar sections of a project to a multi-scenario Slide2 file, runs the compute engine on
 * it, and loads the results back into the sections. The constructor only stores the project,
 * stage, section list and export options. The export method stamps each section with the file
 * location and delegates to PlanarSectionSlideExporter. The compute method launches the engine
 * with a -manualopen argument. When the engine exits, the handler recovers the path, lists the
 * .slsc scenarios in the zip archive, and points each matching section at its result file. Static
 * helpers derive default compute paths from the project title and location, falling back to an
 * older fixed name and to locations stored on sections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Shell;
using Alphaleonis.Win32.Filesystem;
using RFC;

using File = Alphaleonis.Win32.Filesystem.File;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using Path = Alphaleonis.Win32.Filesystem.Path;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Slide3 {
    public class Slide2SectionComputeAndExport {
        /// <summary>
        /// Only stores its arguments. The export and compute methods read them later, and the
        /// entries of _lstSectionData are updated in place.
        /// </summary>
        public Slide2SectionComputeAndExport(
            SlideProject slideProject
            , Stage currentStage
            , IList<SlideSectionPlaneNodeData> lstSectionData
            , bool forCompute
            , bool exportFailureSurface
            , bool geomCleanup
            , string selectedTensionCrackID
            , string selectedSlopeLimitID
            , string selectedUserDefinedSurfaceID) {
            _slideProject = slideProject;
            _currentStage = currentStage;
            _lstSectionData = lstSectionData;
            _forCompute = forCompute;
            _exportFailureSurface = exportFailureSurface;
            _geomCleanup = geomCleanup;
            _selectedTensionCrackID = selectedTensionCrackID;
            _selectedSlopeLimitID = selectedSlopeLimitID;
            _selectedUserDefinedSurfaceID = selectedUserDefinedSurfaceID;
        }

        //Required: Project has been initialized (Pointer Filled), Project has been initialized, Project Export File Set
        //          Stage has been initialized, IList of section plane node data
        //Ensures: True/False if file was exported to SLIDE MODELLER format
        public bool CreateMultiScenarioSlideFileForExport(string savedFileName, out Dictionary<string, string> issues, out string failure_reason, IV1BCMesher mesher) {
            PlanarSectionSlideExporter _planarSlideExporter = new PlanarSectionSlideExporter(_slideProject, _currentStage, _exportFailureSurface, _geomCleanup, _selectedTensionCrackID, _selectedSlopeLimitID, _selectedUserDefinedSurfaceID, mesher);

            // Every section records the same saved file, which the default-path helpers later fall
            // back on when the project has no usable directory.
            foreach (SlideSectionPlaneNodeData sectionData in _lstSectionData)
                sectionData.Slide2FileLocation = savedFileName;

            // Issues and FailureReason are copied out after the call whether or not the export
            // succeeded.
            bool successful = _planarSlideExporter.ExportMultiScenarioFile(savedFileName, _lstSectionData);

            issues = _planarSlideExporter.Issues;
            failure_reason = _planarSlideExporter.FailureReason;
            return successful;
        }

        public bool ComputeSlideFileUsingSlideEngine(string fileName) {
            // Null when the file does not exist or the launcher returns no process. No handler is
            // attached in that case.
            Process slide_process = CreateSlideEngineProcessWithFile(fileName);
            if (slide_process == null) {
                return false;
            }
            
            // Exited is raised only when EnableRaisingEvents is true, and the handler is attached
            // before Start so that it is in place while the engine runs.
            slide_process.EnableRaisingEvents = true;
            slide_process.Exited += new EventHandler(SlideEngineProcess_Exited);            
            // Results are not read here. They are read from SlideEngineProcess_Exited after the
            // engine ends.
            return slide_process.Start();
        }



        public static bool OpenSlideWithFile(string filename) {
            string version;
            // The file name is wrapped in quotes so that a path with spaces stays one argument.
            // Success means the launcher returned a process.
            return DallatixProductLauncher.LaunchLatestDallatixApplication(DallatixProductLauncher.eApplications.SLIDE2_0, out version, "\"" + filename + "\"", true) != null;
        }

        public static bool OpenInterpretWithFile(string filename) {
            string version;
            return DallatixProductLauncher.LaunchLatestDallatixApplication(DallatixProductLauncher.eApplications.INTERPRET, out version, "\"" + filename + "\"", true) != null;
        }

        public static bool IsSlideInstalled() {
            bool is_installed = true;
            string version;

            string app_path = DallatixProductLauncher.GetLatestDallatixApplicationPath(DallatixProductLauncher.eApplications.SLIDE2_0, out version);

            // A null or empty path means not installed. Otherwise the result is whether a file
            // exists at that path.
            if (app_path == "" || app_path == null) {
                is_installed = false;
            }
            else {
                return File.Exists(app_path);
            }

            return is_installed;
        }

        public static Process CreateSlideEngineProcessWithFile(string filename) {
            Process pSlide = null;
            if (File.Exists(filename)) {
                string slide_version;
                // SlideEngineProcess_Exited strips the -manualopen prefix and the quotes set here
                // to recover the file path.
                pSlide = DallatixProductLauncher.LaunchLatestDallatixApplication(DallatixProductLauncher.eApplications.SLIDE2_COMPUTE, out slide_version, SLIDE2_MANUALOPEN_COMMAND + "\"" + filename + "\"", false);
            }

            return pSlide;
        }

        /// <summary>
        /// Example: the title "  North Pit " gives slide2_North Pit. Old naming, a new project
        /// without a location, or a blank title all give slide2_compute.
        /// </summary>
        public static string GetSlide2ComputeFolderName(Project project, bool old_naming_system = false) {            
            string name = project.Title.Trim();
            if (old_naming_system || project.IsNewNoLocation || String.IsNullOrWhiteSpace(name)) {
                return SLIDE2_OLD_COMPUTE_FOLDER_NAME;
            }
            else {
                return SLIDE2_COMPUTE_FILE_PREFIX + project.Title.Trim();
            }
        }

        public static string GetSlide2ComputeFileName(Project project, bool old_naming_system = false) {
            // Adds .slmd, so the title above gives slide2_North Pit.slmd.
            return GetSlide2ComputeFolderName(project, old_naming_system) + SLIDE2_EXTENSION;
        }

        /// <summary>
        /// Looks under a subfolder named after the title, first for the current folder name, then
        /// for the old one. As a last resort it uses the directory of the first section that has a
        /// Slide2FileLocation. Returns an empty string for a new project without a location.
        /// </summary>
        public static string GetDefaultSlide2ComputeFileContainingFolder(Project project, bool bCreateDirectory) {
            string defaultFileName = "";
            if (!project.IsNewNoLocation) {

                // Example: a project at dir\A.x titled A gives subdirectory dir\A and compute
                // folder dir\A\slide2_A.
                string subdirectory = Path.GetDirectoryName(project.Location) + "\\" + project.Title.Trim();
                if (!Directory.Exists(subdirectory) && bCreateDirectory) {
                    Directory.CreateDirectory(subdirectory);
                }

                defaultFileName = subdirectory + "\\" + GetSlide2ComputeFolderName(project);                
                // With bCreateDirectory set, the current-name folder is created and returned.
                // Without it, a missing folder leads to the fallbacks below.
                if (!Directory.Exists(defaultFileName) && bCreateDirectory) {
                    Directory.CreateDirectory(defaultFileName);
                }
                else if (!Directory.Exists(defaultFileName)) {
                    // If neither folder exists and no section has a location, this old-name path
                    // is returned even though it does not exist.
                    defaultFileName = subdirectory + "\\" + GetSlide2ComputeFolderName(project, true);
                    if(!Directory.Exists(defaultFileName)) {
                        SlideProject slideProject = project as SlideProject;
                        IList<SlideSectionPlaneNodeData> lstSectionData = slideProject.GeomGraph.Nodes.Where(i => i.Role == CAD3DGraph.SECTION_ROLE).ToList().Select(j => {
                            SlideSectionPlaneNodeData sectionData = null;
                            if (j is SectionPlaneNode) {
                                sectionData = (j as SectionPlaneNode).section_data as SlideSectionPlaneNodeData;
                            }

                            return sectionData;
                        }).ToList();

                        foreach (SlideSectionPlaneNodeData sectionData in lstSectionData) {
                            // Nodes that are not SectionPlaneNode yield null and are skipped. The
                            // first non-empty location in graph order wins.
                            if (sectionData != null && sectionData.Slide2FileLocation.Length != 0) {
                                return Path.GetDirectoryName(sectionData.Slide2FileLocation);
                            }
                        }
                    }
                }
            }

            return defaultFileName;
        }

        /// <summary>
        /// The default is the project directory plus the compute file name. Only when
        /// bCheckForFileExistence is set and that file is missing are the containing folder's
        /// current and old file names tried. The old one is returned if the current one is also
        /// missing.
        /// </summary>
        public static string GetDefaultSlide2ComputeFilePath(Project project, bool bCreateDirectory = false, bool bCheckForFileExistence = false) {
            string directory = Path.GetDirectoryName(project.Location);
            if (directory != "") {
                string path = directory + "\\" + GetSlide2ComputeFileName(project);
                if (bCheckForFileExistence && !File.Exists(path)) {
                    directory = GetDefaultSlide2ComputeFileContainingFolder(project, bCreateDirectory);
                    path = directory + "\\" + GetSlide2ComputeFileName(project);
                    if (!File.Exists(path)) {
                        path = directory + "\\" + GetSlide2ComputeFileName(project, true);
                    }
                }

                return path;                
            }
            else if (directory == string.Empty) {
                SlideProject slideProject = project as SlideProject;
                IList<SlideSectionPlaneNodeData> lstSectionData = slideProject.GeomGraph.Nodes.Where(i => i.Role == CAD3DGraph.SECTION_ROLE).ToList().Select(j => {
                    SlideSectionPlaneNodeData sectionData = null;
                    if (j is SectionPlaneNode) {
                        sectionData = (j as SectionPlaneNode).section_data as SlideSectionPlaneNodeData;
                    }

                    return sectionData;
                }).ToList();

                foreach (SlideSectionPlaneNodeData sectionData in lstSectionData) {
                    if (sectionData != null && sectionData.Slide2FileLocation.Length!=0) {
                        return sectionData.Slide2FileLocation;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// With bCreateDirectory set, the first candidate is returned unchecked and nothing is
        /// created here. Otherwise a missing folder leads to the current-then-old search under the
        /// containing folder.
        /// </summary>
        public static string GetDefaultSlide2ComputeResultsFolder(Project project, bool bCreateDirectory = false) {
            string defaultDirectory = Path.GetDirectoryName(project.Location);
            if (defaultDirectory != "") {
                string resultsFolder = defaultDirectory + "\\" + GetSlide2ComputeFolderName(project);
                if (!bCreateDirectory && !Directory.Exists(resultsFolder)) {
                    defaultDirectory = GetDefaultSlide2ComputeFileContainingFolder(project, bCreateDirectory);
                    resultsFolder = defaultDirectory + "\\" + GetSlide2ComputeFolderName(project);
                    if (!Directory.Exists(resultsFolder)) {
                        resultsFolder = defaultDirectory + "\\" + GetSlide2ComputeFolderName(project, true);
                    }
                }

                return resultsFolder;
            }

            return "";
        }

        private void SlideEngineProcess_Exited(object sender, EventArgs e) {
            Process p = (sender as Process);

            // Process.Exited is raised on a worker thread. The path is recovered from the
            // arguments built in CreateSlideEngineProcessWithFile.
            _computedFile = p.StartInfo.Arguments;
            // TrimStart removes any leading characters from the prefix's character set, not the
            // prefix as a string. It stops at the opening quote, leaving "dir\f.slmd" with its
            // quotes, which the next line removes.
            _computedFile = _computedFile.TrimStart(SLIDE2_MANUALOPEN_COMMAND.ToCharArray());
            _computedFile = _computedFile.Trim(new char[] { '\"' });


            // Invoke runs the result loading on the application's dispatcher thread and waits for
            // it to finish.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                RetrieveResultsFromComputedFile();
            }));
        }

        private void RetrieveResultsFromComputedFile() {
            // Nothing happens until an engine exit has set _computedFile.
            if (_computedFile != "") {
                foreach (SlideSectionPlaneNodeData sectionData in _lstSectionData) {
                    sectionData.Slide2FileLocation = _computedFile;
                }

                

                SetResultFileNamesToSectionDataAndRefreshResults(_lstSectionData, CreateScenarioIDDictionary(_computedFile));
            }
        }

        /// <summary>
        /// Maps each scenario ID in the computed archive to its result file name, so abc maps to
        /// abc.s01. An empty path gives null, which the refresh step treats as nothing to do.
        /// </summary>
        public static IDictionary<string, string> CreateScenarioIDDictionary(string compFile) {
            if (compFile != "") {
                string[] scenarioIDs = GetScenarioIDs(compFile);

                IDictionary<string, string> dictFileNames = new Dictionary<string, string>();
                foreach (string scenarioID in scenarioIDs) {
                    string fileName = scenarioID + ".s01";
                    // Add throws on a repeated ID, which happens when two .slsc entries in
                    // different archive folders share a file name.
                    dictFileNames.Add(scenarioID, fileName);
                }

                return dictFileNames;
            }

            return null;
        }

        private static string[] GetScenarioIDs(string computedFile) {
            IList<string> lstScenarioIDs = new List<string>();
            // The computed file is read as a zip archive. Only entries whose extension is exactly
            // .slsc, compared ordinally and case-sensitively, count as scenarios.
            using (FileStream zipToOpen = File.Open(computedFile, FileMode.Open))
            using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read, false)) {
                foreach (ZipArchiveEntry entry in archive.Entries) {
                    string id = Alphaleonis.Win32.Filesystem.Path.GetFileNameWithoutExtension(entry.Name);
                    if (Alphaleonis.Win32.Filesystem.Path.GetExtension(entry.Name) == ".slsc") {
                        lstScenarioIDs.Add(id);
                    }
                }
            }

            return lstScenarioIDs.ToArray();
        }

        private void SetResultFileNamesToSectionDataAndRefreshResults(IList<SlideSectionPlaneNodeData> lstSectionData, IDictionary<string, string> scenarioIDtoFileNameDict) {
            if (lstSectionData != null && scenarioIDtoFileNameDict != null) {
                foreach (SlideSectionPlaneNodeData sectionData in lstSectionData) {
                    // Sections whose sectionExportID matches no scenario keep their previous
                    // result file name and are not refreshed.
                    if (scenarioIDtoFileNameDict.ContainsKey(sectionData.sectionExportID)) {
                        sectionData.ResultFileName = scenarioIDtoFileNameDict[sectionData.sectionExportID];

                        // Results are looked up in the folder named after the computed file,
                        // beside it.
                        string zipFileLocation1 = Path.Combine(Path.GetDirectoryName(_computedFile), Path.GetFileNameWithoutExtension(_computedFile));
                        // Example: the computed file dir\slide2_A.slmd with result abc.s01 gives
                        // dir\slide2_A\abc.s01.
                        string zipFileLocation = zipFileLocation1 + "\\" + sectionData.ResultFileName;

                        sectionData.RefreshResults(zipFileLocation);
                    }
                }
            }
        }

        /// <summary>
        /// Empty until the engine process exits, so RetrieveResultsFromComputedFile does nothing
        /// before then.
        /// </summary>
        private string _computedFile = "";

        private SlideProject _slideProject;

        private RFC.Stage _currentStage;

        private IList<SlideSectionPlaneNodeData> _lstSectionData;

        private bool _forCompute;

        private bool _exportFailureSurface;

        private bool _geomCleanup;

        private string _selectedTensionCrackID;

        private string _selectedSlopeLimitID;

        private string _selectedUserDefinedSurfaceID;

        public static string SLIDE2_OLD_COMPUTE_FOLDER_NAME = "slide2_compute";

        public static string SLIDE2_COMPUTE_FILE_PREFIX = "slide2_";

        public static string SLIDE2_EXTENSION = ".slmd";

        public static string SLIDE2_MODELER_NAME = "Slide.exe";
        public static string SLIDE2_INTERPRET_NAME = "SlideInterpret.exe";
        public static string SLIDE2_MANUALOPEN_COMMAND = "-manualopen ";

        public static string SLIDE2_NOT_FOUND = "Slide2 could not be found on this computer. Please check that you have Slide2 installed and try again.";
        public static string SLIDE2_NOT_FOUND_TITLE = "Slide2 Not Found";
    }
}
