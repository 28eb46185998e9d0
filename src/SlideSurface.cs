/*
 * Names slope-stability analysis methods and stores one slip surface: an ID, a data mode, a circle
 * center and radius, a vertex polyline, one factor of safety per method, and B1, with XML read and
 * write. toXML writes each factor under the label from ToFileLabel, and fromXML reads it back
 * through ToAnalysisType, so a save and load round-trips only while those two tables match.
 * fromXML appends to the current dictionary and vertex list instead of replacing them, so it is
 * meant for a freshly built surface.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using RFC;

namespace Slide3
{
	/// <summary>
	/// Groups the conversions between SlideAnalysisTypes, the lowercase labels stored in XML,
	/// on-screen names and Results.AnalysisMethod.
	/// </summary>
	public static class SlideAnalysisTypesExtension
	{
		/// <summary>
		/// Gives the label written into XML for each method; None or any value not listed gives an
		/// empty string, which ToAnalysisType turns back into None.
		/// </summary>
		public static string ToFileLabel(this SlideAnalysisTypes type) {
			switch (type) {
				case SlideAnalysisTypes.Ordinary_Fellenius:
					return "ordinary / fellenius";
				case SlideAnalysisTypes.Bishop_Simplified:
					return "bishop simplified";
				case SlideAnalysisTypes.Janbu_Simplified:
					return "janbu simplified";
				case SlideAnalysisTypes.Janbu_Corrected:
					return "janbu corrected";
				case SlideAnalysisTypes.Spencer:
					return "spencer";
				case SlideAnalysisTypes.Corp_of_Eng1:
					return "corp of eng#1";
				case SlideAnalysisTypes.Corp_of_Eng2:
					return "corp of eng#2";
				case SlideAnalysisTypes.Lowe_Karafiath:
					return "lowe-karafiath";
				case SlideAnalysisTypes.Gle_Morgenstern_Price:
					return "gle/morgenstern-price";
				case SlideAnalysisTypes.Sarma:
					return "sarma";
				default:
					return "";
			}
		}

		/// <summary>
		/// Display names are not file labels: Bishop_Simplified shows "Bishop" and
		/// Gle_Morgenstern_Price shows "GLE", and ToAnalysisType does not parse either of them.
		/// </summary>
		public static string ToDisplayName(this SlideAnalysisTypes type) {
			switch (type) {
				case SlideAnalysisTypes.Ordinary_Fellenius:
					return "Ordinary / Fellenius";
				case SlideAnalysisTypes.Bishop_Simplified:
					return "Bishop";
				case SlideAnalysisTypes.Janbu_Simplified:
					return "Janbu";
				case SlideAnalysisTypes.Janbu_Corrected:
					return "Janbu Corrected";
				case SlideAnalysisTypes.Spencer:
					return "Spencer";
				case SlideAnalysisTypes.Corp_of_Eng1:
					return "Corp of Eng#1";
				case SlideAnalysisTypes.Corp_of_Eng2:
					return "Corp of Eng#2";
				case SlideAnalysisTypes.Lowe_Karafiath:
					return "Lowe-Karafiath";
				case SlideAnalysisTypes.Gle_Morgenstern_Price:
					return "GLE";
				case SlideAnalysisTypes.Sarma:
					return "Sarma";
				default:
					return "";
			}
		}

		/// <summary>
		/// Matches only the exact, case-sensitive file labels, so "Spencer" or "bishop" gives None;
		/// a null string also falls to the default and gives None.
		/// </summary>
		public static SlideAnalysisTypes ToAnalysisType(this string typeStr) {
			switch (typeStr) {
				case "ordinary / fellenius":
					return SlideAnalysisTypes.Ordinary_Fellenius;
				case "bishop simplified":
					return SlideAnalysisTypes.Bishop_Simplified;
				case "janbu simplified":
					return SlideAnalysisTypes.Janbu_Simplified;
				case "janbu corrected":
					return SlideAnalysisTypes.Janbu_Corrected;
				case "spencer":
					return SlideAnalysisTypes.Spencer;
				case "corp of eng#1":
					return SlideAnalysisTypes.Corp_of_Eng1;
				case "corp of eng#2":
					return SlideAnalysisTypes.Corp_of_Eng2;
				case "lowe-karafiath":
					return SlideAnalysisTypes.Lowe_Karafiath;
				case "gle/morgenstern-price":
					return SlideAnalysisTypes.Gle_Morgenstern_Price;
				case "sarma":
					return SlideAnalysisTypes.Sarma;
				default:
					return SlideAnalysisTypes.None;
			}
		}

		/// <summary>
		/// Only four methods have a counterpart here; every other value gives None, which
		/// AddFSForType would ignore.
		/// </summary>
		public static SlideAnalysisTypes To2DAnalysisType(this Results.AnalysisMethod method) {
			switch (method) {
				case Results.AnalysisMethod.BISHOP:
					return SlideAnalysisTypes.Bishop_Simplified;
				case Results.AnalysisMethod.JANBU:
					return SlideAnalysisTypes.Janbu_Simplified;
				case Results.AnalysisMethod.SPENCER:
					return SlideAnalysisTypes.Spencer;
				case Results.AnalysisMethod.GLE:
					return SlideAnalysisTypes.Gle_Morgenstern_Price;
				default:
					return SlideAnalysisTypes.None;
			}
		}

		/// <summary>
		/// The default is BISHOP rather than an error, so a round trip is not symmetric: Spencer
		/// goes to SPENCER and back to Spencer, but Sarma goes to BISHOP and comes back as
		/// Bishop_Simplified.
		/// </summary>
		public static Results.AnalysisMethod To3DAnalysisType(this SlideAnalysisTypes type) {
			switch (type) {
				case SlideAnalysisTypes.Bishop_Simplified:
					return Results.AnalysisMethod.BISHOP;
				case SlideAnalysisTypes.Janbu_Simplified:
					return Results.AnalysisMethod.JANBU;
				case SlideAnalysisTypes.Spencer:
					return Results.AnalysisMethod.SPENCER;
				case SlideAnalysisTypes.Gle_Morgenstern_Price:
					return Results.AnalysisMethod.GLE;
				default:
					return Results.AnalysisMethod.BISHOP;
			}
		}
	}

	/// <summary>
	/// A surface can hold both a circle (Center, Radius) and a vertex list, and a factor of safety
	/// keyed by each analysis method that was run on it.
	/// </summary>
	public class SlideSurface : IXMLConvertible
	{
		int id;
		public int ID {
			get => id; set => id = value;
		}

		int dataMode;
		public int DataMode {
			get => dataMode; set => dataMode = value;
		}

		System.Windows.Point center;
		public System.Windows.Point Center {
			get => center; set => center = value;
		}

		double radius;
		public double Radius {
			get => radius; set => radius = value;
		}

		IDictionary<SlideAnalysisTypes, double> analysisTypeToFS;
		public IDictionary<SlideAnalysisTypes, double> AnalysisTypeToFS {
			get => analysisTypeToFS; set => analysisTypeToFS = value;
		}

		IList<System.Windows.Point> vertices;
		public IList<System.Windows.Point> Vertices {
			get => vertices; set => vertices = value;
		}

		double b1;
		public double B1 {
			get => b1; set => b1 = value;
		}

		public SlideSurface() {
			AnalysisTypeToFS = new System.Collections.Generic.Dictionary<SlideAnalysisTypes, double>();
			Vertices = new List<System.Windows.Point>();
		}
		/// <summary>
		/// Copies the dictionary and vertex list into new collections, so later edits to either
		/// surface leave the other unchanged; Point is a struct, so each vertex is copied by value.
		/// A null collection on other makes these constructors throw.
		/// </summary>
		public SlideSurface(SlideSurface other) {
			ID = other.ID;
			DataMode = other.DataMode;
			Center = other.Center;
			Radius = other.Radius;
			AnalysisTypeToFS = new System.Collections.Generic.Dictionary<SlideAnalysisTypes, double>(other.AnalysisTypeToFS);
			Vertices = new List<System.Windows.Point>(other.Vertices);
			B1 = other.B1;
		}

		/// <summary>
		/// Moves the center and every vertex by the same offset and leaves Radius unchanged; a
		/// center of (2,3) moved by (1,-1) becomes (3,2).
		/// </summary>
		internal virtual void Translate(System.Windows.Point translation) {
			Center = new System.Windows.Point(Center.X + translation.X, Center.Y + translation.Y);
			for (int i = 0; i < Vertices.Count; i++) {
				// Point is a value type, so the list element must be replaced with a new Point,
				// because changing X on the copy returned by the indexer would not reach the list.
				Vertices[i] = new System.Windows.Point(Vertices[i].X + translation.X, Vertices[i].Y + translation.Y);
			}
		}

		public void AddFSForType(SlideAnalysisTypes type, double FS) {
			// Covers a surface whose dictionary was set to null through the property setter.
			if (AnalysisTypeToFS == null) {
				AnalysisTypeToFS = new Dictionary<SlideAnalysisTypes, double>();
			}
			// Dictionary.Add throws on a key that is already present, so each method may hold only
			// one factor of safety. None, an unknown label, holds none.
			if (type != SlideAnalysisTypes.None)
				AnalysisTypeToFS.Add(type, FS);
		}

		public void SetCenter(double xc, double yc) {
			Center = new System.Windows.Point(xc, yc);
		}

		/// <summary>
		/// Vertices are appended in call order, and that order defines the polyline.
		/// </summary>
		public void AddVertex(double x, double y) {
			if (Vertices == null) {
				Vertices = new List<System.Windows.Point>();
			}
			Vertices.Add(new System.Windows.Point(x, y));
		}

		/// <summary>
		/// Each Item call passes the current value as its default, so a missing element leaves that
		/// field as it was.
		/// </summary>
		public virtual void fromXML(XObjectElement xElement, XDocumentWithMetadata xDoc) {
			ID = xElement.Item("ID", ID);
			DataMode = xElement.Item("DataMode", DataMode);
			Center = xElement.Item("Center", Center);
			Radius = xElement.Item("Radius", Radius);
			XObjectElement analysisTypeToFSElement = xElement.ObjectElement("AnalysisTypeToFS");
			if (analysisTypeToFSElement != null) {
				// Reads every child element, whatever its name; an unknown label maps to None and
				// is dropped by AddFSForType, and a missing Value reads as 0.0.
				foreach (XObjectElement fsElement in analysisTypeToFSElement.ObjectElements()) {
					string analysisTypeString = fsElement.Item("AnalysisType", "");
					SlideAnalysisTypes slideAnalysisTypes = analysisTypeString.ToAnalysisType();
					double analysisTypeFS = fsElement.Item("Value", 0.0);

					AddFSForType(slideAnalysisTypes, analysisTypeFS);
				}
			}
			XObjectElement verticesElement = xElement.ObjectElement("Vertices");
			if (verticesElement != null) {
				// A vertex with a missing X or Y gets 0.0 for it and is still appended.
				foreach (XObjectElement vertexElement in verticesElement.ObjectElements()) {
					double vertexX = vertexElement.Item("X", 0.0);
					double vertexY = vertexElement.Item("Y", 0.0);

					AddVertex(vertexX, vertexY);
				}
			}
			B1 = xElement.Item("B1", B1);
		}

		/// <summary>
		/// Writes the fields in the same order and under the same names that fromXML reads them.
		/// </summary>
		public virtual XObjectElement toXML(XObjectElement xElement, XDocumentWithMetadata xDoc) {
			xElement.Item("ID", ID);
			xElement.Item("DataMode", DataMode);
			xElement.Item("Center", Center);
			xElement.Item("Radius", Radius);
			XObjectElement analysisTypeToFSElement = new XObjectElement("AnalysisTypeToFS", AnalysisTypeToFS.GetType());
			{
				foreach (KeyValuePair<SlideAnalysisTypes, double> valuePair in AnalysisTypeToFS) {
					XObjectElement fsElement = new XObjectElement("FactorOfSafty", valuePair.GetType());
					// The stored key is the lowercase file label, not the display name, so
					// ToAnalysisType can map it back.
					fsElement.Item("AnalysisType", SlideAnalysisTypesExtension.ToFileLabel(valuePair.Key));
					fsElement.Item("Value", valuePair.Value);
					analysisTypeToFSElement.Add(fsElement);
				}
			}
			xElement.Add(analysisTypeToFSElement);
			XObjectElement verticesElement = new XObjectElement("Vertices", Vertices.GetType());
			foreach (System.Windows.Point vertex in Vertices) {
				XObjectElement vertexElement = new XObjectElement("Vertex", vertex.GetType());
				vertexElement.Item("X", vertex.X);
				vertexElement.Item("Y", vertex.Y);
				verticesElement.Add(vertexElement);
			}
			xElement.Add(verticesElement);
			xElement.Item("B1", B1);
			return xElement;
		}
	}
}
