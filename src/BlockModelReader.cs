/*
 * Loads saved block-model strength functions from a serialized hierarchical document into the
 * project. The ReadBlockModels overloads open the data from an archive entry or a file. ReadHeader
 * starts the load and keeps the document and its root object in fields. The version metadata then
 * picks the v1 or v2 path. Each path reads a model count and runs a worker through the project's
 * long-action handler; the worker reads one object element per model and builds a
 * BlockModelStrengthFunction on the GUI thread. The v2 path also pulls each model's block data
 * from its own archive entry and maps short material indexes through GetMaterialMap.
 */
using System;
using System.IO;
using RFC;
using RFC.BlockModel; //should be mostly RFC BlockModel things. 
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Linq;
using System.Globalization;

namespace Slide3
{
    /// <summary>
    /// This class assumes that the assignments of material IDs to material
    /// data objects has not changed from when it was loaded. 
    /// </summary>
    internal class BlockModelReader
    {
        /// <summary>
        /// Gives access to the long-action handler, the function library and the materials library
        /// that the loaded functions are placed into.
        /// </summary>
        protected SlideProject project;

        /// <summary>
        /// Carries the model count, read from the root object, into the background worker through
        /// DoWorkEventArgs.Argument.
        /// </summary>
        protected class BlockModelReadArgs
        {
            public int numModels;

            public BlockModelReadArgs()
            {
                numModels = 0;
            }
        }

        /// <summary>
        /// Document, root object and current per-model element are shared between the header read,
        /// the worker and the GUI-thread lambdas, so ReadHeader must run before either worker.
        /// </summary>
        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shRootObject;
        protected SerialHierarchicalObjectElement _shCurrentNodeObject;


        public BlockModelReader(SlideProject project_)
        {
            project = project_;
        }

        protected void ReadHeader(Stream stream, string rootLabel, out string log)
        {
            // A null label falls back to the root label the writer uses, so files saved by
            // BlockModelWriter open without naming it.
            if (rootLabel == null) rootLabel = BlockModelWriter.SLIDE_MODEL_BLOCK_MODEL_FILE_ROOT_LABEL;
            _shDoc = new SerialHierarchicalDocumentWithMetadata();
            _shRootObject = _shDoc.beginLoad(stream, rootLabel, out log);
        }

        /// <summary>
        ///  Reads all available block models. 
        /// </summary>
        public bool ReadBlockModels(Stream stream, out string log)
        {
            // The header has to be loaded first, because the version is read from the document
            // metadata that beginLoad fills.
            ReadHeader(stream, null, out log);
            // Now check the version. 
            string ss;
            double version;
            // The writer stores 2.0 under this key with "F3" formatting. If the key is missing or
            // the text does not parse, no reader runs and the method returns false with a message.
            if (_shDoc.Metadata.TryGetValue("SLIDE3_BLOCK_MODEL_VERSION_LABEL", out ss))
            {
                if (double.TryParse(ss, NumberStyles.Float, CultureInfo.InvariantCulture, out version))
                {
                    // Parsing is culture-invariant, so "2.000" gives 2.0 and takes the v2 path;
                    // anything below 2.0, such as 1.0, takes v1.
                    if (version < 2.0)
                        return ReadBlockModelsv1(stream, out log);
                    else
                        return ReadBlockModelsv2(stream, out log);
                }
            }

            log = "Failed to read block model parameters";
            return false;
            
        }

        /// <summary>
        ///  Reads all available block models. 
        /// </summary>
        private bool ReadBlockModelsv1(Stream stream, out string log)
        {
           project.LongActionHandler.SetupLongAction("Reading block models",true);
            BlockModelReadArgs args = new BlockModelReadArgs();
            // A root object with nothing in it means no models were saved, which counts as a
            // successful read.
            if (_shRootObject.getIsEndOfObject())
            {
                log = "";
                return true;
            }
            // This count is what the writer writes in its header (0 or 1), and the worker loops
            // that many times.
            args.numModels = _shRootObject.ReadInt32();
            // The worker reports its outcome through the worker's Result. Only a boxed true counts
            // as success; null or false sets the failure result.
            bool? bkRes = project.LongActionHandler.DoLongAction(read_block_models_in_bk, args)
              as bool?;
            bool reslt = true;
            if (bkRes == null || bkRes == false)
            {
                log = "Could not read block models.";
                reslt = false;
            }
            // The document load is ended whether or not the worker succeeded.
            _shDoc.endLoad(false);
            log = "";

            return reslt;
        }


