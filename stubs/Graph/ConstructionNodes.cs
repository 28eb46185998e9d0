// Stand-in for the outside library namespace RFC (construction operation nodes read from older files, annotations): a plain replacement written from its callers in src/.
// The operations keep their parameters; they do no modelling (perform keeps the children as they are).

using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    /// <summary>Base of the modelling operations: keeps the parameters, perform leaves the children.</summary>
    public abstract partial class ConstructionOperationNode : OperationNode
    {
        protected ConstructionOperationNode(string uid, string name, CAD3DGraph graph, params IEnumerable<GeometryNode>[] inputs)
            : base(uid, name, graph)
        {
            foreach (IEnumerable<GeometryNode> list in inputs)
            {
                if (list == null)
                {
                    continue;
                }
                foreach (GeometryNode n in list)
                {
                    addParent(n);
                }
            }
        }
    }

    /// <summary>A list entry of a loft.</summary>
    public partial class ObservableIndexedGeometryNode
    {
    }

    public partial class UnionNode : ConstructionOperationNode
    {
        public UnionNode(string uid, string name, IList<GeometryNode> operands, CAD3DGraph graph, GeometryNode imprint_operand, List<GeometryNode> imprint_nodes)
            : base(uid, name, graph, operands)
        {
        }
    }

    public partial class DifferenceNode : ConstructionOperationNode
    {
        public DifferenceNode(string uid, string name, IList<GeometryNode> blanks, IList<GeometryNode> tools, bool keepTools, CAD3DGraph graph, GeometryNode imprint_operand, List<GeometryNode> imprint_nodes)
            : base(uid, name, graph, blanks, tools)
        {
            KeepTools = keepTools;
        }

        public bool KeepTools { get; set; }
    }

    public partial class IntersectionNode : ConstructionOperationNode
    {
        public IntersectionNode(string uid, string name, IList<GeometryNode> blanks, IList<GeometryNode> tools, CAD3DGraph graph, GeometryNode imprint_operand, List<GeometryNode> imprint_nodes)
            : base(uid, name, graph, blanks, tools)
        {
        }
    }

    public partial class SplitterNode : ConstructionOperationNode
    {
        public SplitterNode(string uid, string name, IList<GeometryNode> blanks, IList<GeometryNode> tools, CAD3DGraph graph, GeometryNode imprint_operand, List<GeometryNode> imprint_nodes)
            : base(uid, name, graph, blanks, tools)
        {
        }
    }

    /// <summary>Divides the external volume by the given tools.</summary>
    public partial class ExternalSplitterNode : ConstructionOperationNode, IExternalModifier
    {
        public ExternalSplitterNode(string uid, string name, IList<GeometryNode> blanks, IList<GeometryNode> tools, CAD3DGraph graph)
            : base(uid, name, graph, blanks, tools)
        {
        }
    }

    /// <summary>Divides the external volume into pieces that were divided before import.</summary>
    public partial class ExternalPresplittedNode : ConstructionOperationNode, IExternalModifier
    {
        public ExternalPresplittedNode(string uid, string name, IList<GeometryNode> blanks, IList<GeometryNode> pieces, CAD3DGraph graph)
            : base(uid, name, graph, blanks, pieces)
        {
        }
    }

    public partial class ExternalExtensionNode : ConstructionOperationNode, IExternalModifier
    {
        public ExternalExtensionNode(string uid, string name, IList<GeometryNode> operands, CAD3DGraph graph, GeometryNode imprint_operand, List<GeometryNode> imprint_nodes)
            : base(uid, name, graph, operands)
        {
        }
    }

    public partial class ImprintVertexNode : ConstructionOperationNode
    {
        public ImprintVertexNode(string uid, string name, IList<GeometryNode> targets, IList<GeometryNode> tools, CAD3DGraph graph, bool keepTools)
            : base(uid, name, graph, targets, tools)
        {
        }
    }

    public partial class ImprintEdgeNode : ConstructionOperationNode
    {
        public ImprintEdgeNode(string uid, string name, IList<GeometryNode> targets, IList<GeometryNode> tools, CAD3DGraph graph)
            : base(uid, name, graph, targets, tools)
        {
        }
    }

    public partial class LoftNode : ConstructionOperationNode
    {
        public LoftNode(string uid, string name, List<ObservableIndexedGeometryNode> sections, int degree, bool closeTop, bool closeBottom, CAD3DGraph graph)
            : base(uid, name, graph)
        {
            Sections = sections ?? new List<ObservableIndexedGeometryNode>();
            Degree = degree;
            CloseTop = closeTop;
            CloseBottom = closeBottom;
        }

        public List<ObservableIndexedGeometryNode> Sections { get; private set; }
        public int Degree { get; set; }
        public bool CloseTop { get; set; }
        public bool CloseBottom { get; set; }
    }

    public partial class ReverseCurveNode : ConstructionOperationNode
    {
        public ReverseCurveNode(string uid, string name, List<GeometryNode> curves, CAD3DGraph graph)
            : base(uid, name, graph, curves)
        {
        }
    }

    public partial class ExtractBoundingCurveNode : ConstructionOperationNode
    {
        public ExtractBoundingCurveNode(string uid, string name, List<GeometryNode> surfaces, CAD3DGraph graph)
            : base(uid, name, graph, surfaces)
        {
        }
    }

    public partial class ExtrusionNode : ConstructionOperationNode
    {
        public ExtrusionNode(string uid, string name, GeometryNode profile, Vector3D direction, double offset, double depth, bool closeVolume, CAD3DGraph graph)
            : base(uid, name, graph)
        {
            addParent(profile);
            Direction = direction;
            Offset = offset;
            Depth = depth;
            CloseVolume = closeVolume;
        }

        public Vector3D Direction { get; set; }
        public double Offset { get; set; }
        public double Depth { get; set; }
        public bool CloseVolume { get; set; }
    }

    public partial class RevolveNode : ConstructionOperationNode
    {
        public RevolveNode(string uid, string name, GeometryNode profile, CAD3DGraph graph, double startAngle, double deltaAngle, Vector3D axis, Point3D center, int slices, double tolerance)
            : base(uid, name, graph)
        {
            addParent(profile);
            StartAngle = startAngle;
            DeltaAngle = deltaAngle;
            Axis = axis;
            Center = center;
            Slices = slices;
            Tolerance = tolerance;
        }

        public double StartAngle { get; set; }
        public double DeltaAngle { get; set; }
        public Vector3D Axis { get; set; }
        public Point3D Center { get; set; }
        public int Slices { get; set; }
        public double Tolerance { get; set; }
    }

    public partial class CopyNode : ConstructionOperationNode
    {
        public CopyNode(string uid, string name, string sourceUid, CAD3DGraph graph, Point3D firstPoint, Point3D secondPoint, Vector3D firstVector, Vector3D secondVector, int firstCopies, int secondCopies, double firstSpacing, double secondSpacing, bool twoD)
            : base(uid, name, graph)
        {
            SourceUID = sourceUid;
            FirstPoint = firstPoint;
            SecondPoint = secondPoint;
            FirstVector = firstVector;
            SecondVector = secondVector;
            FirstCopies = firstCopies;
            SecondCopies = secondCopies;
            FirstSpacing = firstSpacing;
            SecondSpacing = secondSpacing;
            TwoD = twoD;
        }

        public string SourceUID { get; set; }
        public Point3D FirstPoint { get; set; }
        public Point3D SecondPoint { get; set; }
        public Vector3D FirstVector { get; set; }
        public Vector3D SecondVector { get; set; }
        public int FirstCopies { get; set; }
        public int SecondCopies { get; set; }
        public double FirstSpacing { get; set; }
        public double SecondSpacing { get; set; }
        public bool TwoD { get; set; }
    }

    public partial class SweepNode : ConstructionOperationNode
    {
        public SweepNode(string uid, string name, GeometryNode profile, GeometryNode path, bool closeVolume, bool reversePath, Point2D profilePoint, Vector3D profileNormal, double profileRollAngle, CAD3DGraph graph)
            : base(uid, name, graph)
        {
            addParent(profile);
            addParent(path);
            CloseVolume = closeVolume;
            ReversePath = reversePath;
            ProfilePoint = profilePoint;
            ProfileNormal = profileNormal;
            ProfileRollAngle = profileRollAngle;
        }

        public bool CloseVolume { get; set; }
        public bool ReversePath { get; set; }
        public Point2D ProfilePoint { get; set; }
        public Vector3D ProfileNormal { get; set; }
        public double ProfileRollAngle { get; set; }
    }

    public partial class TransformationNode : ConstructionOperationNode
    {
        public TransformationNode(string uid, string name, IList<GeometryNode> operands, Transformation transformation, CAD3DGraph graph)
            : base(uid, name, graph, operands)
        {
            Transformation = transformation;
        }

        public Transformation Transformation { get; set; }
    }

    public partial class SubEntityTransformationNode : ConstructionOperationNode
    {
        private List<EntityPiece> _pieces = new List<EntityPiece>();

        public SubEntityTransformationNode(string uid, string name, IList<GeometryNode> operands, List<EntityPiece> pieces, Transformation transformation, CAD3DGraph graph)
            : base(uid, name, graph, operands)
        {
            Transformation = transformation;
            setPieces(pieces);
        }

        public Transformation Transformation { get; set; }

        public void setPieces(List<EntityPiece> pieces)
        {
            _pieces = pieces ?? new List<EntityPiece>();
        }
    }

    public partial class SegmentNode : ConstructionOperationNode
    {
        public SegmentNode(string uid, string name, GeometryNode operand, SegmentPath path, List<double> segmentLengths, bool directionFlipped, CAD3DGraph graph, GeometryNode imprint_operand, List<GeometryNode> imprint_nodes)
            : base(uid, name, graph)
        {
            addParent(operand);
            Path = path;
            SegmentLengths = segmentLengths ?? new List<double>();
            DirectionFlipped = directionFlipped;
        }

        public SegmentPath Path { get; set; }
        public List<double> SegmentLengths { get; set; }
        public bool DirectionFlipped { get; set; }
    }

    public partial class SectionGeomByPlaneNode : ConstructionOperationNode
    {
        public SectionGeomByPlaneNode(string uid, string name, IList<GeometryNode> operands, IList<GeometryNode> planes, CAD3DGraph graph)
            : base(uid, name, graph, operands, planes)
        {
        }
    }

    public partial class CreatePlanarPolygonNode : ConstructionOperationNode
    {
        public CreatePlanarPolygonNode(string uid, string name, IList<GeometryNode> curves, int index, CAD3DGraph graph)
            : base(uid, name, graph, curves)
        {
            Index = index;
        }

        public int Index { get; set; }
    }

    /// <summary>A piece of a node split by a splitter.</summary>
    public partial class SplittedGeometryNode : DerivedGeometryNode
    {
        public SplittedGeometryNode(string uid, string name, Entity origEntity, Entity cleanEntity, LabelModel label, OperationNode parent, CAD3DGraph graph, bool initializeLater, int pieceIndex)
            : base(uid, name, origEntity, cleanEntity, label, parent, graph, false, initializeLater)
        {
            PieceIndex = pieceIndex;
        }

        public int PieceIndex { get; set; }
    }

    /// <summary>Kinds of annotation.</summary>
    public enum eAnnotationType
    {
    }

    /// <summary>Parameters of an annotation.</summary>
    public partial class AnnotationParameters
    {
        public AnnotationParameters(eAnnotationType type)
        {
            Type = type;
        }

        public eAnnotationType Type { get; private set; }

        public string Text { get; set; } = "";

        public static AnnotationParameters CreateNewParameters(eAnnotationType type)
        {
            return new AnnotationParameters(type);
        }

        /// <summary>Reads the annotation text from a legacy binary file.</summary>
        public void fromSerialObject(System.IO.BinaryReader reader, double version, Dictionary<string, object> map)
        {
            Text = reader.ReadString();
        }
    }

    /// <summary>A note placed in the model.</summary>
    public partial class AnnotationNode : GeometryNode
    {
        public AnnotationNode(string uid, string name, Entity origEntity, Entity cleanEntity, CAD3DGraph graph, AnnotationParameters parameters)
            : base(uid, name, origEntity, cleanEntity, null, graph, false, false)
        {
            Parameters = parameters;
            Role = CAD3DGraph.ANNOTATION_ROLE;
        }

        public AnnotationParameters Parameters { get; set; }
    }
}
