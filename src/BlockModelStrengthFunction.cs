/*
 * Wraps a block model as a strength function. It holds a legacy BlockModelWithMaterial and a newer
 * BlockModelNew, and derives read-only summary values from them for a property tree: block counts,
 * rotation, block sizes, corners and centroids. Setting BlockModelNew rebuilds the material list
 * from the model's material data type, then uses reflection to announce a change for each property
 * marked BlockModelParameter. CreateMaterialDictionary matches that list to MaterialData entries,
 * which buildTree shows as child nodes next to stats-bearing data types. Serialisation writes only
 * UUID and Name. Files below version 2.0 also carry a define type and an embedded legacy model,
 * which is converted into BlockModelNew.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using devDept.Geometry;
using RFC;
using RFC.BlockModel;
using Slide3BlockModel;
using static Slide3.BlockModelStrengthFunction;
using BlockModel;

namespace Slide3
{
    public partial class BlockModelStrengthFunction : FunctionData, ISerialHierarchicalConvertible, IRFCProperty, RFC.IO.CSV.IExportableClass, IImportableProperty
    {
        /// <summary>
        /// Ways the block model extent can be specified. The second string of each attribute is the
        /// label matched through GetEnumValueFromFileLabel when fromSerialObject reads the define
        /// type from older files.
        /// </summary>
        public enum BlockModelDefineType
        {
            [DescriptionWithFileLabel("Block size, size in blocks, min. corner", "Size_Corner")]
            SIZE_CORNER,
            [DescriptionWithFileLabel("Block size, size in blocks, min. centroid", "Size_Centroid")]
            SIZE_CENTROID,
            [DescriptionWithFileLabel("Block size, min. corner, max. corner", "Corners")]
            CORNERS,
            [DescriptionWithFileLabel("Block size, min. centroid, max. centroid", "Centroids")]
            CENTROIDS
        }

        string _name;

        /// <summary>
        /// The legacy model supplies Parameters for the corner and centroid properties and for the
        /// CSV export. The newer model drives block counts, rotation, block sizes and the material
        /// list.
        /// </summary>
        BlockModel.BlockModelWithMaterial _block_model;
        BlockModelNew _blockModelNew;

        /// <summary>
        /// Gives each instance a fresh GUID string as its UUID by chaining to the private
        /// constructor.
        /// </summary>
        public BlockModelStrengthFunction() : this(System.Guid.NewGuid().ToString()) { }

        /// <summary>
        /// Cached set of material IDs. MaterialsFromDataPoints builds it lazily from MaterialList,
        /// and UpdateMaterialList rebuilds it.
        /// </summary>
        private HashSet<string> _materials_from_data_points;

        /// <summary>
        /// Returns null while MaterialList is null. Once built, the set is only refreshed by
        /// UpdateMaterialList, not by later reads.
        /// </summary>
        public HashSet<string> MaterialsFromDataPoints
        {
            get
            {
                if (_materials_from_data_points == null && MaterialList != null)
                {
                    _materials_from_data_points = new HashSet<string>(MaterialList);
                }
                return _materials_from_data_points;
            }
        }

        public ObservableCollection<string> MaterialList { get; private set; }

        /// <summary>
        /// When get_mat_uids yields null (no material data type), MaterialList and the cached set
        /// are left as they were. Otherwise both are rebuilt from the same IDs.
        /// </summary>
        public void UpdateMaterialList()
        {            
            var x = get_mat_uids();
            if (x != null)
            {
                MaterialList = new ObservableCollection<string>(x);
                _materials_from_data_points = new HashSet<string>(x);
                RaisePropertyChanged("MaterialsFromDataPoints");
            }
        }

        /// <summary>
        /// MaterialData entries matched to MaterialList. buildTree adds one child per entry when
        /// ShowMaterials is on, and WriteCSVString uses them to turn IDs into names.
        /// </summary>
        ObservableCollection<MaterialData> _matDataList;
        public ObservableCollection<MaterialData> MatDataList
        {
            get { return _matDataList; }
            set
            {
                _matDataList = value;
                RaisePropertyChanged("MatDataList");
            }
        }


        /// <summary>
        /// Reused point instances that the matching property refills on every read. Each read hands
        /// back the same object, with its coordinates overwritten by the latest values.
        /// </summary>
        Point3D _min_corner = new Point3D();
        Point3D _max_corner = new Point3D();

        Point3D _min_centroid = new Point3D();

        Point3D _max_centroid = new Point3D();

        bool _showMaterials = true;

        /// <summary>
        /// Every constructor reaches this one, so MatDataList starts as an empty collection rather
        /// than null.
        /// </summary>
        private BlockModelStrengthFunction(string ID)
        {
            UUID = ID;
            MatDataList = new ObservableCollection<MaterialData>();
        }
        #region Helpful Interfaces

        /// <summary>
        /// Gets a new GUID first, then copyProperties overwrites it with the source's UUID. Only
        /// UUID, Name and DefineType are copied; the source's models and material lists are not
        /// carried over.
        /// </summary>
        public BlockModelStrengthFunction(BlockModelStrengthFunction other) : this()
        {
            copyProperties(other);
        }

        /// <summary>
        /// Rejects null or empty IDs before using the private constructor; any other string is used
        /// as given.
        /// </summary>
        public static BlockModelStrengthFunction MakeBlockModelStrengthFunctionWithID(string ID)
        {
            if (ID == null || ID == "")
            {
                throw new ArgumentException("Block Model Strength Function cannot be null or empty.");
            }
            return new BlockModelStrengthFunction(ID);
        }


        /// <summary>
        /// The getter substitutes "Block Model" when no name is set. The setter raises a change
        /// with old and new values only when the text differs under the ordinal comparison of
        /// string.Equals.
        /// </summary>
        [DisplayName("Block Model")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Block Model", "Name")]
        public string Name { get { if (_name == null) { _name = "Block Model"; } return _name; } set { if (!string.Equals(_name, value)) { string old = _name; _name = value; RaisePropertyChanged("Name", old, value); } } }

        /// <summary>
        /// Announces every BlockModelParameter property, because the corner and centroid properties
        /// read through this model's Parameters.
        /// </summary>
        public BlockModel.BlockModelWithMaterial BlockModel
        {
            get { return _block_model; }
            set
            {
                _block_model = value;
                RaiseAllPropertyChangedEvents();
                RaisePropertyChanged("BlockModel");
            }
        }

        /// <summary>
        /// The material list is rebuilt before the change events, so NumMaterials already reports
        /// the new count when listeners read it.
        /// </summary>
        public BlockModelNew BlockModelNew
        {
            get { return _blockModelNew; }
            set
            {
                _blockModelNew = value;
                UpdateMaterialList();
                RaiseAllPropertyChangedEvents();
            }
        }

        /// <summary>
        /// Null when there is no legacy model or its parameters are not a BlockModelParameters. The
        /// corner, centroid and CSV members test for this.
        /// </summary>
        public BlockModelParameters Parameters
        {
            get
            {
                return BlockModel?.Parameters as BlockModelParameters;
            }
        }

        /// <summary>
        /// Counts MaterialList entries, giving 0 before any material list has been built.
        /// </summary>
        [BlockModelParameter]
        [DisplayName("Number of Materials")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Number of Materials", "NumMaterials")]
        public int NumMaterials
        {
            get
            {
                if (MaterialList != null)
                {
                    return MaterialList.Count;
                }
                else
                {
                    return 0;
                }

            }
        }

        /// <summary>
        /// Counts the indices returned by IndicesInQuery, enumerating them on each read. Gives 0
        /// when there is no new model or the query yields null.
        /// </summary>
        [BlockModelParameter]
        [DisplayName("Number of Blocks")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Number of Blocks", "NumBlocks")]
        public int NumBlocks => _blockModelNew?.IndicesInQuery()?.Count() ?? 0;

        /// <summary>
        /// Converts the vertical-axis rotation from radians to degrees, e.g. π/2 gives 90. Gives 0
        /// when the coordinates are not a BlockModelCoordinateSystem.
        /// </summary>
        [BlockModelParameter]
        [DisplayName("Rotation")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Rotation", "Rotation")]
        public double Rotation => ((_blockModelNew?.Coordinates as BlockModelCoordinateSystem)?.RadiansAroundVerticalWhenLookingDown ?? 0) * 180 / Math.PI; // In degrees
        
        /// <summary>
        /// Block edge length along each axis from the new model's coordinate system, 0 when that
        /// system is absent.
        /// </summary>
        [BlockModelParameter] public double BlockSizeX => (_blockModelNew?.Coordinates as BlockModelCoordinateSystem)?.XSize ?? 0;

        [BlockModelParameter] public double BlockSizeY => (_blockModelNew?.Coordinates as BlockModelCoordinateSystem)?.YSize ?? 0;

        [BlockModelParameter] public double BlockSizeZ => (_blockModelNew?.Coordinates as BlockModelCoordinateSystem)?.ZSize ?? 0;
        
        /// <summary>
        /// Formats each size with one decimal, e.g. sizes 10, 10 and 5 give "10.0, 10.0, 5.0".
        /// </summary>
        [BlockModelParameter]
        [DisplayName("Block Dimensions (X, Y, Z)")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Block Dimensions (X, Y, Z)", "UnitDimensions")]
        public string UnitDimensions => $"{BlockSizeX:F1}, {BlockSizeY:F1}, {BlockSizeZ:F1}";

        /// <summary>
        /// Joins the three per-axis counts, each of which fetches the bounding box again.
        /// </summary>
        [BlockModelParameter]
        [DisplayName("Size in Blocks (X, Y, Z)")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Size in Blocks (X, Y, Z)", "NumBlocksDimensions")]
        public string NumBlocksDimensions => $"{NumBlocksX}, {NumBlocksY}, {NumBlocksZ}";
    

        /// <summary>
        /// Counts blocks inclusively between the integer X bounds of the bounding box, e.g. min 3
        /// and max 7 give 5. NumBlocksY and NumBlocksZ apply the same rule to the second and third
        /// components.
        /// </summary>
        [BlockModelParameter]
        public int NumBlocksX
        {
            get
            {
                if (BlockModelNew != null)
                {
                    var bounds = BlockModelNew.GetBoundingMinMax();
                    var min = bounds.Item1;
                    var max = bounds.Item2;
                    return (max.Item1 - min.Item1) + 1;
                }
                return 0;
            }
        }

        [BlockModelParameter]
        public int NumBlocksY
        {
            get
            {
                if (BlockModelNew != null)
                {
                    var bounds = BlockModelNew.GetBoundingMinMax();
                    var min = bounds.Item1;
                    var max = bounds.Item2;
                    return (max.Item2 - min.Item2) + 1;
                }
                return 0;
            }
        }

        [BlockModelParameter]
        public int NumBlocksZ
        {
            get
            {
                if (BlockModelNew != null)
                {
                    var bounds = BlockModelNew.GetBoundingMinMax();
                    var min = bounds.Item1;
                    var max = bounds.Item2;
                    return (max.Item3 - min.Item3) + 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Formats each coordinate to six significant digits with the general format, e.g.
        /// 1234.5678 becomes 1234.57.
        /// </summary>
        [DisplayName("Min Corner (X, Y, Z)")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Min Corner (X, Y, Z)", "MinCornerDisplay")]
        public string MinCornerDisplay { get { return "(" + string.Format("{0:g6}", MinCorner.X) + "," + string.Format("{0:g6}", MinCorner.Y) + "," + string.Format("{0:g6}", MinCorner.Z) + ")"; } }


        /// <summary>
        /// Refills the shared _min_corner from Parameters on each read, falling back to the origin
        /// when there is no legacy parameter block.
        /// </summary>
        [BlockModelParameter]
        public Point3D MinCorner
        {
            get
            {
                _min_corner.X = Parameters != null ? Parameters.MinCornerX : 0;
                _min_corner.Y = Parameters != null ? Parameters.MinCornerY : 0;
                _min_corner.Z = Parameters != null ? Parameters.MinCornerZ : 0;
                return _min_corner;
            }
        }


        [DisplayName("Max Corner (X, Y, Z)")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Max Corner (X, Y, Z)", "MaxCornerDisplay")]
        public string MaxCornerDisplay { get { return "(" + string.Format("{0:g6}", MaxCorner.X) + "," + string.Format("{0:g6}", MaxCorner.Y) + "," + string.Format("{0:g6}", MaxCorner.Z) + ")"; } }

        /// <summary>
        /// Same pattern as MinCorner, using the maximum corner values.
        /// </summary>
        [BlockModelParameter]
        public Point3D MaxCorner
        {
            get
            {
                _max_corner.X = Parameters != null ? Parameters.MaxCornerX : 0;
                _max_corner.Y = Parameters != null ? Parameters.MaxCornerY : 0;
                _max_corner.Z = Parameters != null ? Parameters.MaxCornerZ : 0;
                return _max_corner;
            }
        }

        [DisplayName("Min Centroid (X, Y, Z)")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Min Centroid (X, Y, Z)", "MinCentroidDisplay")]
        public string MinCentroidDisplay { get { return "(" + string.Format("{0:g6}", MinCentroid.X) + "," + string.Format("{0:g6}", MinCentroid.Y) + "," + string.Format("{0:g6}", MinCentroid.Z) + ")"; } }

        /// <summary>
        /// Same pattern, reading the centroid of the lowest block rather than its corner.
        /// </summary>
        [BlockModelParameter]
        public Point3D MinCentroid
        {
            get
            {
                _min_centroid.X = Parameters != null ? Parameters.MinCentroidX : 0;
                _min_centroid.Y = Parameters != null ? Parameters.MinCentroidY : 0;
                _min_centroid.Z = Parameters != null ? Parameters.MinCentroidZ : 0;
                return _min_centroid;
            }
        }

        [DisplayName("Max Centroid (X, Y, Z)")]
        [RFC.SearchablePropertyAttribute(true, true)]
        [ReadOnly(true)]
        [DisplayProperty("Max Centroid (X, Y, Z)", "MaxCentroidDisplay")]
        public string MaxCentroidDisplay { get { return "(" + string.Format("{0:g6}", MaxCentroid.X) + "," + string.Format("{0:g6}", MaxCentroid.Y) + "," + string.Format("{0:g6}", MaxCentroid.Z) + ")"; } }


        [BlockModelParameter]
        public Point3D MaxCentroid
        {
            get
            {
                _max_centroid.X = Parameters != null ? Parameters.MaxCentroidX : 0;
                _max_centroid.Y = Parameters != null ? Parameters.MaxCentroidY : 0;
                _max_centroid.Z = Parameters != null ? Parameters.MaxCentroidZ : 0;
                return _max_centroid;
            }
        }

        
        /// <summary>
        /// Decides whether buildTree adds one child per MatDataList entry. The toggle node itself
        /// is added whenever MatDataList is not null.
        /// </summary>
        [DisplayName("Material List")]
        [ShowHideProperty]
        [DisplayProperty("Material List", "ShowMaterials")]
        public bool ShowMaterials
        {
            get
            {
                return _showMaterials;
            }
            set
            {
                _showMaterials = value;
                RaisePropertyChanged("ShowMaterials");
            }
        }

        /// <summary>
        /// Set when reading files below block model version 2.0 and copied by copyProperties.
        /// toSerialObject does not write it.
        /// </summary>
        BlockModelDefineType _defineType;

        public BlockModelDefineType DefineType
        {
            get
            {
                return _defineType;
            }
            set
            {
                _defineType = value;
                RaisePropertyChanged("DefineType");
            }
        }


        /// <summary>
        /// True once the query yields one index; unlike NumBlocks, it stops at the first index
        /// instead of counting them all.
        /// </summary>
        public bool ContainsBlocks => _blockModelNew?.IndicesInQuery()?.Any() ?? false;
        #endregion
        #region private functions

        /// <summary>
        /// Looks up the material data type by the shared name from
        /// Slide3BlockModelDataTypeNamesSingleton and returns its value options. The ?. yields null
        /// when the lookup returns null.
        /// </summary>
        private IEnumerable<string> get_mat_uids()
        {
            return _blockModelNew.TryGetExactDataType<MaterialExample>(Slide3BlockModelDataTypeNamesSingleton.Instance.Material)?.GetAllValueOptions();
        }

        #endregion

        public string DisplayNameOfType => "Block Model Function";

        /// <summary>
        /// Assigns the field directly and raises one change at the end instead of going through the
        /// setter. Entries follow MaterialList order. IDs with no match in mat_list are skipped,
        /// and List.Find takes only the first of several entries with one ID. A null MaterialList
        /// gives an empty result.
        /// </summary>
        public void CreateMaterialDictionary(List<MaterialData> mat_list)
        {

            _matDataList = new ObservableCollection<MaterialData>();
            if (MaterialList != null)
            {
                foreach (var name in MaterialList)
                {
                    var x = mat_list.Find((val) => val.ID == name);
                    if (x != null)
                    {
                        _matDataList.Add(x);
                    }
                }
            }

            RaisePropertyChanged("MatDataList");
        }


        #region Treeview RFC Code

        /// <summary>
        /// Adds nodes only when proj is a SlideProject; otherwise the tree holds just its root
        /// object. Under "Block Information" it adds the summary properties by name, then the
        /// material toggle and material subtrees, then a category node per stats-bearing data type.
        /// </summary>
        public RFCPropertyTree buildTree(IStagedProject proj)
        {
            var nthis = proj as SlideProject;

            var thisnode = new RFCPropertyTree(this);

            if (nthis != null)
            {
                var bindex = thisnode.AddNodeToRoot("Block Information", eRFCPropertyTreeFilters.NONE);

                thisnode.AddNodeAsChild(bindex, "NumBlocks", eRFCPropertyTreeFilters.NONE);
                thisnode.AddNodeAsChild(bindex, "Rotation", eRFCPropertyTreeFilters.NONE);
                thisnode.AddNodeAsChild(bindex, "UnitDimensions", eRFCPropertyTreeFilters.NONE);
                thisnode.AddNodeAsChild(bindex, "NumBlocksDimensions", eRFCPropertyTreeFilters.NONE);

                thisnode.AddNodeAsChild(bindex, "NumMaterials", eRFCPropertyTreeFilters.NONE);

                if (MatDataList != null)
                {
                    thisnode.AddNodeAsChild(bindex, "ShowMaterials", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.HIDE));

                    if (ShowMaterials)
                    {
                        foreach (var x in MatDataList)
                        {
                            var prop = new BlockModelMaterial(x);
                            thisnode.AddSubTreeAsChild(bindex, prop.buildTree(proj));
                        }
                    }
                }

                // With no new model, the empty sequence keeps the loop from running.
                var other_types = BlockModelNew?.GetAllDataTypes() ?? Enumerable.Empty<BlockModelDataType>();

                foreach (var dt in other_types)
                {
                    // Materials are already listed above through MatDataList, so the material type
                    // gets no category node.
                    if (dt is MaterialExample)
                        continue;
                    if (dt is StatsHavingBlockModelDataTypeTest stats_test)
                    {
                        // The category node is named after the data type and receives a subtree
                        // holding its mean, min and max.
                        var index_of_stat_category = thisnode.AddNodeAsChild(bindex, stats_test.DataName.Name,
                            new RFCPropertyNotFilter(eRFCPropertyTreeFilters.HIDE));
                        var categoryTree = new BlockModelDimensionRFCProp(stats_test);
                        thisnode.AddSubTreeAsChild(index_of_stat_category, categoryTree.buildTree(proj));
                    }
                }
            }

            return thisnode;
        }
        #endregion


        /// <summary>
        /// Reflects over the public properties of this exact class, so properties newly marked
        /// BlockModelParameter are announced without editing this method.
        /// </summary>
        public void RaiseAllPropertyChangedEvents()
        {
            // Get all properties with the BlockModelParameterAttribute and announce a property change.
            foreach (var prop in typeof(BlockModelStrengthFunction).GetProperties().Where(prop =>
                prop.IsDefined(typeof(BlockModelParameterAttribute))))
            {
                RaisePropertyChanged(prop.Name);
            }
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone shares UUID, Name and DefineType but
        /// neither model.
        /// </summary>
        public override FunctionData clone()
        {
            return new BlockModelStrengthFunction(this);
        }

        public override void copyProperties(FunctionData to_copy)
        {
            if (to_copy is BlockModelStrengthFunction function)
            {
                UUID = to_copy.UUID;
                Name = function.Name;
                DefineType = function.DefineType;
            }
        }

        /// <summary>
        /// Writes UUID then Name, which fromSerialObject reads back in the same order. A null
        /// element gives null.
        /// </summary>
        public SerialHierarchicalObjectElement toSerialObject(SerialHierarchicalObjectElement shObject,
            SerialHierarchicalDocumentWithMetadata shDoc)
        {
            if (shObject == null)
            {
                return null;
            }

            shObject.Write(UUID);
            shObject.Write(Name);

            return shObject;
        }

        public void fromSerialObject(SerialHierarchicalObjectElement shObject,
            SerialHierarchicalDocumentWithMetadata shDoc)
        {
            if (shObject == null)
            {
                return;
            }

            // Read order must match the write order in toSerialObject.
            UUID = shObject.ReadString();
            Name = shObject.ReadString();

            // Handle material define type change.
            if (shDoc.getVersionMetadata("SLIDE3_BLOCK_MODEL_VERSION_LABEL") < 2.0)
            {
                // Files below version 2.0 carry a define type label, then a byte length and the
                // serialised legacy model. An empty label stops reading before the length and
                // model.
                var define_type_string = shObject.ReadString();

                if (!string.IsNullOrEmpty(define_type_string))
                {
                    DefineType = (BlockModelDefineType)EnumViewConverter
                        .GetEnumValueFromFileLabel(typeof(BlockModelDefineType), define_type_string);
                }
                else
                {
                    return;
                }
                var block_model_length = shObject.ReadInt32();


                // A length of zero or less means no model bytes follow, leaving BlockModelNew
                // unchanged.
                if (block_model_length > 0)
                {
                    var br = new BinaryReader(new MemoryStream(shObject.ReadBytes(block_model_length)));
                    // Reads from a memory stream because The block model importer took it from the file stream
                    BlockModelWithMaterial block_model = new BlockModelWithMaterial(0);
                    // Fills an empty legacy model from the copied bytes. Assigning the converted
                    // result goes through the BlockModelNew setter, which rebuilds the material
                    // list and raises the change events.
                    block_model.Deserialize(br);

                    BlockModelNew = ConvertOldToNew(block_model);
                }
            }
        }

        public string GetExportFileName()
        {
            return "Block Model";
        }

        /// <summary>
        /// The parameter block, when there is one, is written before the column header line, and
        /// then one row per block of the legacy model: its centroid, its size and its material name.
        /// </summary>
        public void WriteCSVString(StreamWriter sw)
        {
            // Maps material IDs to display names; a later entry with the same ID overwrites an
            // earlier one.
            var mat_dic = new Dictionary<string, string>();

            for (var i = 0; i < MatDataList.Count; i++)
            {
                mat_dic[MatDataList[i].ID] = MatDataList[i].Name;
            }

            if (Parameters != null) sw.Write(Parameters.CreateCSVString());

            // The header line is written even without parameters. Rows follow only when Parameters
            // exists, because block positions are computed from it.
            sw.WriteLine("x,y,z,dx,dy,dz,material");

            if (Parameters == null) return;
            foreach (var block in BlockModel.GetBlockMaterials())
            {
                // Each centroid is the minimum centroid plus the block index times the block size,
                // e.g. MinCentroidX 5, index 3 and size 10 give x = 35. InvariantCulture keeps the
                // decimal point a period so commas stay column separators. An ID with no name in
                // MatDataList is written as the ID itself.
                sw.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6}",
                    Parameters.MinCentroidX + block.Key.Item1 * Parameters.BlockSizeX,
                    Parameters.MinCentroidY + block.Key.Item2 * Parameters.BlockSizeY,
                    Parameters.MinCentroidZ + block.Key.Item3 * Parameters.BlockSizeZ,
                    Parameters.BlockSizeX, Parameters.BlockSizeY, Parameters.BlockSizeZ,
                    mat_dic.TryGetValue(block.Value, out var name) ? name : block.Value));
            }
        }

        /// <summary>
        /// Returns no header text; WriteCSVString writes its own header line.
        /// </summary>
        public string GetHeaders()
        {
            return "";
        }
    }

    /// <summary>
    /// Wraps one material's property data so its tree shows a single Mat node, used as a child
    /// under block information.
    /// </summary>
    public class BlockModelMaterial : IRFCProperty
    {
        [DisplayProperty("Material", "Mat")]
        [DisplayName("Material")]
        [PropertyDataProperty(true)]
        public PropertyData Mat { get; set; }

        public BlockModelMaterial(PropertyData mat)
        {
            Mat = mat;
        }

        public RFCPropertyTree buildTree(IStagedProject proj)
        {
            var nthis = proj as SlideProject;

            var thisnode = new RFCPropertyTree(this);

            if (nthis != null)
            {
                thisnode.AddNodeToRoot("Mat",
                    new RFCPropertyNotFilter(eRFCPropertyTreeFilters.HIDE));
            }

            return thisnode;
        }
    }

    /// <summary>
    /// Exposes mean, min and max of one stats-bearing data type as tree nodes; each value is
    /// requested from the data type on every read.
    /// </summary>
    public class BlockModelDimensionRFCProp : IRFCProperty
    {
        private StatsHavingBlockModelDataTypeTest data;

        [DisplayProperty("Mean", "Mean")]
        public double Mean => data.mean();

        [DisplayProperty("Min", "Min")]
        public double Min => data.min();

        [DisplayProperty("Max", "Max")]
        public double Max => data.max();


        public BlockModelDimensionRFCProp(StatsHavingBlockModelDataTypeTest data)
        {
            this.data = data;
        }


        public RFCPropertyTree buildTree(IStagedProject proj)
        {
            var nthis = proj as SlideProject;

            var thisnode = new RFCPropertyTree(this);

            if (nthis != null)
            {
                thisnode.AddNodeToRoot("Mean",
                    new RFCPropertyNotFilter(eRFCPropertyTreeFilters.HIDE));
                thisnode.AddNodeToRoot("Min",
                    new RFCPropertyNotFilter(eRFCPropertyTreeFilters.HIDE));
                thisnode.AddNodeToRoot("Max",
                    new RFCPropertyNotFilter(eRFCPropertyTreeFilters.HIDE));
            }

            return thisnode;
        }
    }
}
