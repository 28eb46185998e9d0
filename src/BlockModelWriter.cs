using System;
using Alphaleonis.Win32.Filesystem;
using System.Collections.Generic;
using RFC;
using RFC.BlockModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Linq;
using System.Diagnostics;

namespace Slide3
{

    /// <summary>
    /// This class assumes that the assignments of material IDs to material
    /// data objects has not changed from when it was loaded. 
    /// </summary>
    internal class BlockModelWriter
    {
        protected SlideProject project;
        public const string SLIDE_MODEL_BLOCK_MODEL_FILE_VERSION_LABEL = "SLIDE_MODEL_BLOCK_MODEL_FILE_VERSION";
        public const double SLIDE_MODEL_BLOCK_MODEL_FILE_VERSION = 1.0;
        public const string SLIDE_MODEL_BLOCK_MODEL_FILE_ROOT_LABEL = "SLIDE_MODEL_BLOCK_MODEL";
        public const short empty_mat = -1;
        public const short UNUSED_MAT_INDEX = -2;
        protected SerialHierarchicalDocumentWithMetadata _shDoc;
        protected SerialHierarchicalObjectElement _shRootObject;
        protected SerialHierarchicalObjectElement _shCurrentNodeObject;

        private string log;

        private RFC.IO.Archiver archive;

        public BlockModelWriter(Project project_)
        {
            project = project_ as SlideProject;
        }

        

        /// <summary>
        ///  Save all available block models. 
        /// </summary>
        public void SaveBlockModels(RFC.IO.Archiver archive)
        {
            this.archive = archive;
            if (project.functionLibrary.HasBlockModels())
            {
                using (System.IO.MemoryStream memoryTemp = new System.IO.MemoryStream())
                {
                    // The data is built in memory first so the archive entry is only opened once
                    // the write has finished.
                    SaveBlockModelTableOfContents(memoryTemp);
                    using (System.IO.Stream blockModelStream = archive.serialize_overwrite("block_model"))
                    {
                        memoryTemp.Position = 0;
                        memoryTemp.CopyTo(blockModelStream);
                    }
                }
            }
        }

        private void SaveBlockModelTableOfContents(System.IO.Stream stream)
        {
           
            WriteHeader(stream);
            project.LongActionHandler.SetupLongAction("Writing block models", true);
            project.LongActionHandler.DoLongAction(WriteBody, null);
            // Keeps the progress display alive for 1000 before the document is closed.
            project.LongActionHandler.KeepAlive(1000);
            WriteFooter();
        }

        /// <summary>
        ///  Save all available block models. 
        /// </summary>

        public void SaveBlockModels(String bmFileName)
        {
            // Creates or truncates the file and writes nothing to it.
            using (File.Create(bmFileName))
            { }
        }


        protected void WriteHeader(System.IO.Stream stream)
        {
            _shDoc = new SerialHierarchicalDocumentWithMetadata();
            _shRootObject = _shDoc.beginSave(stream, SLIDE_MODEL_BLOCK_MODEL_FILE_ROOT_LABEL, ref log);
            // Writes the model count, 0 or 1. The readers loop that many times, so at most one
            // model is stored, and only one whose materials are in the library, as WriteBody
            // writes it.
            bool hasModel = project.functionLibrary.HasBlockModels();
            if (hasModel)
            {
                project.functionLibrary.BlockModelFunction.CreateMaterialDictionary(project.MaterialsLibrary.OfType<MaterialData>().ToList());
                hasModel = project.functionLibrary.BlockModelFunction.MatDataList.Count > 0;
            }
            _shRootObject.Write(hasModel ? 1 : 0);
            // Version 2.0 sends readers to the format that uses separate archive entries.
            _shDoc.addVersionMetadata("SLIDE3_BLOCK_MODEL_VERSION_LABEL", 2.0, "F3");
        }

        protected void WriteBody(object sender, DoWorkEventArgs e)
        {
            RFCBackgroundWorker bw = sender as RFCBackgroundWorker;
            Stopwatch timer = new Stopwatch();
            timer.Restart();
            if (bw == null)
                return;
            bw.LongActionHandler.ExecOnGUI((Action)
              (() =>
              {
                  // Maps each library material ID to its position in the materials library, the
                  // numbering BlockModelReader.GetMaterialMap reads back.
                  Dictionary<string, short> tempDict = new
                  Dictionary<string, short>();

                  var matLibList = project.MaterialsLibrary
                                     .OfType<MaterialData>().ToList();
                  for (short i = 0; i < matLibList.Count; i++)
                  {
                      tempDict[matLibList[i].ID] = i;
                  }


                  var currentBlockModelFunction = project.functionLibrary.BlockModelFunction;

                  // When there is no function, or it has no blocks or materials, nothing is
                  // written after the count, which WriteHeader then set to 0.
                  if (currentBlockModelFunction == null)
                  {
                      return;
                  }
                  currentBlockModelFunction.CreateMaterialDictionary(matLibList);

                  if (
                       (!currentBlockModelFunction.ContainsBlocks)
                       || (currentBlockModelFunction.MatDataList == null)
                       || (currentBlockModelFunction.MatDataList.Count < 1)
                      )
                  {
                      return;
                  }

                  var dict = new
                    Dictionary<string, short>(tempDict);
                  // perform any writing tasks. 
                  _shCurrentNodeObject = _shRootObject
                    .beginWriteNewObject(currentBlockModelFunction.Name);
                  currentBlockModelFunction.toSerialObject(_shCurrentNodeObject, _shDoc);

                  var uuid = GenerateBlockModelDatabaseKey(currentBlockModelFunction);

                  // The archive key is written last inside the node, where the v2 reader's
                  // ReadString expects it.
                  _shCurrentNodeObject.Write(uuid);

                  // Serialize block model in another container. 
                  _shRootObject.endWriteNewObject();

                  // given the used material list, write out the file with the block model
                  // to a temporary file, then transfer it to an entry in the ZIP file.
                  var tempFileName = Path.GetTempFileName();
                  Slide3BlockModel.FileWriterHelper.WriteBlockModel
                    (currentBlockModelFunction.BlockModelNew, tempFileName, dict);
                  archive.create_file_from_file(uuid, tempFileName);
                  File.Delete(tempFileName);
                  if (bw != null)
                  {
                      bw.ReportProgress(100);
                      bw.Result = true;
                  }
              }));
        }

        /// <summary>
        /// Generates a unique database key given the block model given.
        /// </summary>
        string GenerateBlockModelDatabaseKey(BlockModelStrengthFunction func)
        {
            // The key depends only on UUID, so saving the same function again overwrites the same
            // entry.
            return "block_model_" + func.UUID;
        }

        protected void WriteFooter()
        {
            _shDoc.endSave(true);
        }
    }
}