        /// <summary>
        /// Same flow as the v1 reader, but it hands the worker the v2 routine, which also extracts
        /// block data from the archive.
        /// </summary>
        private bool ReadBlockModelsv2(Stream stream, out string log)
        {
            project.LongActionHandler.SetupLongAction("Reading block models", true);
            BlockModelReadArgs args = new BlockModelReadArgs();
            if (_shRootObject.getIsEndOfObject())
            {
                log = "";
                return true;
            }
            args.numModels = _shRootObject.ReadInt32();
            bool? bkRes = project.LongActionHandler.DoLongAction(read_block_models_in_bk_V2, args)
              as bool?;
            bool reslt = true;
            if (bkRes == null || bkRes == false)
            {
                log = "Could not read block models.";
                reslt = false;
            }
            _shDoc.endLoad(false);
            log = "";

            return reslt;
        }

        public bool ReadBlockModels(RFC.IO.Archiver archive, out string log)
        {

            // Stores the archive for the v2 worker, which extracts each model's block file from
            // it; the file-name overload does not assign this field.
            this.archive = archive;
            if (archive.file_exists("block_model"))
            {
                using (Stream stream = archive.deserialize("block_model"))
                {
                    return ReadBlockModels(stream, out log);
                }
            }
            else
            {
                log = "Could not read block models.";
                return false;
            }
        }

        private RFC.IO.Archiver archive;
        /// <summary>
        /// Opens the file and reads it through the stream overload; a missing file gives false and
        /// "File does not exist".
        /// </summary>
        public bool ReadBlockModels(String bmFileName, out string log)
        {
            log = null;
            if (System.IO.File.Exists(bmFileName))
            {
                using(FileStream stream = System.IO.File.OpenRead(bmFileName))
                {
                    return ReadBlockModels(stream, out log);
                }
            }
            else
            {
                log = "File does not exist";
                return false;
            }
        }

