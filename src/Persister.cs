/*
 * Opens and saves Slide3 projects and writes the separate compute file that an analysis reads.
 * OpenProject sends archive files to FileIOV2 and everything else to the legacy reader. The legacy
 * reader may first unzip a packed file, then parses the project XML. It reads the non-geometric
 * settings, then the geometry nodes and block models, all inside a long action that runs on the
 * GUI thread. Saving goes through FileIOV2.save_overwrite. ReadNonGeometricData and
 * SaveNonGeometricData must stay mirror images: they use the same element names and the same
 * integer table for surface interpolation methods. Several read steps depend on earlier ones, for
 * example the property library must be loaded before borehole water settings are matched.
 * save_compute_file writes the binary compute data to a temporary file, then stores it and a CRC
 * as entries inside an existing archive.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Alphaleonis.Win32.Filesystem;
using RFC;
using RFC.IO;
using Slide3.IO;
using System.Diagnostics;
using System.IO;
using devDept.Eyeshot.Entities;
using File = Alphaleonis.Win32.Filesystem.File;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace Slide3
{
    /// <summary>
    /// Static load and save entry points for Slide3 projects, layered on the shared RFC persister
    /// base class.
    /// </summary>
    public class Persister : RFC.IOCore.Persister
    {
        /// <summary>
        /// Archives go to FileIOV2.load, and any other file goes to the legacy reader.
        /// skipAllEntityLoading is passed on only along the archive path, and the legacy path does
        /// not take it.
        /// </summary>
        public static SlideProject OpenProject(string location, ILongActionHandler longActionHandler, out string log, NodeReader.SupplementaryData supplementaryData = null, bool skipAllEntityLoading = false) {
            if (!Archiver.is_valid_archive(location)) {
                return _legacy_open_project(location, longActionHandler, out log, supplementaryData);
            }
            return FileIOV2.load(location, longActionHandler, out log, skipAllEntityLoading, supplementaryData);
        }

        /// <summary>
        /// Loads an Slide3 Model.
        /// </summary>
        /// <param name="orig_file_loc">Path to load file from.</param>
        /// <param name="longActionHandler">ILongActionHandler for showing progress during model load.</param>
        /// <param name="log">Parameter to return log of reading process back to caller.</param>
        /// <returns>SlideProject if load succeeds.</returns>
        [System.Obsolete]
        public static SlideProject _legacy_open_project(string orig_file_loc, ILongActionHandler longActionHandler, out string log,
            NodeReader.SupplementaryData supplementaryData = null) {
            // log stays null unless an error or warning is recorded, so callers can get a project
            // back together with a non-null log that holds warnings.
            log = null;
            SlideProject project = null;
            // The project object is created up front so the long-action handler it carries can
            // drive the progress window. It is replaced by null on any read failure.
            project = new SlideProject(orig_file_loc, false, false, longActionHandler);
            project.Title = project.getDefaultTitle();

            // A missing file returns null at once with a "no longer exists" message, and nothing
            // is extracted or parsed.
            if (File.Exists(orig_file_loc)) {
                // Initial settings
                string proj_file_loc = orig_file_loc;
                // Passing true lets a model saved next to an RS3 geometry file still find its
                // geometry; see GetGeomFileLocation for the order of the fallback.
                string geom_file_loc = GetGeomFileLocation(orig_file_loc, true);
                string bm_file_loc = GetBlockModelFileLocation(orig_file_loc);

                // If this is a .slide3m newer version file, unzip it first
                bool has_zip_signature = RFCPersistence.has_zip_signature(orig_file_loc);
                // A zip signature means the project, geometry and block model parts are packed
                // into one file and must be extracted to their own paths before they can be read.
                if (has_zip_signature) {
                    string unzipLog = null;

                    // A slide3m2 entry is tried first, then slide3dmodel. A null result means that
                    // entry was not found, and unzipLog collects the reasons.
                    proj_file_loc = RFCPersistence.unzip_by_extension(orig_file_loc, "slide3m2", ref unzipLog);
                    if (proj_file_loc == null)
                        proj_file_loc = RFCPersistence.unzip_by_extension(orig_file_loc, "slide3dmodel", ref unzipLog);

                    if (proj_file_loc != null) {
                        // The geometry and block model entries are only extracted once a project
                        // entry exists. A missing block model entry leaves bm_file_loc null, which
                        // the cleanup below checks for.
                        geom_file_loc = RFCPersistence.unzip_by_extension(orig_file_loc, "slide3dgeom", ref unzipLog);
                        bm_file_loc = RFCPersistence.unzip_by_extension(orig_file_loc, "slide3dbm", ref unzipLog);
                    }

                    // Project and geometry are both required, while the block model part is
                    // optional. If either required part is missing, null is returned with the
                    // unzip log attached.
                    if (proj_file_loc == null || geom_file_loc == null) {
                        log = $"Could not extract model and geometry files from this model archive:\n\n\"{ orig_file_loc }\"\n\nSystem returned error: { unzipLog }";
                        return null;
                    }
                }

                // longActionLog is captured by the closure below, so messages set on the GUI
                // thread are seen here after the action completes.
                string longActionLog = null;
                // Same flags as in the legacy save: the progress window is shown but cancel is not
                // enabled.
                project.LongActionHandler.SetupLongAction("Reading File", false, false);
                // The code after this call reads project and longActionLog and deletes the
                // extracted files. It therefore relies on the action having finished by the time
                // DoLongAction returns.
                project.LongActionHandler.DoLongAction((sender, e) => {
                    RFCBackgroundWorker bw = (RFCBackgroundWorker)sender;
                    bw.LongActionHandler.ExecOnGUI(new Action(() => {
                        // The metadata-aware loader is tried first. A null xProject marks a file
                        // without that wrapper, which is then loaded as a plain XDocument.
                        XDocumentWithMetadata xDoc = new XDocumentWithMetadata();
                        XDocument xDocOld = null;
                        XObjectElement xProject = null;
                        try {
                            xProject = xDoc.Load(proj_file_loc, out _);
                            if (xProject == null) {
                                xDocOld = XDocument.Load(proj_file_loc);
                            }
                        }
                        catch (Exception ex) {
                            // A parse exception clears project, so every later step is skipped and
                            // null is returned with this message.
                            longActionLog = $"Could not read \"{ proj_file_loc }\"\n\nSystem returned the following error:\n{ ex.Message }";
                            project = null;
                        }

                        // Work continues only if one of the two loaders produced a document.
                        if (xProject != null || xDocOld != null) {
                            if (project != null) {
                                // The flag is always false along this path, so
                                // ConvertMaterialWaterSettingsFromRS3 is never called from here.
                                bool is_rs3_file = false;
                                if (xProject == null) {
                                    // For a plain XDocument, the root SlideProject element is
                                    // wrapped so the same reading code can treat both formats
                                    // alike.
                                    var xContent = xDocOld.Element("SlideProject");
                                    if (xContent != null) {
                                        xProject = new XObjectElement(xContent);
                                    }
                                }
                                // Neither loader produced a SlideProject element, so the file is
                                // reported as not a Slide3 file.
                                if (xProject == null) {
                                    longActionLog = $"File \"{ proj_file_loc }\" is not a valid Slide3 file";
                                    project = null;
                                }
                                if (project != null) {
                                    double file_version;
                                    // Old-format files keep their version as a "Version" item,
                                    // which defaults to 1.000. It is copied into the document
                                    // metadata so later readers that query SLIDE_FILE_VERSION get
                                    // the same value.
                                    if (xDocOld != null) {
                                        file_version = ReadOldFileVersion(xProject);
                                        xDoc.addVersionMetadata("SLIDE_FILE_VERSION", file_version);
                                    }
                                    else
                                        file_version = xDoc.getVersionMetadata("SLIDE_FILE_VERSION");

                                    project.file_saved_version = file_version;
                                    // A file newer than 3.000 only triggers a warning, and loading
                                    // goes on. On the 2.008-and-later path, later read messages
                                    // are added after this warning.
                                    if (file_version > 3.000) {
                                        double fileVersion = file_version;
                                        double appVersion = 3.000;
                                        longActionLog = string.Format("File \"{2}\" was written with a newer version of Slide3\n\nFile Version: {0:F3}\nApplication Version: {1:F3}\n\n" +
                                            "Proceeding with reading it might result in some properties missing or application crashing in the worst case. Please open with the newer version of the program.", fileVersion, appVersion, orig_file_loc);
                                    }

                                    if (project != null) {
                                        try {
                                            // The static issue flag is cleared before and after
                                            // the non-geometric read, so a value left over from
                                            // another read does not carry across.
                                            XObjectElement.hadIssue = false;

                                            // Settings and property data are read before geometry,
                                            // so the node readers can resolve the properties that
                                            // nodes refer to.
                                            ReadNonGeometricData(xProject, project, xDoc, is_rs3_file);

                                            XObjectElement.hadIssue = false;

                                            // KeepAlive is called between the heavy steps,
                                            // presumably to keep the progress window responsive,
                                            // since all this work runs on the GUI thread.
                                            bw.LongActionHandler.KeepAlive(1000);

                                            // The version picks the geometry reader. For example,
                                            // 2.005 uses SlideLegacyNodeReader, while 2.008 or
                                            // 3.000 use SlideNodeReader followed by the block
                                            // model reader.
                                            if (project.file_saved_version >= 2.008)
                                            {
                                                NodeReader nodeReader = new SlideNodeReader(project);
                                                // A failed geometry read clears project, but its
                                                // readLog is still merged below so the caller sees
                                                // why it failed.
                                                if (!nodeReader.ReadGeometryNodes(geom_file_loc, out string readLog)) {
                                                    project = null;
                                                }
                                                else if (supplementaryData != null) {
                                                    // Supplementary data is only filled in after a
                                                    // successful geometry read.
                                                    nodeReader.getSupplementaryData(supplementaryData);
                                                }

                                                // Messages are joined with a newline, so a version
                                                // warning and reader messages can both reach the
                                                // caller.
                                                if (!String.IsNullOrEmpty(readLog)) {
                                                    if (String.IsNullOrEmpty(longActionLog))
                                                        longActionLog = readLog;
                                                    else
                                                        longActionLog = longActionLog + Environment.NewLine + readLog;
                                                }

                                                bw.LongActionHandler.KeepAlive(1000);

                                                BlockModelReader bmReader = new BlockModelReader(project);
                                                // Any block model read message is discarded.
                                                bmReader.ReadBlockModels(bm_file_loc, out _);
                                            }
                                            else {
                                                SlideLegacyNodeReader nodeReader = new SlideLegacyNodeReader(project, project.file_saved_version);
                                                // A legacy reader failure replaces longActionLog
                                                // with its message but keeps the project, so a
                                                // partial model can still be returned.
                                                if (!nodeReader.ReadGeometryNodes(geom_file_loc, out string logMessage)) {
                                                    longActionLog = logMessage;
                                                }
                                            }

                                            bw.LongActionHandler.KeepAlive(1000);

                                            // notifyAfterLoad runs only for a project that
                                            // survived every read step, and its output message is
                                            // not used.
                                            if (project != null) {
                                                project.notifyAfterLoad(out string temp);
                                                bw.LongActionHandler.KeepAlive(1000);
                                            }
                                        }
                                        catch (Exception ex) {
                                            // Any exception during the data or geometry read
                                            // throws away the project and reports the original
                                            // file path.
                                            longActionLog = $"Could not read \"{ orig_file_loc }\"\n\nSystem returned the following error:\n{ ex.Message }";
                                            project = null;
                                        }
                                    }
                                }
                            }
                        }

                        return;
                    }));
                }, null);

                // Extracted parts are deleted only when they were unzipped. The geometry path
                // cannot be null here, because that case returned earlier.
                if (has_zip_signature) {
                    // Clean up .slide3m new version repackage
                    File.Delete(proj_file_loc);
                    File.Delete(geom_file_loc);
                    if (bm_file_loc != null)
                        File.Delete(bm_file_loc);
                }

                // Notify project.log about changes made from version updates.
                if (!(longActionLog is null)) log = longActionLog;
            }
            else {
                log = $"Could not read \"{ orig_file_loc }\"\n\nFile no longer exists";
                return null;
            }

            // Null after any failure. Otherwise the loaded project, possibly with warnings in log.
            return project;
        }

        /// <summary>
        /// Remove unused stuff (imprints here) from project that otherwise gets saved into files that don't need to save them
        /// </summary>
        /// <param name="project"></param>
        public static void RemoveGarbage(SlideProject project) {
            // Targets primitive nodes that have no children and are hidden from the visibility
            // tree. The nodes are collected first, so the graph is not changed while it is being
            // enumerated.
            List<PrimitiveGeomNode> removeNodes = new List<PrimitiveGeomNode>();
            foreach(GeometryNode node in project.GeomGraph.GeometryNodeEnumerator) {
                if(node is PrimitiveGeomNode && (node as PrimitiveGeomNode).Children.Count == 0 && node.hide_from_visibility_tree)
                    removeNodes.Add(node as PrimitiveGeomNode);
            }
            foreach(PrimitiveGeomNode node in removeNodes) {
                // The surface imprint is removed before the node's subtree is taken out of the
                // graph.
                project.GeomGraph.removeSurfaceImprintWritable(node);
                project.GeomGraph.removeSubTreeFromGraph(node);
            }
        }
        
        /// <summary>
        /// Saves a Slide Model using the Version 3 file format
        /// </summary>
        /// <param name="loc">Path to file into which project will be saved.</param>
        /// <param name="project">Project being saved.</param>
        /// <returns>True if the save succeeds.</returns>
        public static bool SaveProject(Project project, string loc, out string log) {
            // A project that is not a SlideProject returns false with log still null. This
            // overload never sets log.
            log = null;
            if(!(project is SlideProject)) return false;
            return SaveProject(project as SlideProject, loc);
        }
        public static bool SaveProject(SlideProject project, string loc) {
            // Only the success flag, the first item of the tuple from save_overwrite, is passed
            // back.
            return FileIOV2.save_overwrite(loc, project).Item1;
        }


        [Obsolete("This is not used anymore for saving files, and is only kept here for reference.", false)]
        private static bool _legacy_save_project(SlideProject project, string loc) {
            // Create file so that we know for sure that we have permission to save it
            bool success = false;

            // Clean up anything we want to save just for this project
            RemoveGarbage(project);

            // Creating and closing the file up front checks that the location can be written. It
            // also truncates any existing file before the read-only test.
            using (FileStream fs = File.Create(loc)) {
                fs.Close();

                // Only save if it is not read only
                if ((File.GetAttributes(loc) & System.IO.FileAttributes.ReadOnly) != System.IO.FileAttributes.ReadOnly) {
                    // Show long action window
                    project.LongActionHandler.SetupLongAction("Saving File", false, false);	// show the window but don't enable cancel

                    // Delegate
                    project.LongActionHandler.DoLongAction((sender, e) => {
                        // success is set inside the GUI action, so the return value reflects the
                        // save only if the action has completed by the time DoLongAction returns.
                        RFCBackgroundWorker bw = (RFCBackgroundWorker)sender;
                        bw.LongActionHandler.ExecOnGUI(new Action(() => {
                            XDocumentWithMetadata xDoc = new XDocumentWithMetadata();
                            // The running assembly's product version is stored in the metadata
                            // alongside the project XML.
                            string versionString  = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
                            xDoc.Metadata.Add("SLIDE_ASSEMBLY_VERSION", versionString);
                            // The project XML is written first, then the geometry and block model
                            // files are written next to it.
                            XObjectElement xProject = SaveNonGeometricData(xDoc, new XObjectElement("SlideProject", typeof(SlideProject)), project);
                            xDoc.Save(loc, xProject, out _);
                            project.LongActionHandler.KeepAlive(1000);

                            // Passing false means the geometry path is always the slide3dgeom
                            // extension of loc, with no RS3 fallback.
                            string geom_file_loc = GetGeomFileLocation(loc, false);

                            SlideNodeWriter nodeWriter = new SlideNodeWriter(project);
                            nodeWriter.SaveGeometryNodes(geom_file_loc);

                            project.LongActionHandler.KeepAlive(1000);

                            // A block model file is written only when the function library holds
                            // block models.
                            if (project.functionLibrary.HasBlockModels()) {
                                string bm_file_loc = GetBlockModelFileLocation(loc);
                                BlockModelWriter blockWriter = new BlockModelWriter(project);
                                blockWriter.SaveBlockModels(bm_file_loc);
                            }

                            // The in-memory version is set to match the version written into the
                            // metadata by SaveNonGeometricData.
                            project.file_saved_version = 3.000;

                            success = true;

                            project.LongActionHandler.KeepAlive(1000);
                            return;
                        }));

                    }, null);
                }
            }
            return success;
        }

        /// <summary>
        /// Save only the stuff we need for compute
        /// </summary>
        /// <param name="project"></param>
        /// <param name="location"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        public static bool save_compute_file(SlideProject project, string location, out string log) {
            // log is only set when an exception is caught. The two early false returns leave it
            // null.
            log = null;

            // The compute data goes into an existing archive at location, so a non-archive target
            // returns false without writing anything.
            bool is_archive = Archiver.is_valid_archive(location);
            if (!is_archive) return false;

            Debug.WriteLine($"Gonna save compute file at {location}");
            try {
                // The compute data is first written to a temporary file and only copied into the
                // archive after it is complete.
                string temp_file_path = Path.GetTempFileName();
                string crc;

                using (FileStream fs = File.Create(temp_file_path)) {
                    fs.Close();
                    // The temporary file is checked for a read-only attribute after it is created
                    // and closed, before anything is written to it.
                    if ((File.GetAttributes(temp_file_path) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly) {
                        return false;
                    }

                    Stopwatch spy = new Stopwatch();
                    spy.Restart();

                    // The writer opens the temporary path itself, which is why the FileStream was
                    // closed just above.
                    Slide3DComputeFileWriter compute_writer = new Slide3DComputeFileWriter(temp_file_path, project);
                    compute_writer.SaveSlide3ComputeFile();

                    Debug.WriteLine($"Saving binary compute file took { spy.ElapsedMilliseconds }ms");

                    // The string returned here is the source for the archive's crc entry below.
                    crc = SaveComputeFileCRC(temp_file_path);
                }

                // Both entries are added through the same call, one named "compute" and one named
                // "crc".
                using (Archiver archiver = Archiver.open_at(location, false)) {
                    archiver.create_file_from_file("compute", temp_file_path);
                    archiver.create_file_from_file("crc", crc);
                }
                return true;
            }
            catch (Exception e) {
                var stackTrace = new StackTrace(e, true);
                // Up to five frames are taken, counting from the outermost end of the trace. With
                // 8 frames, frames 7, 6, 5, 4 and 3 are listed, each as file name and line number.
                var frame_strings = Enumerable.Range(0, Math.Min(stackTrace.FrameCount, 5)).Select(i => stackTrace.GetFrame(stackTrace.FrameCount - 1 - i)).Select((StackFrame frame) => {
                    return String.Format("{0}: {1}", Path.GetFileName(frame.GetFileName()), frame.GetFileLineNumber());
                });

                var stackTraceString = new System.Text.StringBuilder();
                stackTraceString.AppendLine("Lines from stack: ");
                stackTraceString.AppendLine(String.Join(System.Environment.NewLine, frame_strings));

                log = $"{ "Error saving compute file." }\n\n\"{ e.Message }\"\n{ stackTraceString }";
            }

            return false;
        }

        /// <summary>
        /// Writes the compute file as a standalone file with a slide3c2 extension next to loc, not
        /// into an archive.
        /// </summary>
        [Obsolete]
        public static bool _legacy_save_compute_file(SlideProject project, string loc, out string log) {
            log = null;
            // Try to save in binary version of the format
            bool success = false;
            try {
                // For example, "model.slide3" becomes "model.slide3c2" in the same folder.
                string file_loc = Path.ChangeExtension(loc, "slide3c2");

                using (FileStream fs = File.Create(file_loc)) {
                    // Close currently open handle
                    fs.Close();

                    // Only write to file if it isn't read only
                    if ((File.GetAttributes(file_loc) & System.IO.FileAttributes.ReadOnly) != System.IO.FileAttributes.ReadOnly) {
                        Stopwatch spy = new Stopwatch();
                        spy.Restart();
                        Slide3DComputeFileWriter compute_writer = new Slide3DComputeFileWriter(file_loc, project);
                        compute_writer.SaveSlide3ComputeFile();
                        Debug.WriteLine($"Saving binary compute file took { spy.ElapsedMilliseconds }ms");

                        // The CRC helper's return value is ignored on this path.
                        SaveComputeFileCRC(file_loc);
                        success = true;
                    }
                }
            }
            catch (Exception e) {
                success = false;
                StackTrace st = new StackTrace(e, true);
                string lines = "Lines from stack: ";
                int max_lines = 5;
                // The loop walks from the outermost frame inward, stops before frame 0, and takes
                // at most five line numbers. With FrameCount 8 it lists frames 7 down to 3.
                for (int i = st.FrameCount - 1; i > 0; i--) {
                    StackFrame sf = st.GetFrame(i);
                    lines += sf.GetFileLineNumber().ToString();
                    max_lines--;
                    if (max_lines == 0)
                        break;
                    if (i > 0)
                        lines += ", ";
                }
                log = "Error saving compute file.\n\n\"" + e.Message + "\"\n" + lines;
            }

            return success;
        }

        /// <summary>
        /// Pair down the given settings to not include too many columns in either direction, while
        /// preserving the grid spacing and the first given column/row position.
        /// </summary>
        private static void UpdateSurfaceSettings(SlideProject project) {
            // Each grid search in the property library checks and fixes its own grid against the
            // project.
            foreach (PropertyData p in project.PropertyLibrary) {
                if (p is GridSearchData) {
                    (p as GridSearchData).CheckAndFixGridSettings(project);
                }
            }
        }

        /// <summary>
        /// Make sure materials referenced by some multiplanar data get matched up correctly
        /// </summary>
        private static void UpdateMultiplanarSettings(SlideProject project) {
            // One list of the full material library is shared by the global multiplanar settings
            // and by each MultiPlanarModel in the property library, so they all sync against the
            // same materials.
            List<MaterialData> localMats = project.MaterialsLibraryFull.Cast<MaterialData>().ToList();
            project.MultiPlanarSettings.SyncMaterials(localMats);

            foreach (PropertyData p in project.PropertyLibrary) {
                if (p is MultiPlanarModel)
                    (p as MultiPlanarModel).SyncMaterials(localMats);
            }
        }

        private static void UpdateBoreholeWaterSettings(SlideProject project, XDocumentWithMetadata xDoc) {
            // The first water surface marked as a borehole setting becomes the model graph's
            // borehole water settings. If none is marked, the previous value is kept.
            foreach (PropertyData pp in project.PropertyLibrary) {
                if (pp is WaterSurfaceData && (pp as WaterSurfaceData).is_borehole_setting) {
                    project.SlideModelGraph.borehole_water_settings = pp as WaterSurfaceData;
                    break;
                }
            }
            // Each borehole property then gets the geometry graph's borehole water settings.
            foreach (BoreholeData bd in project.BoreholePropsLibrary) {
                (bd as BoreholeData).water_settings = project.GeomGraph.borehole_water_settings;
            }
        }

        /// <summary>
        /// Try and load project version from xDoc or xProject; if file is too old to have a version specified, use 1.000
        /// </summary>
        public static double ReadOldFileVersion(XObjectElement xProject) {
            // A project with no "Version" item is treated as version 1.000.
            return xProject.Item("Version", 1.000);
        }

        /// <summary>
        /// Helper class for loading water surfaces (which are now stored within material) if the project is an RS3 file that has already been converted
        /// </summary>
        /// <param name="project"></param>
        protected static void ConvertMaterialWaterSettingsFromRS3(SlideProject project) {
            // Only materials whose phreatic condition is a water surface get their WaterSurfaceID
            // copied from the phreatic UID. All other materials are left unchanged.
            foreach (MaterialData m in project.MaterialsLibrary) {
                if (m.Hydraulic.Phreatic.Type == PhreaticCondition.WaterType.WATER_SURFACE)
                    m.WaterSurfaceID = m.Hydraulic.Phreatic.UID;
            }
        }

        /// <summary>
        /// Read the given xml doc and project into the given project
        /// </summary>
        /// <param name="xProject"></param>
        /// <param name="project"></param>
        /// <param name="xDoc"></param>
        public static void ReadNonGeometricData(XObjectElement xProject, SlideProject project, XDocumentWithMetadata xDoc, bool is_rs3_file = false) {
            // Integer codes for interpolation methods, made available through ArbitraryData to the
            // element readers. This table must stay the inverse of the conversion table in
            // SaveNonGeometricData, for example 4 maps to BETA in both.
            Dictionary<int, SurfaceInterpolationSlideMethod> method_data = new Dictionary<int, SurfaceInterpolationSlideMethod>();
            method_data[0] = SurfaceInterpolationSlideMethod.PARABOLIC;
            method_data[1] = SurfaceInterpolationSlideMethod.RATIONAL_ORDER_2;
            method_data[2] = SurfaceInterpolationSlideMethod.RATIONAL_ORDER_2_AND_3;
            method_data[3] = SurfaceInterpolationSlideMethod.RATIONAL_ORDER_3;
            method_data[4] = SurfaceInterpolationSlideMethod.BETA;
            method_data[5] = SurfaceInterpolationSlideMethod.EIGHT_CP_BEZIER;
            method_data[6] = SurfaceInterpolationSlideMethod.FOURTEEN_CP_BEZIER;
            method_data[7] = SurfaceInterpolationSlideMethod.SEVENTEEN_CP_BEZIER;
            method_data[8] = SurfaceInterpolationSlideMethod.TWENTY_ONE_CP_BEZIER_SIDES_EQUAL;
            xDoc.ArbitraryData.Add("SurfaceInterpolationSlideMethod", method_data);

            // Stages are read first, in file order, before any property data that may be staged.
            ReadStages(xProject.ObjectElement("Stages"), project, xDoc);

            // LastFileSaveTime is set to the moment of loading. The value from the Item call is
            // not used.
            long nowTimeBinary = System.DateTime.Now.ToFileTime();
            xProject.Item("LastSaveTime", nowTimeBinary);
            project.LastFileSaveTime = DateTime.FromFileTime(nowTimeBinary);

            // The analysis settings carry the file's units, which the property defaults below are set in.
            project.AnalysisSetting.fromXML(xProject.ObjectElement("AnalysisSettings"), xDoc);

            // Property data must be read before the RS3 material conversion, the borehole water
            // match and the multiplanar material sync, because all three walk the property or
            // material libraries.
            ReadPropertyLibrary(xProject.ObjectElement("PropertyLibrary"), project, xDoc);

            if (is_rs3_file) {
                ConvertMaterialWaterSettingsFromRS3(project);
            }

            UpdateBoreholeWaterSettings(project, xDoc);

            project.GWSetting.fromXML(xProject.ObjectElement("GWSettings"), xDoc);

            project.DescriptionSetting.fromXML(xProject.ObjectElement("DescriptionSetting"), xDoc);

            project.SeismicLoad.fromXML(xProject.ObjectElement("SeismicLoad"), xDoc);

            project.SurfOptions.fromXML(xProject.ObjectElement("SurfaceOptions"), xDoc);
            // Grid searches are fixed right after the surface options are read.
            UpdateSurfaceSettings(project);

            project.MultiPlanarSettings.fromXML(xProject.ObjectElement("MultiPlanarSettings"), xDoc);
            // Materials are synced right after the multiplanar settings are read, so the saved
            // settings point at the materials already loaded.
            UpdateMultiplanarSettings(project);

            project.SlideModelGraph.BoreholeContainer.BoreholeSettings.fromXML(xProject.ObjectElement("BoreholeSettings"), xDoc);

            project.functionLibrary.fromXML(xProject.ObjectElement("functionLibrary"), xDoc);

            project.genAnisoAdvancedOptions.fromXML(xProject.ObjectElement("genAnisoAdvancedOptions"), xDoc);

            project.StatsSetting.fromXML(xProject.ObjectElement("StatsSetting"), xDoc);

            project.DesignStandardSetting.fromXML(xProject.ObjectElement("DesignStandardSetting"), xDoc);

            project.AutomaticTensionCrackSettings.fromXML(xProject.ObjectElement("AutomaticTensionCrackSettings"), xDoc);

            Persister.ReadGroupInformation(xProject.ObjectElement("GroupDefinitions"), project, xDoc);

            int numUserLibs = 0;
            // The count defaults to 0, so older files without it add no libraries. A count of 2
            // reads UserDefGeoFile0 and UserDefGeoFile1. A missing entry adds an empty string.
            numUserLibs = xProject.Item("NumUserDefinedLibraries", numUserLibs);
            for (int i = 0; i < numUserLibs; i++) {
                string fileName = String.Empty;
                fileName = xProject.Item($"UserDefGeoFile{i}", fileName);
                project.ProjectUserDefinedGeosyntheticFiles.Add(fileName);
            }
        }

        /// <summary>
        /// Write the given project to the given xml doc container
        /// </summary>
        /// <param name="xDoc"></param>
        /// <param name="xProject"></param>
        /// <param name="project"></param>
        /// <returns></returns>
        public static XObjectElement SaveNonGeometricData(XDocumentWithMetadata xDoc, XObjectElement xProject, SlideProject project) {
            // The inverse of the method table in ReadNonGeometricData. The indexer assignment
            // replaces any table already stored on this document.
            Dictionary<SurfaceInterpolationSlideMethod, int> conversionDict = new Dictionary<SurfaceInterpolationSlideMethod, int>();
            conversionDict.Add(SurfaceInterpolationSlideMethod.PARABOLIC, 0);
            conversionDict.Add(SurfaceInterpolationSlideMethod.RATIONAL_ORDER_2, 1);
            conversionDict.Add(SurfaceInterpolationSlideMethod.RATIONAL_ORDER_2_AND_3, 2);
            conversionDict.Add(SurfaceInterpolationSlideMethod.RATIONAL_ORDER_3, 3);
            conversionDict.Add(SurfaceInterpolationSlideMethod.BETA, 4);
            conversionDict.Add(SurfaceInterpolationSlideMethod.EIGHT_CP_BEZIER, 5);
            conversionDict.Add(SurfaceInterpolationSlideMethod.FOURTEEN_CP_BEZIER, 6);
            conversionDict.Add(SurfaceInterpolationSlideMethod.SEVENTEEN_CP_BEZIER, 7);
            conversionDict.Add(SurfaceInterpolationSlideMethod.TWENTY_ONE_CP_BEZIER_SIDES_EQUAL, 8);
            xDoc.ArbitraryData["SurfaceInterpolationSlideMethodConversion"] = conversionDict;

            // These labels are read back by the loaders. SLIDE_FILE_VERSION 3.000 is what the
            // legacy reader compares against its 2.008 and 3.000 limits.
            xDoc.addVersionMetadata("SLIDE_FILE_VERSION", 3.000);
            xDoc.addVersionMetadata("RFC_CAD_MODEL_VERSION_LABEL", 3.000);
            xDoc.addVersionMetadata("MESH_REFINEMENT_VERSION_LABEL", 1.001);   // This was the latest label at time of new geom node format

            project.LastFileSaveTime = DateTime.Now;
            // StageCount and PropertyCount are written for reference only. The readers walk the
            // child elements rather than using these counts.
            xProject.Add(new XObjectElement("StageCount", typeof(int), project.Stages.Count));
            xProject.Add(new XObjectElement("LastSaveTime", typeof(long), project.LastFileSaveTime.ToFileTime()));
            xProject.Add(SaveStages(new XObjectElement("Stages", typeof(ReadOnlyObservableCollection<Stage>)), project.Stages, xDoc));

            xProject.Add(new XObjectElement("PropertyCount", typeof(int), project.PropertyLibrary.Count));
            xProject.Add(SavePropertyLibrary(new XObjectElement("PropertyLibrary", typeof(ReadOnlyCollection<PropertyData>)), project.PropertyLibrary, xDoc));

            // Element names must match those requested in ReadNonGeometricData, or the reader gets
            // no element for that setting.
            xProject.Add(project.AnalysisSetting.toXML(new XObjectElement("AnalysisSettings", typeof(AnalysisSettings)), xDoc));
            xProject.Add(project.GWSetting.toXML(new XObjectElement("GWSettings", typeof(GroundwaterSettings)), xDoc));
            xProject.Add(project.DescriptionSetting.toXML(new XObjectElement("DescriptionSetting", typeof(DescriptionSettings)), xDoc));
            xProject.Add(project.SeismicLoad.toXML(new XObjectElement("SeismicLoad", typeof(SlideSeismicLoading)), xDoc));
            xProject.Add(project.SurfOptions.toXML(new XObjectElement("SurfaceOptions", typeof(SurfaceOptions)), xDoc));
            xProject.Add(project.MultiPlanarSettings.toXML(new XObjectElement("MultiPlanarSettings", typeof(MultiPlanarModel)), xDoc));
            xProject.Add(project.SlideModelGraph.BoreholeContainer.BoreholeSettings.toXML(new XObjectElement("BoreholeSettings", typeof(BoreholeSettings)), xDoc));
            xProject.Add(project.functionLibrary.toXML(new XObjectElement("functionLibrary", typeof(FunctionLibrary)), xDoc));
            xProject.Add(project.genAnisoAdvancedOptions.toXML(new XObjectElement("genAnisoAdvancedOptions", typeof(GeneralizedAnisotropicAdvancedOptions)), xDoc));
            xProject.Add(project.StatsSetting.toXML(new XObjectElement("StatsSetting", typeof(StatisticsSettings)), xDoc));
            xProject.Add(project.DesignStandardSetting.toXML(new XObjectElement("DesignStandardSetting", typeof(DesignStandardSettings)), xDoc));
            xProject.Add(project.AutomaticTensionCrackSettings.toXML(new XObjectElement("AutomaticTensionCrackSettings", typeof(TensionCrackData)), xDoc));
            xProject.Add(Persister.SaveGroupInformation(new XObjectElement("GroupDefinitions", typeof(ObservableCollection<GroupModel>)), project, xDoc));

            // The count is written before the indexed entries, matching the order the reader
            // expects.
            xProject.Add(new XObjectElement("NumUserDefinedLibraries", typeof(int), project.ProjectUserDefinedGeosyntheticFiles.Count));
            for (int i = 0; i < project.ProjectUserDefinedGeosyntheticFiles.Count; i++)
                xProject.Add(new XObjectElement($"UserDefGeoFile{i}", typeof(string), project.ProjectUserDefinedGeosyntheticFiles[i]));

            return xProject;
        }

        protected static void ReadStages(XObjectElement xStages, SlideProject project, XDocumentWithMetadata xDoc) {
            // A blank stage is built for each child element, filled from XML and added in document
            // order, so stage order is preserved.
            foreach (XObjectElement xStage in xStages.ObjectElements()) {
                Stage stage = new Stage("", "");
                stage.fromXML(xStage, xDoc);
                project.addStage(stage);
            }
        }

        protected static void ReadPropertyLibrary(XObjectElement xPropertyLibrary, SlideProject project, XDocumentWithMetadata xDoc) {
            // Create all the objects without references
            foreach (XObjectElement xPropertyData in xPropertyLibrary.ObjectElements()) {
                PropertyData propertyData = null;

                // The ValueType label chooses the concrete type. Some types accept both an older
                // display label and a type-name label.
                switch (xPropertyData.ValueType) {
                    case "MultiPlanarModel":
                        propertyData = new MultiPlanarModel(new List<MaterialData>(), project.GeomGraph);
                        break;
                    case "Material Property":
                    case "Slide.MaterialData":
                        propertyData = new MaterialData(project as IStagedProject);
                        (propertyData as MaterialData).restoreDefaults(project.AnalysisSetting.Units);
                        break;
                    case "Load Property":
                    case "Slide.LoadConditions":
                        propertyData = new SlideLoadConditions(project as IStagedProject);
                        (propertyData as SlideLoadConditions).restoreDefaults(project.AnalysisSetting.Units);
                        break;
                    case "Bolt Property":
                    case "Slide.BoltData":
                        propertyData = new SlideBoltData(project as IStagedProject);
                        (propertyData as SlideBoltData).restoreDefaults(project.AnalysisSetting.Units);
                        break;
                    case "Water Surface":
                    case "Water Table":
                    case "RFC.WaterSurfaceData":
                        propertyData = new WaterSurfaceData();
                        break;
                    case "Water Table Surface By Location":
                    case "RFC.WaterSurfaceByLocationData":
                        propertyData = new WaterSurfaceByLocationData();
                        break;
                    case "PWP Point Set":
                    case "RFC.PWPPointSetData":
                        propertyData = new PWPPointSetData();
                        break;
                    case "Discharge Section":
                    case "RFC.DischargeSectionData":
                        propertyData = new DischargeSectionData();
                        break;
                    case "Borehole Property":
                    case "RFC.BoreholeData":
                        propertyData = new BoreholeData();
                        break;
                    case "User Defined Sphere Surface":
                        propertyData = new UserDefinedSphereData();
                        break;
                    case "User Defined Ellipse Surface":
                        propertyData = new UserDefinedEllipsoidData();
                        break;
                    case "NCPGrid Data":
                        propertyData = new NurbControlPointGridData();
                        break;
                    case "Slope Limit":
                        propertyData = new SlopeLimitData();
                        break;
                    case "Grid Search":
                        propertyData = new GridSearchData();
                        break;
                    case "FocusSearchParameters":
                        propertyData = new FocusSearchSettings();
                        break;
                    case "Anisotropic Surface":
                        propertyData = new AnisotropicSurfaceData(project as IStagedProject);
                        break;
                    case "Anisotropic Surface By Location":
                        propertyData = new AnisotropicSurfaceByLocationData(project as IStagedProject);
                        break;
                    case "Tension Crack":
                        propertyData = new TensionCrackData();
                        break;
                    case "Tension Crack By Location":
                        propertyData = new TensionCrackByLocationData();
                        break;
                    case "Weak Layer Surface":
                        propertyData = new WeakLayerSurfaceData();
                        break;
                    case "Weak Layer Surface By Location":
                        propertyData = new WeakLayerSurfaceByLocationData();
                        break;
                    case "Multiplanar Surface":
                        propertyData = new MultiplanarSurfaceData();
                        break;
                    case "User Defined Surface":
                        propertyData = new UserDefinedSurfaceData();
                        break;
                    case "User Defined Multiplanar Surface":
                        propertyData = new UserDefinedInfPlanesData();
                        break;
                    case "User Defined NURBS Surface":
                        propertyData = new UserDefinedNurbsData();
                        break;
                    case "Single Section Data":
                    case "Slide Single Section Data":
                        propertyData = new SlideSingleSectionData();
                        break;
                    case "Multi-Section Data":
                    case "Slide Multi-Section Data":
                        propertyData = new SlideMultiSectionData();
                        break;
                    case "Result":
                        propertyData = new SurfaceResultsData();
                        break;
                    // Section Data entries, and any label not listed, are skipped without a
                    // message.
                    case "Section Data":
                        break;
                }

                if (propertyData != null) {
                    // Objects are added to the project only after they are filled from XML.
                    propertyData.fromXML(xPropertyData, xDoc);
                    project.AddPropertyData(propertyData);
                }
            }
        }

        protected static XObjectElement SaveStages(XObjectElement xStages, IReadOnlyObservableCollection<Stage> stages, XDocumentWithMetadata xDoc) {
            foreach (Stage stage in stages) {
                xStages.Add(stage.toXML(new XObjectElement("Stage", stage.GetType()), xDoc));
            }

            return xStages;
        }

        protected static XObjectElement SavePropertyLibrary(XObjectElement xPropertyLibrary, ReadOnlyCollection<PropertyData> propertyLibrary, XDocumentWithMetadata xDoc) {
            foreach (PropertyData propertyData in propertyLibrary) {
                XObjectElement xPropertyData = new XObjectElement("PropertyData", propertyData.GetType());
                // An empty FileLabel falls back to the namespace-qualified type name.
                // ReadPropertyLibrary needs a matching case label, or that entry is dropped on
                // load.
                if (propertyData.FileLabel == "")
                    xPropertyData.ValueType = propertyData.GetType().ToString();
                else
                    xPropertyData.ValueType = propertyData.FileLabel;
                xPropertyLibrary.Add(propertyData.toXML(xPropertyData, xDoc));
            }

            return xPropertyLibrary;
        }

        public static string GetGeomFileLocation(string projectFileLocation, bool fallback_to_rs3) {
            // For "model.slide3" this gives "model.slide3dgeom". With the fallback on and that
            // file missing, "model.rs3dgeom" is used if it exists. Otherwise the slide3dgeom path
            // is returned even though it is missing.
            string result = Path.ChangeExtension(projectFileLocation, "slide3dgeom");
            if (fallback_to_rs3 && !File.Exists(result)) {
                result = Path.ChangeExtension(projectFileLocation, "rs3dgeom");
                if (!File.Exists(result))
                    result = Path.ChangeExtension(projectFileLocation, "slide3dgeom");
            }
            return result;
        }

        public static string GetBlockModelFileLocation(string projectFileLocation) {
            // The block model file shares the project's path and stem, with a slide3dbm extension.
            return Path.ChangeExtension(projectFileLocation, "slide3dbm");
        }


        #region Import slide 3 functions
        public static bool importSlide3Results(CAD3DGraph graph, PropertyData appliedProperty, string filePath, string role, out IList<PrimitiveGeomNode> newNodes,
            out string log, bool convertToSolid = true) {
            bool success = false;
            Entity[] entities = null;
            log = "";
            string ext = Path.GetExtension(filePath).ToLower();
            BinaryReader br = null;
            newNodes = new List<PrimitiveGeomNode>();
            // Only the .slide3dresobj extension, compared in lower case, is handled. Any other
            // file returns false with an empty log.
            if (ext == ".slide3dresobj") {
                SerialHierarchicalDocumentWithMetadata doc = new SerialHierarchicalDocumentWithMetadata();
                SerialHierarchicalObjectElement xObjs = doc.beginLoad(filePath, "slide3dresobj", ref log, FileMode.Open, FileAccess.Read, FileShare.Read);
                // A null result from beginLoad means the file has no metadata wrapper. It is then
                // read with the older binary layout, which starts with a double that is skipped.
                if (xObjs == null) {
                    using (br = new BinaryReader(File.Open(filePath, FileMode.Open))) {
                        br.ReadDouble();                        // Skip reverse compatability
                        LegacyEyeshotBinReader reader = new LegacyEyeshotBinReader(br);
                        entities = reader.LoadElements();
                    }
                }
                else {
                    double ver = doc.getVersionMetadata("SLIDE_RESULT_VERSION");
                    EyeshotBinReader reader = new EyeshotBinReader(doc, xObjs);
                    entities = reader.LoadElements();
                    // endLoad is only called on the metadata path where beginLoad succeeded.
                    doc.endLoad();
                }
                if (entities == null) {
                    success = false;
                    log += "Could not find geometry.";
                }
                else {
                    int count = 0;
                    // Each entity becomes a primitive node in the construction role. Its label is
                    // the material name if it has one, otherwise "Slide Result" plus a 1-based
                    // index, with "_imported" added. The second unnamed entity, for example,
                    // becomes "Slide Result2_imported".
                    foreach (Entity entity in entities) {
                        string nodelabel = "Slide Result" + (count + 1).ToString();
                        if (entity.MaterialName != null && entity.MaterialName.Length > 0)
                            nodelabel = entity.MaterialName;
                        nodelabel += "_imported";
                        newNodes.Add(graph.addPrimitive(entity, null, nodelabel, CAD3DGraph.CONSTRUCTION_ROLE, null, false, false));
                        count++;
                    }
                    log += "Read " + entities.Length + " entities.";
                }

                // Success requires at least one new node, so an empty entity array logs "Read 0
                // entities." and returns false.
                if (newNodes.Count > 0)
                    success = true;
            }

            return success;
        }
        #endregion
    }
}
