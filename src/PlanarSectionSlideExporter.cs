/*
 * Builds a zipped multi-scenario .slmd package from a list of section planes: a shared properties
 * file, a manager file listing one model per section, and per-section scenario and optional
 * block-model files, each written to a temporary path and then added to the archive under its
 * final entry name. The constructor picks the groundwater method and water grid used most by the
 * project's materials and fills the property-index lookup. Before the properties file is written,
 * the material library is converted: discrete-function materials get one resampled 2D copy per
 * section, anisotropic materials are split into two Mohr-Coulomb materials plus a generalized
 * anisotropic function and material, and block-model materials are left out. The converted lists
 * and lookups are kept in instance fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alphaleonis.Win32.Filesystem;
using BlockModelSectionCreatorInterop;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using EntityOperators;
using RFC;
using Point = System.Windows.Point;

namespace Slide3
{
    public partial class PlanarSectionSlideExporter : PlanarSectionExporter
    {
        /// <summary>
        /// Keys are a strength-class name joined to a property name, or a bare property name for
        /// properties common to all strengths; values are target property indices. The constructor
        /// fills it once, and Dictionary.Add would throw on a second fill.
        /// </summary>
        private Dictionary<string, int> _slide2PropDict = new Dictionary<string, int>();
        private double _epsilon = 0.001;
        /// <summary>
        /// Materials written to the properties file: unchanged library materials, the per-section
        /// discrete-function copies, and the materials produced from anisotropic ones.
        /// </summary>
        private List<MaterialData> _lstMaterialsToExport = new List<MaterialData>();
        /// <summary>
        /// One resampled 2D function per discrete-function material and section, each referenced by
        /// UUID from its matching copy in _lstMaterialsToExport.
        /// </summary>
        private List<DiscreteFunctionStrengthFunction> _lstNewDiscreteFunctions = new List<DiscreteFunctionStrengthFunction>();
        /// <summary>
        /// Starts as clones of the project's generalized anisotropic functions, then gains one
        /// function per anisotropic material; the names are made unique in place before writing.
        /// </summary>
        private List<GeneralizedAnisotropicStrengthFunction> _lstNewGeneralizedAnisotropicFunctions = new List<GeneralizedAnisotropicStrengthFunction>();
        /// <summary>
        /// Maps each discrete-function library material to its 2D copy for each section.
        /// </summary>
        private Dictionary<MaterialData, Dictionary<SlideSectionPlaneNodeData, MaterialData>> _oldToNewDiscreteFnMatLookup = new Dictionary<MaterialData, Dictionary<SlideSectionPlaneNodeData, MaterialData>>();
        Dictionary<string, string> _issues = new Dictionary<string, string>();
        public Dictionary<string, string> Issues { get => _issues; set => _issues = value; }
        private Dictionary<string, int> _lstAnisoSurfaceIDs = new Dictionary<string, int>();
        /// <summary>
        /// Keeps this default message until a failing step overwrites it; some false returns from
        /// ExportMultiScenarioFile leave it unchanged.
        /// </summary>
        public string FailureReason = "Unknown error exporting to Slide2.";

        public PlanarSectionSlideExporter(SlideProject project, Stage currentStage, bool exportFailureSurface, bool geomCleanup, string selectedTensionCrackID, string selectedSlopeLimitID, string selectedUserDefinedSurfaceID, IV1BCMesher mesher)
        {
            _project = project;
            this._currentStage = currentStage;
            this._exportFailureSurface = exportFailureSurface;
            this._geomCleanup = geomCleanup;
            this._selectedTensionCrackID = selectedTensionCrackID;
            this._selectedSlopeLimitID = selectedSlopeLimitID;
            this._selectedUserDefinedSurfaceID = selectedUserDefinedSurfaceID;
            initSlide3ToSlide2EnumStringConverterDictionary();

            // Tallies how many used materials pick each groundwater method. Only these three keys
            // exist, so the increment below throws KeyNotFoundException for a material with any
            // other method.
            Dictionary<GroundwaterSettings.GroundwaterMethod, int> count = new Dictionary<GroundwaterSettings.GroundwaterMethod, int>()
            {
                {GroundwaterSettings.GroundwaterMethod.WATER_SURFACES, 0  },
                {GroundwaterSettings.GroundwaterMethod.RU_COEFFICIENT, 0  },
                {GroundwaterSettings.GroundwaterMethod.GRIDS, 0  }
            };

            // Counts, among grid-based materials only, how often each water grid ID is used.
            Dictionary<string, int> gridCount = new Dictionary<string, int>();

            // Entries in UsedProperties that are not MaterialData are skipped by the pattern
            // match.
            foreach (object o in project.UsedProperties)
            {
                if (o is MaterialData material)
                {
                    count[material.groundwaterMethod]++;

                    if (material.groundwaterMethod == GroundwaterSettings.GroundwaterMethod.GRIDS)
                    {
                        if (gridCount.ContainsKey(material.WaterGridID))
                        {
                            gridCount[material.WaterGridID]++;
                        }
                        else
                        {
                            gridCount.Add(material.WaterGridID, 1);
                        }
                    }
                }
            }

            // The most frequent method is chosen; e.g. counts of 2 water surfaces, 0 Ru and 5
            // grids select GRIDS.
            _exportedWaterMethod = DictionaryUtil.GetKeyOfGreatestValue(count);
            // With no grid-based materials, both the grid ID and the grid stay null.
            if (gridCount.Count != 0)
            {
                _exportedWaterGridID = DictionaryUtil.GetKeyOfGreatestValue(gridCount);
                // The grid is kept only when the ID resolves to a point-set node; otherwise
                // _exportedWaterGrid stays null while the ID is still set.
                if (_exportedWaterGridID != null && project.SlideModelGraph.getNodeFromID(_exportedWaterGridID) is PWPPointSetNode pointSetNode)
                {
                    _exportedWaterGrid = pointSetNode.AppliedProperties.GetFirstOfType<PWPPointSetData>();
                }
            }

            _mesher = mesher;
        }

        private readonly IV1BCMesher _mesher;
        private SlideProject _project;

        private PWPPointSetData _exportedWaterGrid;
        private string _exportedWaterGridID;
        private GroundwaterSettings.GroundwaterMethod _exportedWaterMethod;

        private bool _exportFailureSurface;
        private bool _geomCleanup;
        private string _selectedTensionCrackID;
        private string _selectedSlopeLimitID;
        private string _selectedUserDefinedSurfaceID;

        double _minX, _minY, _maxX, _maxY;

        /// <summary>
        /// Method flags are distinct powers of two, so they can be OR-ed into one mask and tested
        /// with &amp;, e.g. SL_BISHOP | SL_SPENCER = 2 + 8 = 10.
        /// </summary>
        const long SL_METHOD_NONE = 0;
        const long SL_ORDINARY = 1;
        const long SL_BISHOP = 2;
        const long SL_JANBU = 4;
        const long SL_SPENCER = 8;
        const long SL_CORP1 = 16;
        const long SL_CORP2 = 32;
        const long SL_LOWE = 64;
        const long SL_GLE = 128;
        const long SL_JANBU_CORRECTED = 256;
        const long SL_SARMA = 512;

        const string BOUNDARY_SIMPLIFICATION_ISSUE_KEY = "Boundary Simplification";
        const string BOUNDARY_SIMPLIFICATION_ISSUE_VALUE = "Failed to complete boundary simplification on the Slide2 model.";
        /// <summary>
        /// Several keys share an index, such as the Mohr-Coulomb and anisotropic first cohesion,
        /// because the strength-class prefix keeps their keys apart; the indices are the target
        /// format's own and are copied as given.
        /// </summary>
        private void initSlide3ToSlide2EnumStringConverterDictionary()
        {
            var propDict = _slide2PropDict;
            propDict.Add("UnitWeight", 2);
            propDict.Add("SaturatedWeight", 3);
            propDict.Add("ShearStrengthFactor", 47);

            propDict.Add("MohrCoulombStrengthCohesion", 0);
            propDict.Add("MohrCoulombStrengthPhi", 1);

            propDict.Add("AnisotropicStrengthCohesion1", 0);
            propDict.Add("AnisotropicStrengthPhi1", 1);
            propDict.Add("AnisotropicStrengthCohesion2", 4);
            propDict.Add("AnisotropicStrengthPhi2", 5);
            propDict.Add("AnisotropicStrengthDip", 6);

            propDict.Add("VerticalStressRatioStrengthVericalStressRatio", 11);
            propDict.Add("VerticalStressRatioStrengthMinShear", 39);

            propDict.Add("BartonBandisStrengthJcs", 13);
            propDict.Add("BartonBandisStrengthJrc", 12);
            propDict.Add("BartonBandisStrengthPhir", 14);

            propDict.Add("GeneralizedHoekBrownStrengthIntactCompressiveStrength", 7);
            propDict.Add("GeneralizedHoekBrownStrengthGSI", 26);
            propDict.Add("GeneralizedHoekBrownStrengthIntactRockConstantMI", 27);
            propDict.Add("GeneralizedHoekBrownStrengthDisturbanceFactorD", 28);

            propDict.Add("PowerCurveStrengthPC_a", 15);
            propDict.Add("PowerCurveStrengthPC_b", 16);
            propDict.Add("PowerCurveStrengthPC_c", 17);
            propDict.Add("PowerCurveStrengthPC_d", 25);
            propDict.Add("PowerCurveStrengthWaviness", 18);

            propDict.Add("HyperbolicStrengthCohesion", 19);
            propDict.Add("HyperbolicStrengthPhi", 20);

            propDict.Add("DrainedUndrainedStrengthCu", 31);
            propDict.Add("DrainedUndrainedStrengthC_Cu_Ratio", 35);
            propDict.Add("DrainedUndrainedStrengthPhi", 36);

            propDict.Add("SHANSEPStrengthSHANSEP_a", 46);
            propDict.Add("SHANSEPStrengthSHANSEP_s", 45);
            propDict.Add("SHANSEPStrengthSHANSEP_m", 44);
        }

        /// <summary>
        /// Tries the strength-qualified key first, then the bare property name, and returns -1 if
        /// neither exists. For a strength whose type name is MohrCoulombStrength, "Phi" resolves
        /// through "MohrCoulombStrengthPhi" to 1, while "UnitWeight" misses the first lookup and
        /// falls back to 2.
        /// </summary>
        public int Slide3ToSlide2EnumStringConverter(MaterialStrengthType strength_type, string slide3MaterialPropertyName)
        {
            string s = MaterialData.GetTypeFromStrengthType(strength_type).Name;
            int ret = -1;
            if (_slide2PropDict.TryGetValue(s + slide3MaterialPropertyName, out ret) || _slide2PropDict.TryGetValue(slide3MaterialPropertyName, out ret))
            {
                return ret;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns true only when every file was written and zipped. Each file goes to a temporary
        /// path first, and fileTuples pairs that path with its entry name inside the archive. The
        /// archive is created only after all of the files exist.
        /// </summary>
        public bool ExportMultiScenarioFile(string multiScenarioFilePath, IList<SlideSectionPlaneNodeData> scenarios)
        {

            string extension = Alphaleonis.Win32.Filesystem.Path.GetExtension(multiScenarioFilePath);
            string filename = Alphaleonis.Win32.Filesystem.Path.GetFileNameWithoutExtension(multiScenarioFilePath);

            CheckSlide2InstalledVersion();
            
            // The extension test is case-sensitive; any other extension, including ".SLMD",
            // returns false without setting FailureReason.
            if (extension == ".slmd")
            {
                IList<Tuple<string, string>> fileTuples = new List<Tuple<string, string>>();
                //Save properties file
                string propertiesTempPath = TemporaryPersistence.get_temp_file("", ".slsp");
                // Writing the properties file also fills the converted material and function lists
                // in the instance fields, and this happens before any scenario file is written.
                if (SavePropertiesFile(propertiesTempPath, scenarios))
                {
                    fileTuples.Add(Tuple.Create(propertiesTempPath, filename + ".slsp"));
                }
                else
                {
                    this.FailureReason = "Error: Unable to export due to inability to save properties file.";
                    return false;
                }
                
                //Save multi doc manager
                string multiDocManagerTempPath = TemporaryPersistence.get_temp_file("", ".slmm");
                // The manager lists each scenario's file as sectionExportID.slsc, which matches
                // the entry names added in the loop below.
                if(SaveMultiDocManagerFile(multiDocManagerTempPath, multiScenarioFilePath, scenarios))
                {
                    fileTuples.Add(Tuple.Create(multiDocManagerTempPath, filename + ".slmm"));
                }
                else
                {
                    this.FailureReason = "Error: Unable to export due to inability to save properties file.";
                    return false;
                }

                //Save scenario files
                foreach (SlideSectionPlaneNodeData scenario in scenarios)
                {
                    // Each section yields a scenario entry named by its sectionExportID, and its
                    // block-model entry uses the same base name. Two sections with the same export
                    // ID would therefore produce two entries with the same name.
                    string scenarioTempPath = TemporaryPersistence.get_temp_file("", ".slsc");
                    string scenarioName;
                    //Save Scenarios
                    if (this.SaveScenarioFile(scenarioTempPath, scenario, out scenarioName))
                    {
                        fileTuples.Add(Tuple.Create(scenarioTempPath, scenarioName + ".slsc"));
                    }
                    else
                    {
                        // A failed scenario write ends the export without setting FailureReason,
                        // and temp files already written are not zipped.
                        return false;
                    }

                    // Block-model section files are added only when the project's active
                    // block-model strength function exists and contains blocks; this check runs
                    // again for every section.
                    if (_project.GetActiveBlockModelStrengthFunction() != null && _project.GetActiveBlockModelStrengthFunction().ContainsBlocks)
                    {
                        //Save Scenario Block Models
                        scenarioTempPath = TemporaryPersistence.get_temp_file("", ".slscbm");
                        if (this.SaveBlockModelSectionFile(scenarioTempPath, scenario))
                        {
                            fileTuples.Add(Tuple.Create(scenarioTempPath, scenarioName + ".slscbm"));
                        }
                        else
                        {
                            return false;
                        }
                    }

                }

                if (!CreateZipFile(multiScenarioFilePath, fileTuples))
                {
                    this.FailureReason = "Error: Unable to export due to inability to create zip file.";
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// File.Create overwrites any existing file at filePath. Entries are added in list order,
        /// and each is read from its temporary file. Any exception from creating the file or adding
        /// an entry shows a message box and returns false.
        /// </summary>
        private bool CreateZipFile(string filePath, IList<Tuple<string, string>> lstFilePaths)
        {
            try
            {
                using (FileStream zipToOpen = Alphaleonis.Win32.Filesystem.File.Create(filePath))
                {
                    using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(zipToOpen, System.IO.Compression.ZipArchiveMode.Create))
                    {
                        foreach (Tuple<string, string> fileTuple in lstFilePaths)
                        {
                            string filetoAdd = fileTuple.Item1;
                            string entryName = fileTuple.Item2;

                            archive.CreateEntryFromFile(filetoAdd, entryName);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("File: " + filePath + " is already in use by another program.");
                return false;
            }


            return true;
        }

        /// <summary>
        /// scenarioName is assigned before writing, so the caller receives it even when the write
        /// fails. Disposing the writer at the end of the using block flushes the file before it is
        /// zipped.
        /// </summary>
        private bool SaveScenarioFile(string filePath, SlideSectionPlaneNodeData item, out string scenarioName)
        {
            bool success = true;
            scenarioName = item.sectionExportID;
            using (StreamWriter outputFile = new StreamWriter(Alphaleonis.Win32.Filesystem.File.Create(filePath)))
            {
                SimpleFileWriter fileWriter = new SimpleFileWriter(outputFile);
                success &= WriteScenarioFile(fileWriter, item);
            }

            return success;
        }

        /// <summary>
        /// Follows the same pattern as SaveScenarioFile, writing the block-model section data for
        /// one section.
        /// </summary>
        private bool SaveBlockModelSectionFile(string filePath, SlideSectionPlaneNodeData item)
        {
            bool success = true;
            using (StreamWriter outputFile = new StreamWriter(Alphaleonis.Win32.Filesystem.File.Create(filePath)))
            {
                SimpleFileWriter fileWriter = new SimpleFileWriter(outputFile);
                success &= WriteBlockModelSectionFile(fileWriter, item);
            }

            return success;
        }

        private bool SaveMultiDocManagerFile(string filePath, string multiScenarioFilePath, IList<SlideSectionPlaneNodeData> scenarios)
        {
            bool success = true;
            using (StreamWriter outputFile = new StreamWriter(Alphaleonis.Win32.Filesystem.File.Create(filePath)))
            {
                SimpleFileWriter fileWriter = new SimpleFileWriter(outputFile);
                WriteMultiDocManagerFile(multiScenarioFilePath, scenarios, fileWriter);
            }

            return success;
        }

        /// <summary>
        /// Writes a header, then one data section holding the master archive path, fixed lock and
        /// metadata flags, an empty comment list and one model block per scenario. Model sections
        /// are numbered from 1, so three scenarios give num_models 3 and model_1 to model_3.
        /// </summary>
        private void WriteMultiDocManagerFile(string multiScenarioFilePath, IList<SlideSectionPlaneNodeData> scenarios, SimpleFileWriter fileWriter)
        {
            fileWriter.WriteLine("Slide Multi Doc File:");
            fileWriter.AddOneIndent();
            fileWriter.WriteLine("version: " + 9.0330.ToString());
            fileWriter.RemoveOneIndent();
            fileWriter.WriteLine("");

            fileWriter.StartSection("data");
            // The path is written as passed, wrapped in literal double quotes and not escaped.
            fileWriter.Item("master_filename", '\"' + multiScenarioFilePath + '\"');
            fileWriter.Item("interpret_lock_zoom", "no");
            fileWriter.Item("interpret_lock_method", "no");
            fileWriter.Item("interpret_lock_sf_contours", "no");
            fileWriter.Item("interpret_lock_gw_contours", "no");
            fileWriter.Item("interpret_lock_tools", "no");
            fileWriter.Item("force_save_as", "no");
            fileWriter.Item("m_str_project_title", '\"' + "" + '\"');
            fileWriter.Item("m_str_analysis", '\"' + "" + '\"');
            fileWriter.Item("m_str_author", '\"' + "" + '\"');
            fileWriter.Item("m_str_company", '\"' + "" + '\"');
            fileWriter.StartSection("m_str_comments");
            fileWriter.Item("num", 0);
            fileWriter.EndSection();
            int count = scenarios.Count();
            fileWriter.Item("num_models", count);

            for (int i = 0; i < count; i++)
            {
                SlideSectionPlaneNodeData scenariosGroup = scenarios[i];
                WriteScenarioGroup(fileWriter, i, scenariosGroup);
            }

            fileWriter.EndSection();
        }

        /// <summary>
        /// Each model holds exactly one scenario, scenario_1, whose ID is the section's export ID.
        /// master_scenario_id repeats that ID, so the single scenario is also the model's master.
        /// sc_filename has to equal the .slsc entry name used in ExportMultiScenarioFile.
        /// </summary>
        private void WriteScenarioGroup(SimpleFileWriter fileWriter, int i, SlideSectionPlaneNodeData scenariosGroup)
        {
            fileWriter.StartSection("model_" + (i + 1).ToString());
            // A fresh GUID is made on each call, so model IDs change on every export.
            fileWriter.Item("model_id", '\"' + Guid.NewGuid().ToString() + '\"'); //different guid from the actual scenario id
            fileWriter.Item("model_name", '\"' + scenariosGroup.display_name + '\"');
            fileWriter.Item("model_expanded", "no");
            // Rebuilds a WPF color from the section colour's ARGB channels, so the writer receives
            // a System.Windows.Media.Color.
            fileWriter.Item("model_color", System.Windows.Media.Color.FromArgb(scenariosGroup.color.A, scenariosGroup.color.R, scenariosGroup.color.G, scenariosGroup.color.B));
            fileWriter.Item("num_scenarios", 1);
            fileWriter.StartSection("scenario_1");
            fileWriter.Item("sc_id", '\"' + scenariosGroup.sectionExportID + '\"');
            fileWriter.Item("sc_name", "Master Scenario");
            fileWriter.Item("sc_filename", '\"' + scenariosGroup.sectionExportID + ".slsc" + '\"');
            fileWriter.Item("sc_synced", "yes");
            fileWriter.Item("sc_visible", "yes");
            fileWriter.Item("sc_will_compute_ss", "yes");
            fileWriter.Item("sc_will_compute_gw", "no");
            fileWriter.Item("gw_required", "no");
            fileWriter.Item("sc_computable", "yes");
            fileWriter.StartSection("sc_arComputeWarnings");
            fileWriter.Item("num", 0);
            fileWriter.EndSection();
            fileWriter.Item("scenario_description", "\"\"");
            fileWriter.Item("disable_compute", "no");
            fileWriter.EndSection();
            fileWriter.Item("master_scenario_id", '\"' + scenariosGroup.sectionExportID + '\"');
            fileWriter.EndSection();
        }

        /// <summary>
        /// The two preparation calls must run before the writers, because they fill
        /// _lstMaterialsToExport, the new function lists and the unique function names. Each writer
        /// still runs after an earlier one fails, since &amp;= on bool always evaluates its right
        /// side; the result is false if any writer returned false.
        /// </summary>
        private bool SavePropertiesFile(string filePath, IList<SlideSectionPlaneNodeData> lstSectionData)
        {
            bool success = true;
            using (StreamWriter outputFile = new StreamWriter(Alphaleonis.Win32.Filesystem.File.Create(filePath)))
            {
                SimpleFileWriter fileWriter = new SimpleFileWriter(outputFile);

                this.CopyMaterialLibraryAndGenerateAdditionalDiscreteFunctions(lstSectionData);
                UpdateGeneralizedAnisotropicFunctionNames();

                success &= WriteSharedModelDescription(fileWriter);
                success &= WriteMaterialsShared(fileWriter);
                success &= WriteStrengthFunctions(fileWriter);
                success &= WriteDiscreteFunctions(fileWriter);
                success &= WriteModifiedSnowdenStrengthFunctions(fileWriter);
                success &= WriteShansepFunctions(fileWriter);
                success &= this.WriteUserDefinedSupports(fileWriter);
                success &= WriteSupports(fileWriter);
                success &= this.WriteRSPileMatAssignments(fileWriter);
                success &= this.WriteRSPilePileData(fileWriter);
                success &= WriteDepthDependentFunctions(fileWriter);
                // Only the first section is passed here, and an empty list makes First() throw
                // InvalidOperationException.
                success &= WriteGenAnisoFunctions(fileWriter, lstSectionData.First());
                success &= WriteInterface(fileWriter);
                success &= WriteGSIParameters(fileWriter);
                success &= WritePropertyColors(fileWriter);
                success &= Write3DBlockModelInfo(fileWriter);
            }

            return success;
        }

        /// <summary>
        /// Makes names unique in list order by appending a counter that restarts at 1 for each
        /// function. Three functions named "Fn" become "Fn", "Fn (1)" and "Fn (2)": the third tries
        /// "Fn" and then "Fn (1)" before it finds "Fn (2)" free.
        /// </summary>
        private void UpdateGeneralizedAnisotropicFunctionNames()
        {
            HashSet<string> usedNames = new HashSet<string>();

            foreach (var anisoFunction in this._lstNewGeneralizedAnisotropicFunctions)
            {
                int count = 1; 
                string originalName = anisoFunction.Name;
                string next_name = anisoFunction.Name;
                while (usedNames.Any(s => s == next_name)) next_name = string.Format("{0} ({1})", originalName, count++);
                usedNames.Add(next_name);
                anisoFunction.Name = next_name;
            }
        }

        /// <summary>
        /// Returns 0 whatever sections are passed.
        /// </summary>
        private double GetModelElevation(IList<SlideSectionPlaneNodeData> lstSectionData)
        {
            return 0;
        }

        /// <summary>
        /// Sorts every library material by strength type. Discrete-function materials get one
        /// resampled copy per section, and anisotropic ones are replaced by a generalized
        /// anisotropic material plus two Mohr-Coulomb materials. Block-model materials are dropped,
        /// and all others are exported unchanged.
        /// </summary>
        private void CopyMaterialLibraryAndGenerateAdditionalDiscreteFunctions(IList<SlideSectionPlaneNodeData> lstSectionData)
        {
            SlideFunctionLibrary slideFn = _project.functionLibrary;
            List<MaterialData> lstNewAnisoMats = new List<MaterialData>();
            // Copies (same UUIDs), so that making names unique does not rename the project's own functions.
            _lstNewGeneralizedAnisotropicFunctions = _project.functionLibrary.GeneralizedAnisotropicFunctions.Select(fn => (GeneralizedAnisotropicStrengthFunction)fn.clone()).ToList();
            
            foreach (MaterialData material3D in _project.MaterialsLibrary)
            {
                if(material3D.StrengthType == MaterialStrengthType.DISCRETE_FUNCTION)
                {
                    DiscreteFunctionStrength strength = material3D.Strength as DiscreteFunctionStrength;
                    // The function is found by the ID stored in the material's strength, and the
                    // returned index goes straight into DiscreteFunctions.
                    int ndx = slideFn.get_index_of_function(strength.SelectedFunctionID, false);
                    DiscreteFunctionStrengthFunction discFn = slideFn.DiscreteFunctions[ndx];

                    Dictionary<SlideSectionPlaneNodeData, MaterialData> materialDictionary = new Dictionary<SlideSectionPlaneNodeData, MaterialData>();
                    // Every section gets its own copy, because each copy's function is sampled
                    // over that section's own coverage of the material.
                    foreach (SlideSectionPlaneNodeData sectionData in lstSectionData)
                    {
                        this.Create2DDiscreteFunctionFrom3D(material3D, discFn, sectionData, out MaterialData newMaterial, out DiscreteFunctionStrengthFunction newFunction);

                        if (newMaterial != null)
                        {
                            _lstMaterialsToExport.Add(newMaterial);
                            materialDictionary[sectionData] = newMaterial;
                        }

                        if (newFunction != null)
                        {
                            _lstNewDiscreteFunctions.Add((newFunction));
                        }
                    }
                    // Keyed by the original material object, so a later lookup needs that same
                    // instance.
                    _oldToNewDiscreteFnMatLookup[material3D] = materialDictionary;
                }
                else if(material3D.StrengthType == MaterialStrengthType.ANISOTROPIC_STRENGTH)
                {
                    // The library's MaterialData count is the colour index base for the two
                    // Mohr-Coulomb materials. The generalized material enters the export list now;
                    // its two base materials are added after the loop.
                    this.CreateNewMaterialsFromAnisotropic(
                        material3D,
                        out MaterialData new_mat1,
                        out MaterialData new_mat2,
                        out GeneralizedAnisotropicStrengthFunction new_func,
                        out MaterialData new_mat,
                        _project.MaterialsLibrary.OfType<MaterialData>().Count());
                    _lstMaterialsToExport.Add(new_mat);

                    lstNewAnisoMats.Add(new_mat1);
                    lstNewAnisoMats.Add(new_mat2);

                    _lstNewGeneralizedAnisotropicFunctions.Add(new_func);
                    
                }
                else if (material3D.StrengthType != MaterialStrengthType.BLOCK_MODEL)
                {
                    _lstMaterialsToExport.Add(material3D);
                }
            }

            //We need to add new materials created from anisotropic materials after we've
            //done iterating over the entire list
            foreach (MaterialData mat in lstNewAnisoMats)
            {
                _lstMaterialsToExport.Add(mat);
            }
        }

        /// <summary>
        /// Builds the 2D copy of a discrete-function material for one section: a copy of the
        /// material pointing at a new function. That function's points form a regular grid over the
        /// material's coverage in the section; they are moved into 3D, interpolated from the
        /// original 3D function, moved back into section coordinates and clamped to non-negative
        /// strengths.
        /// </summary>
        private void Create2DDiscreteFunctionFrom3D(
            MaterialData oldMat,
            DiscreteFunctionStrengthFunction oldFunction,
            SlideSectionPlaneNodeData sectionData,
            out MaterialData newMaterial, 
            out DiscreteFunctionStrengthFunction newFunction)
        {
            // The copy keeps the old material's name and colour, so every section's copy looks
            // like the original.
            newMaterial = new MaterialData(_project);
            newMaterial.copyProperties(oldMat);
            newMaterial.Colour = oldMat.Colour;
            newMaterial.Name = oldMat.Name;


            newFunction = new Slide3DiscreteFunctionStrengthFunction();
            newFunction.Name = oldFunction.Name;
            newFunction.DiscreteFunctionType = oldFunction.DiscreteFunctionType;
            newFunction.PointColor = oldFunction.PointColor;

            (newMaterial.Strength as DiscreteFunctionStrength).SelectedFunctionID = newFunction.UUID;

            List<PolygonWithHoles> polygonRegions = GetMaterialCoverageFromSectionData(oldMat,sectionData);

            // Bounds start inverted, so the first polygon vertex sets both min and max.
            // Double.MinValue is the most negative double, not the smallest positive one.
            double minx = Double.MaxValue;
            double miny = Double.MaxValue;
            double maxx = Double.MinValue;
            double maxy = Double.MinValue;
            GetBoundingBoxForPolygonRegions(polygonRegions, ref minx, ref miny, ref maxx, ref maxy);

            // Passed as the resolution to the base grid helper, which returns the grid spacing and
            // point counts for the bounding box.
            int vert_res = 500;

            double gridSizeX;
            double gridSizeY;
            int numPointsX;
            int numPointsY;
            base.GetGridInfoFromBoundary(new Point(minx, miny),
                new Point(maxx, maxy),
                vert_res,
                out gridSizeX,
                out gridSizeY,
                out numPointsX,
                out numPointsY);

            // Maps section-plane coordinates at z = 0 into world 3D, where the original function's
            // points live.
            Transformation sectiondataTo3DTFM = sectionData.Get2DWorldSpaceTo3DTransform();

            DelayedObservableCollection<DiscreteFunctionPoints> lstGridPts = new DelayedObservableCollection<DiscreteFunctionPoints>();
            // Points are added column by column, with x in the outer loop and y in the inner one.
            // With minx 0 and gridSizeX 2, i = 3 gives x = 6 for every j.
            for(int i = 0; i < numPointsX; i++)
            {
                for(int j = 0; j < numPointsY; j++)
                {
                    Point3D pt3d = new Point3D(minx + i * gridSizeX, miny + j * gridSizeY, 0);
                    pt3d.TransformBy(sectiondataTo3DTFM);
                    DiscreteFunctionPoints dataPt3d = new DiscreteFunctionPoints();
                    dataPt3d.X = pt3d.X;
                    dataPt3d.Y = pt3d.Y;
                    dataPt3d.Z = pt3d.Z;
                    lstGridPts.Add(dataPt3d);
                }
            }
            // Interpolation runs as a long action whose body ExecOnGUI marshals to the GUI thread.
            // The code after this call treats lstGridPts as already interpolated.
            _project.LongActionHandler.SetupLongAction("Interpolating Discrete Functions", false, false);
            _project.LongActionHandler.DoLongAction(
                (sender, e) =>
                {
                    RFCBackgroundWorker bw = sender as RFCBackgroundWorker;

                    ((RFCBackgroundWorker)sender).LongActionHandler.ExecOnGUI(new Action(() =>
                    {
                        this.Interpolate2DDiscFnGridFrom3DFn(oldFunction, lstGridPts, bw); }
                    ));
                }, null);

            try
            {
                // Invert changes the transform in place, turning it into the world-to-section
                // mapping that brings every point back into section coordinates.
                sectiondataTo3DTFM.Invert();

                foreach (DiscreteFunctionPoints dataPt3d in lstGridPts)
                {
                    Point3D pt2d = new Point3D(dataPt3d.X, dataPt3d.Y, dataPt3d.Z);
                    pt2d.TransformBy(sectiondataTo3DTFM);
                    dataPt3d.X = pt2d.X;
                    dataPt3d.Y = pt2d.Y;
                    dataPt3d.Z = pt2d.Z;
                }
            } catch (Exception e)
            {

            }

            // Interpolated strengths below zero are clamped, e.g. a cohesion of -0.3 becomes 0,
            // while 12.5 is kept.
            foreach (DiscreteFunctionPoints point in lstGridPts)
            {
                point.C = Math.Max(point.C, 0);
                point.Cu = Math.Max(point.Cu, 0);
                point.Phi = Math.Max(point.Phi, 0);
            }
            // Replaces the new function's points with the grid, now in section coordinates.
            newFunction.DataPoints = lstGridPts;
        }

        private Dictionary<string, int> _dictAnisoUIDtoID = new Dictionary<string, int>();

        /// <summary>
        /// Splits an anisotropic material into a generalized anisotropic form, with two
        /// Mohr-Coulomb materials carrying the two strength sets. A linear-mapping function uses
        /// the second material as its base and maps the original dip and dip direction to the
        /// first. count picks the default colours: count for Strength 1 and count + 1 for Strength
        /// 2.
        /// </summary>
        private void CreateNewMaterialsFromAnisotropic(MaterialData anisoMat, out MaterialData mohrCoulombMat1, out MaterialData mohrCoulombMat2, out GeneralizedAnisotropicStrengthFunction new_func, out MaterialData new_mat, int count)
        {
            AnisotropicStrength strength = anisoMat.Strength as AnisotropicStrength;

            // Initialize the material parameters from the two strengths of an AnisotropicStrength.
            mohrCoulombMat1 = new MaterialData(_project, string.Format("{0} - Strength 1",anisoMat.Name), RFC.PropertyList.getDefaultPropertyColor(count, MaterialData.DEFAULT_COLOURS, MaterialData.BLEND_MAX_FACTOR, MaterialData.BLEND_STEP_SIZE));
            // StrengthType is set before the Strength casts below, and the as-casts yield null, so
            // the calls throw NullReferenceException, unless Strength is then a
            // MohrCoulombStrength. restoreDefaults resets the other properties in the project's
            // units before the strengths are copied in.
            mohrCoulombMat1.StrengthType = MaterialStrengthType.MOHR_COULOMB;
            mohrCoulombMat1.restoreDefaults(_project.Units);
            (mohrCoulombMat1.Strength as MohrCoulombStrength).SetStandardPhi(strength.Phi1);
            (mohrCoulombMat1.Strength as MohrCoulombStrength).SetStandardCohesion(strength.Cohesion1);
            (mohrCoulombMat1.Strength as MohrCoulombStrength).isTensile = strength.isTensile;
            (mohrCoulombMat1.Strength as MohrCoulombStrength).TensileStrength = strength.TensileStrength;

            // Gets the same tensile settings as Strength 1; only phi and cohesion differ.
            mohrCoulombMat2 = new MaterialData(_project, string.Format("{0} - Strength 2",anisoMat.Name), RFC.PropertyList.getDefaultPropertyColor(count + 1, MaterialData.DEFAULT_COLOURS, MaterialData.BLEND_MAX_FACTOR, MaterialData.BLEND_STEP_SIZE));
            mohrCoulombMat2.StrengthType = MaterialStrengthType.MOHR_COULOMB;
            mohrCoulombMat2.restoreDefaults(_project.Units);
            (mohrCoulombMat2.Strength as MohrCoulombStrength).SetStandardPhi(strength.Phi2);
            (mohrCoulombMat2.Strength as MohrCoulombStrength).SetStandardCohesion(strength.Cohesion2);
            (mohrCoulombMat2.Strength as MohrCoulombStrength).isTensile = strength.isTensile;
            (mohrCoulombMat2.Strength as MohrCoulombStrength).TensileStrength = strength.TensileStrength;

            // Initialize the generalized material's strength function & parameters from the two strengths of an AnisotropicStrength
            new_func = new GeneralizedAnisotropicStrengthFunction(_project);
            // The function refers to its base material by ID and name; the caller adds both
            // Mohr-Coulomb materials to the export list.
            new_func.BaseMaterialID = mohrCoulombMat2.ID;
            new_func.BaseMaterialName = mohrCoulombMat2.Name;
            new_func.anisotropyMappingFunction = eAnisotropyMappingFunction.MAPPING_LINEAR;
            new_func.anisotropyDefinition = AnisotropyDefinition.DIP_DIPDIR;
            
            SlideGeneralizedAnisotropicPoint new_dp = new SlideGeneralizedAnisotropicPoint(_project);
            new_dp.Dip = strength.Dip;
            new_dp.SetDip(strength.GetStandardDip());
            new_dp.DipDir = strength.DipDirection;
            new_dp.SetDipDirection(strength.GetStandardDipDirection());
            new_dp.MaterialID = mohrCoulombMat1.ID;
            new_dp.MaterialName = mohrCoulombMat1.Name;
            // The function ends with exactly one data point, carrying the original orientation.
            new_func.DataPoints.Clear();
            new_func.DataPoints.Add(new_dp);
            
            // Initialize the new generalized anisotropic material from the original 3d material.
            new_mat = new MaterialData(anisoMat, _project);
            // Built from the original material, then switched to generalized anisotropic strength
            // and pointed at the new function by UUID.
            new_mat.StrengthType = MaterialStrengthType.GENERALIZED_ANISOTROPIC;
            (new_mat.Strength as GeneralizedAnisotropicStrength).SelectedFunctionID = new_func.UUID;    
        }
    }
}