        /// <summary>
        /// Background body for v1 files. It reads each model's element, has the GUI thread rebuild
        /// the function from it, and sets the worker's Result to true or false.
        /// </summary>
        protected void read_block_models_in_bk(object sender, DoWorkEventArgs e)
        {
            RFCBackgroundWorker bw = sender as RFCBackgroundWorker;
            BlockModelReadArgs args = e.Argument as BlockModelReadArgs;
            Stopwatch timer = new Stopwatch();
            timer.Restart();
            bool result = true;
            try
            {
                // Returning here skips the final progress report and the Result assignment below.
                if (_shRootObject.getIsEndOfObject())
                {
                    return;
                }

                // Any existing block model function is cleared before loading. Because each loaded
                // model then replaces the function, the last model read is the one left in the
                // library.
                if (args.numModels > 0)
                {
                    project.LongActionHandler.ExecOnGUI((Action)
                      (() =>
                        {
                            project.functionLibrary.BlockModelFunction = null;
                        }));
                }

                for (int indx = 0; indx < args.numModels; indx++)
                {
                    // The element is kept in a field so the GUI-thread lambda below can
                    // deserialize it.
                    _shCurrentNodeObject = _shRootObject.ReadObjectElement();
                    project.LongActionHandler.ExecOnGUI((Action)
                      (() =>
                      {
                          BlockModelStrengthFunction func =
                            new BlockModelStrengthFunction();
                          // After the function is rebuilt from the element, its material list is
                          // refreshed and a material dictionary is built from the materials
                          // library in its current order.
                          func.fromSerialObject(_shCurrentNodeObject, _shDoc);
                          func.UpdateMaterialList();
                          project.functionLibrary.BlockModelFunction = func;
                          func.CreateMaterialDictionary(project.MaterialsLibrary.Cast<MaterialData>().ToList());
                          project.TempBlockModelStrengthFunction = func;
                      }));

                    // Leftover data in the element means the model was not fully consumed; the
                    // read is marked failed and the loop stops.
                    if (!_shCurrentNodeObject.getIsEndOfObject())
                    {
                        result = false;
                        timer.Stop();
                        break;
                    }

                    // Progress is reported at most about every 100 ms, to avoid flooding the UI
                    // with updates.
                    if (bw != null && timer.ElapsedMilliseconds > 100)
                    {
                        // The value is kept at least 1 so the first update shows movement. For
                        // example, with 4 models and indx 1 the value is 25, and with indx 0 it is
                        // 1.
                        int progress = Math.Max(1, (int)(100.0 * ((double)indx / (double)args.numModels)));
                        bw.ReportProgress(progress);
                        timer.Restart();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from reading or from the GUI-thread work ends the read with Result
                // false instead of propagating.
                result = false;
            }
            finally
            {
                timer.Stop();
            }
            if (bw != null)
            {
                bw.ReportProgress(100);
                bw.Result = result;
            }

            return;
        }

        /// <summary>
        /// Background body for v2 files. It follows the same steps as the v1 worker, but after
        /// deserializing each function it loads the block data from a separate archive entry.
        /// </summary>
        protected void read_block_models_in_bk_V2(object sender, DoWorkEventArgs e)
        {
            RFCBackgroundWorker bw = sender as RFCBackgroundWorker;
            BlockModelReadArgs args = e.Argument as BlockModelReadArgs;
            Stopwatch timer = new Stopwatch();
            timer.Restart();
            bool result = true;
            try
            {
                if (_shRootObject.getIsEndOfObject())
                {
                    return;
                }

                if (args.numModels > 0)
                {
                    project.LongActionHandler.ExecOnGUI((Action)
                      (() =>
                      {
                          project.functionLibrary.BlockModelFunction = null;
                      }));
                }

                for (int indx = 0; indx < args.numModels; indx++)
                {
                    _shCurrentNodeObject = _shRootObject.ReadObjectElement();
                    project.LongActionHandler.ExecOnGUI((Action)
                      (() =>
                      {
                          BlockModelStrengthFunction func =
                            new BlockModelStrengthFunction();
                          func.fromSerialObject(_shCurrentNodeObject, _shDoc);
                          // This string is the archive entry name the writer appends after the
                          // function's data ("block_model_" plus the function's UUID). Reading it
                          // is part of consuming the element before the end-of-object check below.
                          string filename = _shCurrentNodeObject.ReadString();
                          string tempFilename = System.IO.Path.GetTempFileName();
                          // The entry is copied to a temporary file because
                          // FileWriterHelper.ReadBlockModel takes a file name rather than a
                          // stream.
                          archive.extract_file(filename, tempFilename);
                          
                          // The short indexes map to material IDs by position in the current
                          // materials library, as BlockModelWriter numbers them, which assumes the
                          // library order has not changed since saving.
                          var mapping = GetMaterialMap();
                          // The mapping turns each stored short index back into a material ID, so
                          // the new block model refers to library materials.
                          var bmNew = Slide3BlockModel.FileWriterHelper.ReadBlockModel(
                            tempFilename, mapping);
                          func.BlockModelNew = bmNew;
                          func.UpdateMaterialList();
                          project.functionLibrary.BlockModelFunction = func;
                          func.CreateMaterialDictionary(project.MaterialsLibrary.Cast<MaterialData>().ToList());
                          project.TempBlockModelStrengthFunction = func;
                      }));

                    if (!_shCurrentNodeObject.getIsEndOfObject())
                    {
                        result = false;
                        timer.Stop();
                        break;
                    }

                    if (bw != null && timer.ElapsedMilliseconds > 100)
                    {
                        int progress = Math.Max(1, (int)(100.0 * ((double)indx / (double)args.numModels)));
                        bw.ReportProgress(progress);
                        timer.Restart();
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                timer.Stop();
            }
            if (bw != null)
            {
                bw.ReportProgress(100);
                bw.Result = result;
            }

            return;
        }

        /// <summary>
        /// Builds the index-to-ID table the v2 reader needs. Each MaterialData in the library gets
        /// its position as key; for example, a library of A, B, C gives {0:A, 1:B, 2:C}. This is
        /// the inverse of the writer's ID-to-index table.
        /// </summary>
        Dictionary<short, string> GetMaterialMap()
        {
            var ret = new Dictionary<short, string>();
            var matUsedList = project.MaterialsLibrary
                                 .OfType<MaterialData>().ToList();

            // Only MaterialData entries are counted, matching the OfType filter the writer uses,
            // so both sides number the same list.
            for (short i = 0; i < matUsedList.Count; i++)
            {
                ret[i] = matUsedList[i].ID;
            }
            return ret;
        }


    }
}
