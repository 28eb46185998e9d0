using devDept.Geometry;
using EntityOperators;
using RFC;
using RFCInterpolation;
using Slide3.PropertyDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Slide3
{
	public partial class PlanarSectionSlideExporter : PlanarSectionExporter
	{
		private bool WriteGenAnisoFunctions(SimpleFileWriter fileWriter, SlideSectionPlaneNodeData sectionData)
		{
			fileWriter.WriteLine("generalized anisotropic strength functions:");
			fileWriter.AddOneIndent();
			// numfunctions
			fileWriter.WriteLine($"numfunctions: {_lstNewGeneralizedAnisotropicFunctions.Count}");

		foreach (GeneralizedAnisotropicStrengthFunction gasf in _lstNewGeneralizedAnisotropicFunctions)
		{
			// A function whose base material is not being exported is skipped entirely.
			MaterialData baseMat = _lstMaterialsToExport.FirstOrDefault(m => m.ID == gasf.BaseMaterialID);
			if (baseMat == null)
				continue;
			// Get the zero-based index of the base material
			int baseMatIndex = GetOneBasedPropertyIndexFromLst(baseMat.ID, _lstMaterialsToExport) - 1;
			if (gasf.anisotropyDefinition == AnisotropyDefinition.DIP_DIPDIR)
			{
				// anisotropy_definition 0 marks the dip and dip-direction point form. The other
				// branch writes 1 for the surface form.
				fileWriter.WriteLine($"input_type: {2}  num: {gasf.DataPoints.Count}  basematid: {baseMatIndex}  anisotropy_definition: {0}  three_d_anisotropy_handling: {0}  mapping_type: {(int)gasf.anisotropyMappingFunction}  name: {gasf.Name}");
				fileWriter.AddOneIndent(); // soil data
				// soil data
				foreach (GeneralizedAnisotropicPoint gaPoint in gasf.DataPoints)
				{
					MaterialData beddingMat = _lstMaterialsToExport.FirstOrDefault(m => m.ID == gaPoint.MaterialID);
					// Bedding points whose material is not exported are skipped. The header's num
					// still reports the full DataPoints count.
					if (beddingMat == null)
						continue;
					// Get the zero-based index of the bedding material
					int beddingMatIndex = GetOneBasedPropertyIndexFromLst(beddingMat.ID, _lstMaterialsToExport) - 1;

					// Mappings other than A and B need A = 0 and B = 90; these are written, not
					// stored on the point.
					bool forceAB = gasf.anisotropyMappingFunction != eAnisotropyMappingFunction.MAPPING_A_B;

					// use_block_dip and use_block_dip_dir are written as 1 when the value comes
					// from block data and 0 otherwise.
					fileWriter.WriteLine($"dip: {gaPoint.Dip.data.GetUnderDefaultContext()}  dipdrxn: {gaPoint.DipDir.data.GetUnderDefaultContext()}" +
							$"  A: {(forceAB ? 0.0 : gaPoint.A1)}  B: {(forceAB ? 90.0 : gaPoint.B1)}  matid: {beddingMatIndex}  use_block_dip: {(gaPoint.Dip.metaData.UseBlockData() ? 1 : 0)}" +
							$"  use_block_dip_dir: {(gaPoint.DipDir.metaData.UseBlockData() ? 1 : 0)}");
				}
				fileWriter.RemoveOneIndent(); // soil data
			}
			else
			{
				fileWriter.WriteLine($"input_type: {2}  num: {gasf.DataPoints.Count}  basematid: {baseMatIndex}  anisotropy_definition: {1}  three_d_anisotropy_handling: {0}  mapping_type: {(int)gasf.anisotropyMappingFunction}  name: {gasf.Name}");
				fileWriter.AddOneIndent(); // soil data
				foreach (GeneralizedAnisotropicPoint gaPoint in gasf.DataPoints)
				{
					MaterialData beddingMat = _lstMaterialsToExport.FirstOrDefault(m => m.ID == gaPoint.MaterialID);
					if (beddingMat == null)
						continue;
					// matid (the zero-based index of the bedding material)
					int beddingMatIndex = GetOneBasedPropertyIndexFromLst(beddingMat.ID, _lstMaterialsToExport) - 1;
					// surfuid, surfid and surfname
					string surfaceUid = gaPoint.SurfaceID;
					// The surface id is derived from the surface UID and is reused in the
					// generated surface name.
					int importSurfaceId = GenerateAnisotropicSurfaceID(surfaceUid);

					bool forceAB = gasf.anisotropyMappingFunction != eAnisotropyMappingFunction.MAPPING_A_B;

					fileWriter.WriteLine($"surfuid: {surfaceUid}  A: {(forceAB ? 0.0 : gaPoint.A1)}  B: {(forceAB ? 90.0 : gaPoint.B1)}  matid: {beddingMatIndex}  surfid: {importSurfaceId}  surfname: Anisotropic Surface {importSurfaceId}");
				}
				fileWriter.RemoveOneIndent(); // soil data
			}
		}
			fileWriter.RemoveOneIndent();
			fileWriter.WriteLine("");
			return true;
		}

		private bool WriteStrengthFunctions(SimpleFileWriter fileWriter)
		{
			fileWriter.WriteLine("strength functions:");

			int iFunctionNumber = 1;
			foreach (ShearNormalStrengthFunction function in _project.functionLibrary.ShearNormalFunctions)
			{
				// Functions are numbered from 1 in library order, for example "1  type: 5  num: 4
				// name: ...".
				fileWriter.WriteLine(
						iFunctionNumber +
						"  type: 5  num: " + function.DataPoints.Count.ToString() + "  name: " + function.Name);

			// The two indents nest the data rows two levels under the function header line, and
			// both are removed after the rows.
			fileWriter.AddOneIndent(); // Fn data src
			fileWriter.AddOneIndent(); // Fn data

			foreach(ShearNormalPoints dataEntry in function.DataPoints) {
				fileWriter.WriteLine(
						"n: " + dataEntry.Normal.ToString() +
						" s: " + dataEntry.Shear.ToString());
			}

			fileWriter.RemoveOneIndent(); // Fn data
			fileWriter.RemoveOneIndent(); // Fn data src

				iFunctionNumber++;
			}

			fileWriter.WriteLine("");
			return true;
		}

		private bool WriteDiscreteFunctions(SimpleFileWriter fileWriter)
		{
			// start discrete strength functions
			fileWriter.WriteLine("start discrete strength fns:");
			fileWriter.AddOneIndent();

			fileWriter.WriteLine("num: " + _lstNewDiscreteFunctions.Count.ToString());
			fileWriter.WriteLine("");

			// Loop over the functions in the function library to print out the correct function information
			int functionNumber = 1;
			foreach (DiscreteFunctionStrengthFunction function in _lstNewDiscreteFunctions)
			{
				fileWriter.WriteLine(
					"discrete fn " + functionNumber.ToString() + ":");
				// Discrete functions are numbered from 1 in list order.
				functionNumber++;

				// Increment indentation
				fileWriter.AddOneIndent();

				// Discrete function name
				fileWriter.WriteLine("name: " + function.Name.ToString());

				// Strength Type
				fileWriter.WriteLine("strength type: " + EnumViewConverter.GetEnumFileLabel(function.DiscreteFunctionType));

				// Interpolation Method
				// Check interpolation method
				// Here and below with the strength type - the method with the enum string choices is used
				// to convert enum class members to strings to properly convert the enum to a string we need to write to the output file 
				if (function.InterpolationMethod == RFCInterpolationType.ThinPlateSpline)
					fileWriter.WriteLine("interpolation: thin plate spline");
				else if (function.InterpolationMethod == RFCInterpolationType.InverseDistance)
					fileWriter.WriteLine("interpolation: inverse distance");
				else if (function.InterpolationMethod == RFCInterpolationType.OrdinaryKriging)
					fileWriter.WriteLine("interpolation: kriging");
				else
					fileWriter.WriteLine("interpolation: chugh");

				// Type of points to draw
				fileWriter.WriteLine("symbol type: triangle");

				// Fill interior
				fileWriter.WriteLine("fill interior: yes");

				// Color interior
				Color color = function.PointColor;
				fileWriter.WriteLine("color interior:   r: " + color.R.ToString() + " g: " + color.G.ToString() + " b: " + color.B.ToString());

				/* Color exterior */
				Color exteriorColor = Colors.Black;
				// The exterior colour is always black, whatever the function's point colour.
				fileWriter.WriteLine("color exterior:   r: " + exteriorColor.R.ToString() + " g: " + exteriorColor.G.ToString() + " b: " + exteriorColor.B.ToString());

				// Number of points in the function library
				fileWriter.WriteLine("points: " + function.DataPoints.Count.ToString());
				foreach (DiscreteFunctionPoints dataEntry in function.DataPoints)
				{
					double iLocalC;

					// get the correct strength kind of strength so we get the right value
					if (function.DiscreteFunctionType == DiscreteFunctionStrengthFunction.eDiscreteFunctionType.MOHR_COULOMB)
					{
						iLocalC = dataEntry.C;
					}
					else
					{
						iLocalC = dataEntry.Cu;
					}

					fileWriter.WriteLine(
						"x: " + dataEntry.X.ToString() +
						"  y: " + dataEntry.Y.ToString() +
						"  coh: " + iLocalC.ToString() +
						"  phi: " + dataEntry.Phi.ToString() +
						"  gsi: " + dataEntry.Gsi.ToString() +
						"  mi: " + dataEntry.Mi.ToString() +
						"  d: " + dataEntry.D.ToString() +
						"  ucs: " + dataEntry.UCS.ToString());


				}
				fileWriter.WriteLine("");

				fileWriter.RemoveOneIndent();

			}

			// end discrete strength functions
			fileWriter.RemoveOneIndent();
			fileWriter.WriteLine("end discrete strength fns:");

			fileWriter.WriteLine("");
			return true;
		}

		private bool WriteModifiedSnowdenStrengthFunctions(SimpleFileWriter fileWriter)
		{
			// [ strength function ]
			fileWriter.WriteLine("modified snowden strength functions:");

			fileWriter.AddOneIndent(); // strength functions


			int iMatsWithFunctions = 0;

			// count the number of materials with generalized anisotropic functions
			// iterate over the materials 
			//		for each material check if it is generalized anisotropic
			//		if so, check if that material is one of the surface materials in the bedding function list
			//		need to only record those soil functions for generalized anisotropic materials whose functions contain materials with
			//		c-phi or shear-normal data
			//		if so, record those distinct values in the list containing the insitu and "concentration" materials ids and records

			int iMaterialIndex = 1;
			var functionIndicesAndMaterialCombos = new List<Tuple<int, MaterialData, MaterialData>>();
			foreach (MaterialData baseMaterial in _lstMaterialsToExport)
			{

				// check if the material is generalized anisotropic
				if (baseMaterial.StrengthType == MaterialStrengthType.GENERALIZED_ANISOTROPIC)
				{
					GeneralizedAnisotropicStrength strength = (GeneralizedAnisotropicStrength)baseMaterial.Strength;
					// need to get the gasf that corresponds to this
					GeneralizedAnisotropicStrengthFunction gasf = _lstNewGeneralizedAnisotropicFunctions.FirstOrDefault(fn => fn.UUID == strength.SelectedFunctionID);
					// only need the modified snowden special case currently
					if (gasf != null && gasf.DataPoints.Count == 1)
					{
						// get the bedding entry
						var beddingEntry = gasf.DataPoints.ElementAt(0);
						// get those materials
						var baseMat = _lstMaterialsToExport.FirstOrDefault(m => m.ID == gasf.BaseMaterialID);
						var beddingMat = _lstMaterialsToExport.FirstOrDefault(m => m.ID == beddingEntry.MaterialID);

						if (baseMat == null || beddingMat == null)
						{
							iMaterialIndex++;
							continue;
						}
						// need to check the beddingEntry - so we can properly consume the strictly planar or no planar and nothing functions (baseMat), right now we only support the shear-normal and c-phi in both cases, but might as well
						// be general and output this data since Slice and Slide can handle all material combos really
						if ((baseMat.StrengthType == MaterialStrengthType.SHEAR_NORMAL_FUNCTION || baseMat.StrengthType == MaterialStrengthType.C_PHI_FUNCTION) &&
								(beddingMat.StrengthType == MaterialStrengthType.SHEAR_NORMAL_FUNCTION || beddingMat.StrengthType == MaterialStrengthType.C_PHI_FUNCTION))
						{
							// Item1 is the 1-based position of the generalized anisotropic
							// material in _lstMaterialsToExport. It is written as the "soil:"
							// number, so it must follow the same ordering as the other soil
							// references.
							functionIndicesAndMaterialCombos.Add(Tuple.Create(iMaterialIndex, baseMat, beddingMat));
							iMatsWithFunctions++;
						}
					}
				}
				iMaterialIndex++;
			}
			// now we can write out the number of modified snowden functions
			fileWriter.WriteLine("numfunctions: " + iMatsWithFunctions);
			// now we can start writing out the individual functions since we have the list of valid components
			fileWriter.AddOneIndent(); // soil data
			foreach (Tuple<int, MaterialData, MaterialData> materialCombo in functionIndicesAndMaterialCombos)
			{
				// get the material and the function index
				int functionIndex = materialCombo.Item1;
				MaterialData concentrationMaterial = materialCombo.Item2;
				MaterialData insituMaterial = materialCombo.Item3;
				// get the contents for both materials
				int numDataBase = 0;
				int numDataBedding = 0;
				int ftypeBase = 0;
				int ftypeBedding = 0;
				List<string> soilDataPointsBase;
				// The in-situ material (Item3, the bedding material) is written as set 1 and the
				// concentration material (Item2, the base material) as set 2. The "Base" and
				// "Bedding" local names follow the flag, not the tuple item, so keep the flag and
				// the material paired if this is reordered.
				GetShearNormalOrCPhiFromMaterial(insituMaterial, 1, out numDataBase, out ftypeBase, out soilDataPointsBase);
				List<string> soilDataPointsBedding;
				// Set 2 prefixes its keys with "2", for example "id2: sign2: ...". This lets the
				// reader tell the two point lists apart, since they are written back to back under
				// one header.
				GetShearNormalOrCPhiFromMaterial(concentrationMaterial, 2, out numDataBedding, out ftypeBedding, out soilDataPointsBedding);
				// write the header line for the function
				fileWriter.WriteLine("soil: " + functionIndex + " numdata1: " + numDataBase + " numdata2: " + numDataBedding + " ftype1: " + ftypeBase + " ftype2: " + ftypeBedding);
				fileWriter.AddOneIndent(); // soil data
				// base material datapoints -> insitu or base material strength
				foreach (string dataStr in soilDataPointsBase)
				{
					fileWriter.WriteLine(dataStr);
				}
				// bedding material datapoints
				foreach (string dataStr in soilDataPointsBedding)
				{
					fileWriter.WriteLine(dataStr);
				}
				fileWriter.RemoveOneIndent(); // soil data
			}

			fileWriter.RemoveOneIndent(); // soil data
			fileWriter.RemoveOneIndent(); // strength functions
			fileWriter.WriteLine("");

			return true;
		}

		private void GetShearNormalOrCPhiFromMaterial(MaterialData mat, int baseFlag, out int numdata, out int ftype, out List<String> dataPointsStr)
		{
			numdata = 0;
			// If the material is neither shear-normal nor c-phi, or its selected function is not
			// in the library, numdata stays 0 and no rows are produced.
			ftype = 0; // 0 -> sn, 1 -> cphi
			dataPointsStr = new List<string>();
			if (mat.StrengthType == MaterialStrengthType.SHEAR_NORMAL_FUNCTION)
			{
				// set the necessary variables
				ftype = 0; // shearNormal
				ShearNormalStrength shearNormalStr = (mat.Strength as ShearNormalStrength);
				var shearNormalFn = _project.functionLibrary.ShearNormalFunctions.FirstOrDefault(fn => fn.UUID == shearNormalStr.SelectedFunctionID);
				if (shearNormalFn != null)
				{
					numdata = shearNormalFn.DataPoints.Count;
					// write all data points separately
					foreach (var dataPoint in shearNormalFn.DataPoints)
					{
						// write the individual rows
						dataPointsStr.Add("id" + baseFlag + ": " + "sign" + baseFlag + ": " + dataPoint.Normal + 
												" " + "sigt" + baseFlag + ": " + dataPoint.Shear + 
												" " + "phi" + baseFlag + ": " + 0 + 
												" " + "cohesion" + baseFlag + ": " + 0);
					}
				}
			}
			else if (mat.StrengthType == MaterialStrengthType.C_PHI_FUNCTION)
			{
				ftype = 1; // cphi
				CPhiStrength cPhiStr = (mat.Strength as CPhiStrength);
				var cphiFn = _project.functionLibrary.CPhiFunctions.FirstOrDefault(fn => fn.UUID == cPhiStr.SelectedFunctionID);
				if (cphiFn != null)
				{
					numdata = cphiFn.DataPoints.Count;
					// write all data points separately
					foreach (var dataPoint in cphiFn.DataPoints)
					{
						// write the individual rows
						dataPointsStr.Add("id" + baseFlag + ": " + "sign" + baseFlag + ": " + dataPoint.Normal +
												" " + "sigt" + baseFlag + ": " + 0 +
												" " + "phi" + baseFlag + ": " + dataPoint.Phi +
												" " + "cohesion" + baseFlag + ": " + dataPoint.Cohesion);
					}
				}
			}
		}

		private bool WriteShansepFunctions(SimpleFileWriter fileWriter)
		{
			// shansep material function
			fileWriter.WriteLine("shansep variable functions:");
			fileWriter.AddOneIndent(); // shansep variable functions

			// first, count the number of material stress functions with data
			int iStressFunctionsDataCount = 0;
			foreach (MaterialData materialData in _lstMaterialsToExport)
			{
				if (materialData.StrengthType == MaterialStrengthType.SHANSEP)
				{
					SHANSEPStrength tempShansepStrength = (SHANSEPStrength)materialData.Strength;
					// Materials whose SHANSEP point list is empty are neither counted nor written,
					// so numfunctions matches the number of soil blocks.
					if (tempShansepStrength.DataPoints.Count > 0)
					{
						iStressFunctionsDataCount++;
					}
				}
			}
			fileWriter.WriteLine("numfunctions: " + iStressFunctionsDataCount.ToString());
			fileWriter.AddOneIndent(); // shansep variable functions
			// then, output the data for each of those material stress functions
			int iCurrentMaterialCount = 1;
			foreach (MaterialData materialData in _lstMaterialsToExport)
			{
				if (materialData.StrengthType == MaterialStrengthType.SHANSEP)
				{
					SHANSEPStrength tempShansepStrength = (SHANSEPStrength)materialData.Strength;
					if (tempShansepStrength.DataPoints.Count > 0)
					{
						fileWriter.WriteLine("soil: " + iCurrentMaterialCount + " numdata: " + tempShansepStrength.DataPoints.Count);

						// Indent data
						fileWriter.AddOneIndent();

						for (int i = 0; i < tempShansepStrength.DataPoints.Count; i++)
						{
							SHANSEPPoints pointsEntry = tempShansepStrength.DataPoints[i];

							string pointDataToWrite = "";
							// The x column holds depth or elevation, chosen by the stress history
							// method. The y column holds OCR or Pc, chosen by the stress history
							// type. Only one of each pair is written per point.
							if (tempShansepStrength.stressHistoryTypeMethod == eStressHistoryTypeMethod.DEPTH)
							{
								pointDataToWrite += "id1: " + (i + 1).ToString() + " x: " + pointsEntry.Depth.ToString() + " ";
							}
							else
							{
								pointDataToWrite += "id1: " + (i + 1).ToString() + " x: " + pointsEntry.Elevation.ToString() + " ";
							}
							if (tempShansepStrength.stressHistoryType == eStressHistoryType.UNIFORM_OCR_RATIO)
							{
								pointDataToWrite += "y: " + pointsEntry.OverconsolidationRatio.ToString();
							}
							else
							{
								pointDataToWrite += "y: " + pointsEntry.Pc.ToString();
							}
							fileWriter.WriteLine(pointDataToWrite);
						}
						fileWriter.RemoveOneIndent(); // shansep variable functions
					}
				}
				// The counter advances for every exported material, not just SHANSEP ones. "soil:
				// n" is therefore the material's 1-based position in the export list, and skipped
				// materials leave gaps in the numbering.
				iCurrentMaterialCount++;
			}

			fileWriter.RemoveOneIndent(); // shansep variable functions
			fileWriter.RemoveOneIndent(); // shansep material function
			fileWriter.WriteLine("");

			// shansep ideal preconsolidation pressures function
			fileWriter.WriteLine("shansep material dependent functions:");

			// first, count the number of material stress functions with data
			iStressFunctionsDataCount = 0;
			foreach (MaterialData materialData in _lstMaterialsToExport)
			{
				if (materialData.StrengthType == MaterialStrengthType.SHANSEP)
				{
					SHANSEPStrength tempShansepStrength = (SHANSEPStrength)materialData.Strength;
					// The count uses MaterialStressDataPoints, not DataPoints, because this
					// section lists the material-dependent factors.
					if (tempShansepStrength.MaterialStressDataPoints.Count > 0)
					{
						iStressFunctionsDataCount++;
					}
				}
			}
			fileWriter.AddOneIndent(); // shansep material dependent functions
			fileWriter.WriteLine("numfunctions: " + iStressFunctionsDataCount.ToString());
			fileWriter.AddOneIndent();  // soils
			// then, output the data for each of those ideal preconsolidation pressures functions
			iCurrentMaterialCount = 1;
			foreach (MaterialData materialData in _lstMaterialsToExport)
			{
				if (materialData.StrengthType == MaterialStrengthType.SHANSEP)
				{
					SHANSEPStrength tempShansepStrength = (SHANSEPStrength)materialData.Strength;
					if (tempShansepStrength.MaterialStressDataPoints.Count > 0)
					{
						fileWriter.WriteLine("soil: " + iCurrentMaterialCount + " numdata: " + tempShansepStrength.MaterialStressDataPoints.Count);

						// Indent data
						fileWriter.AddOneIndent();

						for (int i = 0; i < tempShansepStrength.MaterialStressDataPoints.Count; i++)
						{
							MaterialVerticalStressPoints pointsEntry = tempShansepStrength.MaterialStressDataPoints[i];

							// Find the index of the material we are referencing
							int iInvalidID = 0;
							foreach (MaterialData materialDataIterator in _lstMaterialsToExport)
							{
								if (materialDataIterator.ID == pointsEntry.MaterialID)
								{
									break;
								}
								iInvalidID++;
							}

							// Example line: "id1: 1 invalidid: 0  shfactor: 0.5".
							string pointDataToWrite = "id1: " + (i + 1).ToString() + " invalidid: " + iInvalidID.ToString() +
								"  shfactor: " + pointsEntry.VerticalStressFactor.ToString();
							fileWriter.WriteLine(pointDataToWrite);
						}
						fileWriter.RemoveOneIndent(); // soils
					}
				}
				// As above, the soil number is the 1-based position in the full export list.
				iCurrentMaterialCount++;
			}

			fileWriter.RemoveOneIndent(); // shansep material dependent functions
			fileWriter.RemoveOneIndent(); // shansep material stress functions

			fileWriter.WriteLine("");
			return true;
		}

		private bool WriteDepthDependentFunctions(SimpleFileWriter fileWriter)
		{
			fileWriter.WriteLine("depth dependent connection strengths:");

			// Changed indentation and added a space character between labels to match slide2
			List<SlideBoltData> boltData = new List<SlideBoltData>(from SlideBoltData d in _project.BoltPropsLibrary select d);
			for (int i = 0; i < boltData.Count; ++i)
			{
				if (boltData[i].BoltType == BoltType.GEOTEXTILE)
				{
					GeoTextile geotextileStrength = boltData[i].GetGeoTextile;

					// anch_index is the zero-based position in the whole bolt library.
					// Non-geotextile bolts still consume an index, so a geotextile third in the
					// library is written as anch_index: 2.
					fileWriter.WriteLine($" anch_index: {i} num: {geotextileStrength.depth_dependent_strengths.Count}");
					foreach (DepthDependentPoint depthDependentPoint in geotextileStrength.depth_dependent_strengths)
					{
						fileWriter.WriteLine($"    vertical_stress: {depthDependentPoint.VerticalStress} connection_strength: {depthDependentPoint.ConnectionStrength}");
					}
				}
			}

			fileWriter.WriteLine("");
			return true;
		}

		private bool WriteVertices(SimpleFileWriter fileWriter, UniqueVertexDictionary verticesDictionary)
		{

			fileWriter.WriteLine("vertices:");
			fileWriter.AddOneIndent();
			int iVertexNumber = 1;
			// Vertex numbers come from enumeration order. They must match the zero-based positions
			// that GetCells obtains from IndexOf plus one, or the cells would point at the wrong
			// vertices.
			foreach (Point vertex in verticesDictionary)
			{
				// Example line: "1  x: 2.5  y: -1". Numbers are formatted with the current
				// culture's ToString.
				string vertexString = iVertexNumber.ToString() +
					"  x: " + vertex.X.ToString() +
					"  y: " + vertex.Y.ToString();
				fileWriter.WriteLine(vertexString);
				iVertexNumber++;
			}
			fileWriter.RemoveOneIndent();

			fileWriter.WriteLine("");
			return true;
		}

		private bool GetCells(IDictionary<PropertyData, List<PolygonWithHoles>> materialBoundaries, UniqueVertexDictionary verticesDictionary, SlideSectionPlaneNodeData currentSection, 
			out List<Tuple<int, int, int, int, string>> cells)
		{
			// Helper function to check whether the property is a material being exported
			bool IsPropertyDataExportable(PropertyData property)
			{
				// Only MaterialData entries present in the export list produce cells. Other
				// property types and filtered materials are ignored.
				if (property is MaterialData mat)
				{
					// Do not export this material if we want to filter it
					// An example of where this is possible is in a bedding where we assign differing bedding strengths
					return _lstMaterialsToExport.Exists(gn => gn.ID == mat.ID);
				}

				return false;
			}

			// Create cells using the extra material's boundary that has been generated
			cells = new List<Tuple<int, int, int, int, string>>();

			int iCurrentCell = 1;
			foreach (var kvp in materialBoundaries)
			{
				if (!IsPropertyDataExportable(kvp.Key))
					continue;
				MaterialData materialData = kvp.Key as MaterialData;

				// need to check for DISCRETE_FUNCTION and BLOCK_MODEL here
				// for DISCRETE_FUNCTION check the dict
				// for others, use first material
				if (materialData.StrengthType == MaterialStrengthType.DISCRETE_FUNCTION && currentSection != null)
				{
					// A discrete function material may have a per-section replacement material.
					// When neither the material nor this section has an entry, the original
					// material is kept.
					if (_oldToNewDiscreteFnMatLookup.ContainsKey(materialData))
					{
						var sectionLookup = _oldToNewDiscreteFnMatLookup[materialData];
						if (sectionLookup.ContainsKey(currentSection))
						{
							materialData = sectionLookup[currentSection];
						}
					}

				}
				else if (materialData.StrengthType == MaterialStrengthType.BLOCK_MODEL)
				{
					// use the first material
					materialData = _lstMaterialsToExport.First();
				}

				// The soil label uses the 1-based index, for example the second exported material
				// becomes "soil2".
				string materialString = "soil" + GetOneBasedPropertyIndexFromLst(materialData.ID, _lstMaterialsToExport).ToString();

				// Create the cells by triangulating each polygon
				foreach (PolygonWithHoles polyWithHoles in kvp.Value)
				{
					Point2D[] triangleVertices = null;
					IndexTriangle[] triangleData = null;
					bool triangulationSuccessful = false;
					try
					{
						// An exception aborts the whole cell build by returning false. A
						// triangulation that reports failure only drops that one polygon.
						triangulationSuccessful = PolygonWithHolesBCMesher.TriangulatePolygonWithHoles(_mesher, polyWithHoles, ref triangleVertices, ref triangleData);
					}
					catch (Exception)
					{
						// If there was an error with the triangulation, we cannot create this project
						return false;
					}

					if (!triangulationSuccessful)
					{
						continue;
					}

					foreach (IndexTriangle tri in triangleData)
					{
						int v1 = tri.V1;
						int v2 = tri.V2;
						int v3 = tri.V3;

						// Get the actual vertices from the triangulation
						// indices must be valid
						if (triangleVertices.IsValidIndex(v1) && triangleVertices.IsValidIndex(v2) && triangleVertices.IsValidIndex(v3))
						{
							var triPoint1 = triangleVertices[v1];
							var triPoint2 = triangleVertices[v2];
							var triPoint3 = triangleVertices[v3];
							// Cast to Point type for easier work below
							var v1Pt = new Point(triPoint1.X, triPoint1.Y);
							var v2Pt = new Point(triPoint2.X, triPoint2.Y);
							var v3Pt = new Point(triPoint3.X, triPoint3.Y);

							// need to be index >= 0 -> value >= 1 in the file
							int v1Index = verticesDictionary.IndexOf(v1Pt);
							int v2Index = verticesDictionary.IndexOf(v2Pt);
							int v3Index = verticesDictionary.IndexOf(v3Pt);
							// A triangle is kept only if all three corners already exist in
							// verticesDictionary. Any point that fails the lookup drops the whole
							// triangle, so the cell list can be shorter than the triangulation.
							if (v1Index != -1 && v2Index != -1 && v3Index != -1)
							{
								// to make Slide = Slice + 1
								// 1-based for the files here
								v1Index += 1;
								v2Index += 1;
								v3Index += 1;

								// Cell numbers stay consecutive from 1 because iCurrentCell only
								// advances when a triangle is actually added.
								cells.Add(Tuple.Create(iCurrentCell, v1Index, v2Index, v3Index, materialString));

								iCurrentCell++;
							}
						}
					}
				}
			}		

			return true;
		}

		private bool WriteCells(SimpleFileWriter fileWriter, List<Tuple<int, int, int, int, string>> cells)
        {
			fileWriter.WriteLine("cells:");

			fileWriter.AddOneIndent();

			foreach (Tuple<int, int, int, int, string> v in cells)
			{
				// Example line: "3  vertices: [4,7,9] material: soil2".
				string cellString = v.Item1 + "  vertices: [" + v.Item2 + "," + v.Item3 + "," + v.Item4 + "] material: " + v.Item5;
				fileWriter.WriteLine(cellString);
			}

			fileWriter.RemoveOneIndent();

			fileWriter.WriteLine("");
			return true;
		}
	}
}
