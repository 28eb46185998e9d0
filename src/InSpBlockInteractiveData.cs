/*
 * Holds the data for inset meshes and saves it to a serial hierarchical document. InsetEntityData
 * pairs an Eyeshot entity with a colour and the UID of a related CAD node. InsetPoint3D adds a
 * second Z value to a point, and InsetColourTriangle holds a solid colour and a material colour
 * and picks one with a flag. InsetMeshModal groups these vertices and triangles with an outline
 * polyline, and it hands each triangle to the triangle's own ReadData and WriteData inside its
 * "InsetTriList" element. In every class, ReadData reads values in the same order that WriteData
 * writes them, so the two methods must be changed together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RFC;
using System.Xml.Linq;
using Slide3;
using DesignStandards;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Diagnostics.Eventing.Reader;

namespace Slide3
{
	public class InsetEntityData
	{
		private Entity ent;
		private Color colour;
		/// <summary>
		/// Only the UID string is kept, not the node itself, so this value can be written to a file
		/// and read back.
		/// </summary>
		private string _relatedNodeId;
		public InsetEntityData()
		{
			ent = null;
			colour = Color.Gray;
			_relatedNodeId = null;
		}

		public InsetEntityData(Entity e, Color c, GeometryNode og = null)
		{
			ent = e;
			colour = c;
			// The UID comes only from a CADNode; a null node, or any other kind of GeometryNode,
			// leaves RelatedNodeId null.
			_relatedNodeId = og as CADNode == null ? null : (og as CADNode).UID;

		}

		public InsetEntityData(InsetEntityData inset_data)
		{
			// The copy gets a clone of the source entity, so changing one does not change the
			// other. The source must have a non-null entity, because Clone is called on it.
			ent = inset_data.ent.Clone() as Entity;
			colour = inset_data.Colour;
			_relatedNodeId = inset_data.RelatedNodeId;
		}

		public Entity Ent
		{
			get { return ent; }
			set { ent = value; }
		}
		public Color Colour
		{
			get { return colour; }
			set { colour = value; }
		}
		public string RelatedNodeId
		{
			get { return _relatedNodeId; }
		}

		#region IPersistence Serialization
		public void ReadData(SerialHierarchicalDocumentWithMetadata doc, SerialHierarchicalObjectElement node, ICAD3DProject project)
		{
			// The read order must match WriteData: first the node id string, then the colour as an
			// ARGB int, then the entity list.
			_relatedNodeId = node.ReadString();
			colour = Color.FromArgb(node.ReadInt32());

			var list = new EyeshotBinReader(doc, node).LoadElements();
			// Only the first loaded element is used, because WriteData always writes an array with
			// a single entity.
			Ent = list[0];
		}

		/// <summary>
		/// Writes the data.
		/// </summary>
		/// <param name="doc">The document.</param>
		/// <param name="node">The node.</param>
		public void WriteData(SerialHierarchicalDocumentWithMetadata doc, SerialHierarchicalObjectElement node, ICAD3DProject project)
		{
			node.Write(RelatedNodeId);
			node.Write(colour.ToArgb());

			Entity[] list = new Entity[] { ent };
			new EyeshotBinWriter(doc, node, project).WriteElements(list);
		}
		#endregion
	}

	public class InsetPoint3D : Point3D
	{
        /// <summary>
        /// This is a second Z value for each vertex. When InsetMeshModal.ReadData reads an older
        /// file that has no such value, it sets this to double.MaxValue.
        /// </summary>
        private double _altZ;

        public double AltZ
        {
            get { return _altZ; }
        }

        public InsetPoint3D(double x, double y, double z, double alt_z) : base(x, y, z)
        {
            _altZ = alt_z;
        }
    }

	public class InsetColourTriangle : RichTriangle
	{
		/// <summary>
		/// The constructors set this to false, so DrawColor returns the solid colour until
		/// UseMaterial is set to true.
		/// </summary>
		private bool _use_material;
		private System.Drawing.Color _solid_color = System.Drawing.Color.Red;
		private System.Drawing.Color _material_color = System.Drawing.Color.Red;

		/// <summary>
		/// InsetMeshModal.ReadData uses this constructor for each triangle and then fills in the
		/// indices and colours.
		/// </summary>
		public InsetColourTriangle()
		{
			_solid_color = Color.Gray;
			_material_color = Color.Red;
			_use_material = false;
		}

		public InsetColourTriangle(int v1, int v2, int v3, System.Drawing.Color solid_color, System.Drawing.Color mat_color)
			: base(v1, v2, v3)
		{
			_solid_color = solid_color;
			_material_color = mat_color;
			_use_material = false;
		}

		public System.Drawing.Color DrawColor
		{
			// Example: with a solid colour of Gray, a material colour of Red and UseMaterial set
			// to true, DrawColor returns Red.
			get { return (_use_material) ? _material_color : _solid_color; }
		}

		public bool UseMaterial
		{
			get { return _use_material; }
			set { _use_material = value; }
		}

		public System.Drawing.Color SolidColor
		{
			get { return _solid_color; }
			set { _solid_color = value; }
		}

		public System.Drawing.Color MaterialColor
		{
			get { return _material_color; }
		}

        #region IPersistence Serialization
        public void ReadData(SerialHierarchicalDocumentWithMetadata doc, SerialHierarchicalObjectElement node, ICAD3DProject project)
		{
			// InsetMeshModal.ReadData calls this once for each triangle, passing its
			// "InsetTriList" element, and each triangle reads its values from a "TriNode" child of
			// that element.
			SerialHierarchicalObjectElement node_tri = node.ReadObjectElement("TriNode");
			this.V1 = node_tri.ReadInt32();
			this.V2 = node_tri.ReadInt32();
			this.V3 = node_tri.ReadInt32();
			// UseMaterial is not part of the saved data, so a triangle that has just been read
			// keeps the false value set by its constructor.
			_solid_color = System.Drawing.Color.FromArgb(node_tri.ReadInt32());
			_material_color = System.Drawing.Color.FromArgb(node_tri.ReadInt32());
		}

		/// <summary>
		/// Writes the data.
		/// </summary>
		/// <param name="doc">The document.</param>
		/// <param name="node">The node.</param>
		public void WriteData(SerialHierarchicalDocumentWithMetadata doc, SerialHierarchicalObjectElement node, ICAD3DProject project)
		{
			// The values are written in this order: the three vertex indices, then the solid
			// colour and the material colour as ARGB ints. This order is the one that ReadData
			// expects.
			SerialHierarchicalObjectElement node_tri = node.beginWriteNewObject("TriNode");
			node_tri.Write(this.V1);
			node_tri.Write(this.V2);
			node_tri.Write(this.V3);
			node_tri.Write(_solid_color.ToArgb());
			node_tri.Write(_material_color.ToArgb());
			node.endWriteNewObject();
		}
		#endregion
	}

	public class InsetMeshModal
	{
		/// <summary>
		/// These three fields are public and the parameterless constructor leaves them unset.
		/// WriteData needs all three to be non-null.
		/// </summary>
		public IList<InsetPoint3D> Verts;
		public IList<InsetColourTriangle> Tris;
		public List<Point3D> InsetOutline;

		public InsetMeshModal()
		{

		}
		public InsetMeshModal(IList<InsetPoint3D> vs, IList<InsetColourTriangle> ts, List<Point3D> outline)
		{
			Verts = vs;
			Tris = ts;
			InsetOutline = outline;
		}

		// Just a cast of the verts to Point3D, stripping away the altZ info.
		private List<Point3D> StampMeshVerts
		{
			// Each call builds a new list of new points, so changes to that list do not reach
			// Verts.
			get { return Verts.Select(pt => new Point3D(pt.X, pt.Y, pt.Z)).ToList(); }
		}

		#region IPersistence Serialization
		public void ReadData(SerialHierarchicalDocumentWithMetadata doc, SerialHierarchicalObjectElement node, ICAD3DProject project)
		{
			// The version comes from the document's metadata and decides below whether each vertex
			// has a fourth stored value.
			double version = doc.getVersionMetadata("RESULT_CUT_FILE_VERSION");

			// Points
			SerialHierarchicalObjectElement node_pts = node.ReadObjectElement("PointList");
			int vert_c = node_pts.ReadInt32();
			this.Verts = new List<InsetPoint3D>(vert_c);
			for(int i=0; i<vert_c; i++)
			{
				double x = node_pts.ReadDouble();
				double y = node_pts.ReadDouble();
				double z = node_pts.ReadDouble();
				// double.MaxValue is used as the alternate Z for vertices that were written
				// without one.
				double alt_z = double.MaxValue; 
				if (version >= 1.002f)
				{
					alt_z = node_pts.ReadDouble();
				}

				InsetPoint3D pt = new InsetPoint3D(x, y, z, alt_z);
				this.Verts.Add(pt);
			}

			// Tris
			SerialHierarchicalObjectElement node_tris = node.ReadObjectElement("InsetTriList");
			int stri_c = node_tris.ReadInt32();
			this.Tris = new List<InsetColourTriangle>(stri_c);
			for (int i = 0; i < stri_c; i++)
			{
				// A new triangle is created for each stored entry and then fills itself from the
				// element.
				InsetColourTriangle stri = new InsetColourTriangle();
				stri.ReadData(doc, node_tris, project);
				this.Tris.Add(stri);
			}

			// Outline
			SerialHierarchicalObjectElement node_outline = node.ReadObjectElement("Outline");
			int out_c = node_outline.ReadInt32();
			this.InsetOutline = new List<Point3D>(out_c);
			for (int i=0; i<out_c; i++)
			{
				Point3D pt = new Point3D() ;
				pt.X = node_outline.ReadDouble();
				pt.Y = node_outline.ReadDouble();
				pt.Z = node_outline.ReadDouble();
				this.InsetOutline.Add(pt);
			}

		}

		/// <summary>
		/// Writes the data.
		/// </summary>
		/// <param name="doc">The document.</param>
		/// <param name="node">The node.</param>
		public void WriteData(SerialHierarchicalDocumentWithMetadata doc, SerialHierarchicalObjectElement node, ICAD3DProject project)
		{
			// pts
			SerialHierarchicalObjectElement node_pts = node.beginWriteNewObject("PointList");
			// The count is written before the points, so that ReadData can size its list and know
			// how many points to read.
			node_pts.Write(this.Verts.Count<InsetPoint3D>());
			foreach (InsetPoint3D pt in this.Verts)
			{
				node_pts.Write(pt.X);
				node_pts.Write(pt.Y);
				node_pts.Write(pt.Z);
				// WriteData always writes four doubles for each vertex. ReadData reads the fourth
				// one only when the document's version metadata is at least 1.002.
				node_pts.Write(pt.AltZ);
			}
			node.endWriteNewObject();

			// Inset Tris
			SerialHierarchicalObjectElement node_tris = node.beginWriteNewObject("InsetTriList");
			node_tris.Write(this.Tris.Count<InsetColourTriangle>());
			foreach (InsetColourTriangle stri in this.Tris)
			{
				stri.WriteData(doc, node_tris, project);
			}
			node.endWriteNewObject();

			// Outline
			SerialHierarchicalObjectElement node_outline = node.beginWriteNewObject("Outline");
			// Outline points have no alternate Z, so each one is stored as three doubles, as
			// ReadData expects.
			node_outline.Write(this.InsetOutline.Count<Point3D>());
			foreach (Point3D pt in this.InsetOutline)
			{
				node_outline.Write(pt.X);
				node_outline.Write(pt.Y);
				node_outline.Write(pt.Z);
			}
			node.endWriteNewObject();
		}
		#endregion

	}
}
