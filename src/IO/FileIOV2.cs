/*
 * Reads and writes a project archive. load builds a new project from the archive's XML project
 * entry, then restores textures, non-geometric data, geometry nodes, block models, selection
 * groups and node textures, and extracts geosynthetic files. save_overwrite runs _save_transaction
 * inside a backup transaction that writes the same entries in nearly the same order, and reports
 * failure as a (success, message) pair. The key constants name the archive entries, so load and
 * save must agree on them. During load, any parse failure, node-read failure or exception discards
 * the project, so the caller gets null rather than a partly filled model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using Alphaleonis.Win32.Filesystem;
using File = Alphaleonis.Win32.Filesystem.File;

using RFC;
using RFC.BlockModel;
using RFC.IO;
using System.Linq;
using Slide3.PropertyDefinitions;
using System.Reflection;
using System.Diagnostics;
using System.Security.Cryptography;
using RFC.PropertyDefinitions;

namespace Slide3.IO
{
    public static class FileIOV2
    {
        /// <summary>
        /// Archive entry names; the project, geometry-node, selection-group and block-model keys
        /// are the ones the shown load and save code passes to the archive.
        /// </summary>
        public const string ProjectKey = "project";
        public const string GeometryNodeDataKey = "geometry_nodesdata";
        public const string SelectionGroupsKey = "selection_groups";
        public const string BlockModelKey = "block_model";
        public const string DisplayOptionsKey = "display";
        public const string ComputeDataKey = "compute";
        public const string CRCKey = "crc";

        /// <summary>
        /// Returns null when the file is missing, the project entry cannot be read, node reading
        /// fails or any later step throws; otherwise returns the loaded project. log is always set
        /// to null, and the read logs gathered along the way are discarded.
        /// </summary>
        public static SlideProject load(string location, ILongActionHandler longActionHandler, out string log, bool skipAllEntityLoading = false, NodeReader.SupplementaryData supplementaryData = null)
        {
            log = null;

            // A missing file returns null before any project or archive is created.
            if (!File.Exists(location)) return null;

            SlideProject project = null;
            // The project is built and titled before the archive is opened, so the long-action
            // handler it owns can be used to run the read.
            project = new SlideProject(location, false, false, longActionHandler);
            project.Title = project.getDefaultTitle();

            using (Archiver archive = Archiver.open_at(location, false))
            {
                project.LongActionHandler.SetupLongAction("Reading File", false);

                project.LongActionHandler.DoLongAction((sender, e) =>
                {
                    var bw = sender as RFCBackgroundWorker;

                    bw.LongActionHandler.ExecOnGUI(new Action(() =>
                    {
                        XDocumentWithMetadata document = new XDocumentWithMetadata();
                        XObjectElement XTop = null;

                        try
                        {
                            // A missing or corrupt project entry throws here and makes the load
                            // return null.
                            using (Stream s = archive.deserialize(ProjectKey))
                                XTop = document.Load(s, out string ignored_log);
                        }
                        catch (Exception)
                        {
                            project = null;
                            return;
                        }

                        // A null root means the document produced no top-level element to read
                        // settings from.
                        if (XTop == null || project == null)
                        {
                            project = null;
                            return;
                        }

                        try
                        {
                            // hadIssue is static and is cleared before and after the non-geometric
                            // read, so issues flagged in that phase do not carry into later steps.
                            XObjectElement.hadIssue = false;

                            TexturesSaveLoad.LoadTextures(archive, project);

                            Persister.ReadNonGeometricData(XTop, project, document);

                            XObjectElement.hadIssue = false;

                            bw.LongActionHandler.KeepAlive();

                            // Leaf-node reloading is switched off while the nodes are read and
                            // switched back on once reading succeeds.
                            project.GeomGraph.load_leaf_nodes_when_changed = false;

                            NodeReader node_reader = null;
                            node_reader = new SlideNodeReader(project);

                            string read_log;

                            using (Stream s = archive.deserialize(GeometryNodeDataKey))
                            {
                                // The reader needs the archive's geometry database before
                                // ReadGeometryNodes is called.
                                node_reader.geometry_database = archive.database;
                                if (skipAllEntityLoading)
                                {
                                    // With skipAllEntityLoading, only node metadata is read, and
                                    // model-graph updates are suppressed until EndTotalSuppression
                                    // below.
                                    node_reader.OnlyLoadNodeMetaData = true;
                                    project.SlideModelGraph.BeginTotalSuppression();
                                }

                                // A false result from the node read discards the whole project.
                                if (!node_reader.ReadGeometryNodes(s, out read_log))
                                {
                                    project = null;
                                    return;
                                }

                                if (skipAllEntityLoading)
                                {
                                    project.SlideModelGraph.EndTotalSuppression();
                                }
                            }

                            project.GeomGraph.load_leaf_nodes_when_changed = true;

                            bw.LongActionHandler.KeepAlive();

                            /* read the block model */

                            var bmreader = new BlockModelReader(project);
                            // read_log is reused for each step and never reported.
                            bmreader.ReadBlockModels(archive, out read_log);

                            #region Read Selection Groups

                            project.GeomGraph.GeometryDisplayControl.load_from_archive(project, SelectionGroupsKey, archive);

                            bw.LongActionHandler.KeepAlive();

                            #endregion

                            #region Check Material Strength Types

                            if (project != null)
                            {
                                // notifyAfterLoad runs only after geometry, block models and
                                // selection groups are in place.
                                project.notifyAfterLoad(out read_log);

                                // For each used material with discrete-function strength, a node
                                // is created for the library function whose UUID matches the
                                // material's selected ID; FirstOrDefault passes null when no
                                // function matches.
                                foreach (var dfsMaterialData in project.UsedProperties.OfType<MaterialData>().
                                    Where(x => x.StrengthType == MaterialStrengthType.DISCRETE_FUNCTION).ToList())
                                {
                                    project.GeomGraph.CreateNewDiscreteFunctionNode(
                                        project.functionLibrary.DiscreteFunctions.FirstOrDefault(
                                            f => f.UUID == (dfsMaterialData.Strength as DiscreteFunctionStrength).SelectedFunctionID));
                                }

                                bw.LongActionHandler.KeepAlive();
                            }

                            #endregion

                            #region Check Tension Crack properties

                            if (project != null)
                            {
                                // Per-location automatic flags are folded into the project-wide
                                // setting: if, say, two of three entries have CreateAutomatically
                                // true, the global flag becomes true and both entries are reset to
                                // false.
                                if (project.TensionCrackByLocationPropsLibrary.OfType<TensionCrackByLocationData>().
                                    Any(t => t.CreateAutomatically == true))
                                {
                                    project.AutomaticTensionCrackSettings.CreateAutomatically = true;

                                    foreach (var tc in project.TensionCrackByLocationPropsLibrary.OfType<TensionCrackByLocationData>().
                                        Where(t => t.CreateAutomatically == true))
                                    {
                                        tc.CreateAutomatically = false;
                                    }
                                }
                            }

                            #endregion

                            // Texture mapping models and applied textures are read after the
                            // geometry nodes have been loaded.
                            TexturesSaveLoad.LoadNodeTextureMaqppingModels(archive, project);

                            TexturesSaveLoad.LoadNodeAppliedTextures(archive, project);

                            #region Geosynthetics

                            // Each stored path is also the archive entry name, as written by the
                            // save code; the entry is extracted under its bare file name, so
                            // "dir\geo.dat" becomes "geo.dat" in the temporary directory.
                            for (int i = 0; i < project.ProjectUserDefinedGeosyntheticFiles.Count; i++)
                            {
                                string name = Alphaleonis.Win32.Filesystem.Path.GetFileName(project.ProjectUserDefinedGeosyntheticFiles[i]);

                                string temp_file = $"{TemporaryPersistence.getTemporaryDirectory()}\\{name}";

                                archive.extract_file(project.ProjectUserDefinedGeosyntheticFiles[i], temp_file);

                                FileAttributes attribute = File.GetAttributes(temp_file);
                                // The read-only bit is ORed into the existing attributes, so other
                                // attributes are kept.
                                attribute |= System.IO.FileAttributes.ReadOnly;
                                File.SetAttributes(temp_file, attribute);
                            }

                            #endregion
                        }
                        catch (Exception)
                        {
                            // Any exception after the project entry is parsed discards the partly
                            // loaded project.
                            project = null;
                        }
                    }));
                });
            }

            return project;
        }

        /// <summary>
        /// Returns (true, "") on success. A read-only target is refused before anything is written;
        /// backup and write exceptions map to messages saying nothing was saved. Other exception
        /// types are not caught here.
        /// </summary>
        public static (bool, string) save_overwrite(string path, SlideProject project)
        {
            if (FileExtension.exists_and_is_readonly(path))
            {
                //File is readonly and cannot be written to. Please use Save As to write to this file or change the file attributes.
                return (false, "File is readonly and cannot be written to. Please use Save As to write to this file or change the file attributes.");
            }

            bool saved = false;

            try
            {
                // The callback's result is captured through the saved variable, which stays false
                // if the callback does not complete.
                Archiver.save_transaction_with_backup(path, (archive) =>
                {
                    saved = _save_transaction(archive, project);
                });
            }
            catch (ArchiverBackupException e)
            {
                //There was an issue with creating the backup of the file
                return (false, "There was an issue with creating the backup of the file: " + e.Message + " Nothing has been saved.");
            }
            catch (ArchiverWriteException e)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("There was an error saving the file: " + e.Message + ". Nothing has been saved.");
                return (false, sb.ToString());
            }

            if (!saved)
            {
                return (false, "There was an error saving the file.");
            }

            return (true, "");
        }

        /// <summary>
        /// Cleans the project, then rewrites every entry in the archive passed in. Returns true
        /// only if the write action reaches its end; a failed XML save throws SaveException
        /// instead.
        /// </summary>
        public static bool _save_transaction(Archiver archive, SlideProject project)
        {
            bool success = false;
            Persister.RemoveGarbage(project);

            // These three entries are dropped from the archive's file set before the new contents
            // are written.
            archive.files -= new[] { ProjectKey, GeometryNodeDataKey, BlockModelKey };

            project.LongActionHandler.SetupLongAction("Saving File", false);

            project.LongActionHandler.DoLongAction((sender, e) =>
            {
                var bw = sender as RFCBackgroundWorker;
                bw.LongActionHandler.ExecOnGUI(new Action(() =>
                {
                    XDocumentWithMetadata document = new XDocumentWithMetadata();

                    // The product version of the running assembly is stored in the document
                    // metadata under SLIDE_ASSEMBLY_VERSION.
                    string FileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
                    document.Metadata.Add("SLIDE_ASSEMBLY_VERSION", FileVersion);


                    XObjectElement root = Persister.SaveNonGeometricData(document, new XObjectElement("SlideProject", typeof(SlideProject)), project);

                    // The XML is built in memory first, so a failed Save throws before the project
                    // entry is opened for overwriting.
                    using (MemoryStream s = new MemoryStream())
                    {
                        if (!document.Save(s, root, out string log))
                        {
                            throw new SaveException(log);
                        }

                        using (Stream s2 = archive.serialize_overwrite(ProjectKey))
                        {
                            // The memory stream is left at its end after writing; rewinding it to
                            // 0 is needed, or CopyTo would copy nothing.
                            s.Position = 0;
                            s.CopyTo(s2);
                        }
                    }

                    TexturesSaveLoad.SaveTextures(archive, project);

                    project.LongActionHandler.KeepAlive();

                    NodeWriter node_writer = new SlideNodeWriter(project);

                    using (MemoryStream s = new MemoryStream())
                    {
                        node_writer.SaveGeometryNodes(s, true);

                        using (Stream s2 = archive.serialize_overwrite(GeometryNodeDataKey))
                        {
                            s.Position = 0;
                            s.CopyTo(s2);
                        }
                    }

                    // Geometry goes into the archive database after the node stream that refers to
                    // it.
                    node_writer.save_geometries_in_database(archive.database);

                    #region Selection graph data

                    project.GeomGraph.GeometryDisplayControl.save_in_archive(SelectionGroupsKey, archive);

                    project.LongActionHandler.KeepAlive();

                    #endregion

                    var bwriter = new BlockModelWriter(project);
                    bwriter.SaveBlockModels(archive);

                    TexturesSaveLoad.SaveNodeTexutreMappingModels(archive, project);
                    TexturesSaveLoad.SaveNodeAppliedTextures(archive, project);

                    #region Geosynthetics

                    if (project.ProjectUserDefinedGeosyntheticFiles.Any())
                    {
                        for (int i = 0; i < project.ProjectUserDefinedGeosyntheticFiles.Count; i++)
                        {
                            // Each path serves as both the entry name and the source file, which
                            // is the name load later extracts by.
                            archive.create_file_from_file(project.ProjectUserDefinedGeosyntheticFiles[i], project.ProjectUserDefinedGeosyntheticFiles[i]);
                        }
                    }

                    #endregion

                    // The saved-format version is set only after all entries have been written.
                    project.file_saved_version = 3.0;

                    project.GeomGraph.release_nonpersistent_geometry_in_memory();

                    // success is set before the results-folder cleanup, so the method still
                    // reports success if that cleanup fails.
                    success = true;

                    project.LongActionHandler.KeepAlive();

                    // The results folder sits next to the project file and takes its name without
                    // the extension; for example, dir\model.ext gives dir\model.
                    string ResultsFolder = Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(project.Location) + Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar + Alphaleonis.Win32.Filesystem.Path.GetFileNameWithoutExtension(project.Location);
                    if (!project.ResultsAvailable)
                    {
                        // Delete the results folder when no results are available
                        if (Alphaleonis.Win32.Filesystem.Directory.Exists(ResultsFolder))
                        {
                            // The folder and all of its contents are deleted.
                            Alphaleonis.Win32.Filesystem.Directory.Delete(ResultsFolder, true);
                        }
                    }
                }));
            });

            return success;
        }
    }
}
