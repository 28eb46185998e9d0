using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using RFC;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace Slide3
{
    /// <summary>
    /// Lowest-factor slip surface for one analysis method, holding its entry and exit points and
    /// its factor of safety.
    /// </summary>
    public class GlobalMinimumSurface : SlideSurface
    {
        public GlobalMinimumSurface() : base() { }
        /// <summary>
        /// Copies the fields added here; the base copy handles the shared surface data.
        /// </summary>
        public GlobalMinimumSurface(GlobalMinimumSurface other) : base(other) 
        {
            this.EntryPoint = other.EntryPoint;
            this.ExitPoint = other.ExitPoint;
            this.AnalysisType = other.AnalysisType;            
            this.FOS = other.FOS;            
        }

        public Point EntryPoint { get; set; }
        public Point ExitPoint { get; set; }
        public SlideAnalysisTypes AnalysisType { get; set; }
        public double FOS { get; set; }

        /// <summary>
        /// Determines if the other GlobalMinimumSurface is considered "the same" as this one.
        /// Compares values for center, radius, and entry and exit points for one analysis type.
        /// </summary>
        /// <param name="other">The GlobalminimumSurface to compare against this one.</param>
        /// <returns>True if the other GlobalMinimumSurface has the same global minimum for one analysis type; false otherwise.</returns>
        public bool Match(SlideSurface other)
        {
            // Check FS for the given analysis type first
            if(other.AnalysisTypeToFS.ContainsKey(AnalysisType))
            {
                // Exact floating-point equality: a factor that differs only by rounding counts as
                // a different surface.
                if(FOS.Equals(other.AnalysisTypeToFS[AnalysisType]))
                {
                    // FS values are the same, now check geometric equality
                    if (Center.Equals(other.Center))
                    {
                        if (Radius.Equals(other.Radius))
                        {
                            // The entry point is compared with the first vertex and the exit point
                            // with the last, each within 1e-6 in X only; Y is not compared.
                            if(System.Math.Abs(this.EntryPoint.X - other.Vertices.First().X) < 1.0E-6)
                            {
                                if (System.Math.Abs(this.ExitPoint.X - other.Vertices.Last().X) < 1.0E-6)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Also false when the other surface has no factor for this analysis type.
            return false;
        }

        public void CreateLinearPathAndLabel(SlideAnalysisTypes analysisType, Transformation transformation, int fosDecimal, out LinearPath linearPath, out TextOnly label)
        {
            linearPath = null;
            label = null;

            // The default analysis type produces neither a path nor a label; both out values stay
            // null.
            if(analysisType == default(SlideAnalysisTypes))
            {
                return;
            }

            // The path starts and ends at the center, so it draws the arc as a closed fan with two
            // radial lines from the center.
            System.Collections.Generic.ICollection<Point3D> points3D = new System.Collections.Generic.List<Point3D>();
            points3D.Add(new Point3D(Center.X, Center.Y, 0.0));

            foreach (var point in Vertices)
            {
                points3D.Add(new Point3D(point.X, point.Y, 0.0));
            }

            points3D.Add(new Point3D(Center.X, Center.Y, 0.0));
            linearPath = new LinearPath(points3D);
            linearPath.ColorMethod = colorMethodType.byEntity;
            linearPath.Color = System.Drawing.Color.Orange;
            linearPath.LineWeightMethod = colorMethodType.byEntity;
            linearPath.LineWeight = 2.0f;

            if (transformation != null)
            {
                linearPath.TransformBy(transformation);
            }

            // Set up a label here
            Point3D labelPosition = new Point3D(Center.X, Center.Y, 0.0);
            // The label is placed at the center and gets the same transform as the path so the two
            // stay aligned.
            if(transformation != null)
            {
                labelPosition.TransformBy(transformation);
            }

            // Convert FOS to string to number of decimal places being used
            string fosFormatString = "{0:0.";
            // Builds "{0:0.###}" for fosDecimal = 3; "#" drops trailing zeros, so 1.250 prints as
            // "1.25". With fosDecimal = 0 the format is "{0:0.}", which rounds to a whole number.
            for(int i = 0; i < fosDecimal; ++i)
            {
                fosFormatString += "#";
            }
            fosFormatString += "}";
            string fosString = string.Format(fosFormatString, FOS);

            // Create a label containing information about the global minimum surface
            label = new TextOnly(labelPosition, analysisType.ToDisplayName() + ": " + fosString, new System.Drawing.Font("Tahoma", 10), System.Drawing.Color.Black, System.Drawing.ContentAlignment.MiddleLeft);
        }

        internal override void Translate(Point translation)
        {
            base.Translate(translation);

            // Translate the EntryPoint and ExitPoint member variables
            this.EntryPoint = new Point(this.EntryPoint.X + translation.X, this.EntryPoint.Y + translation.Y);
            this.ExitPoint = new Point(this.ExitPoint.X + translation.X, this.ExitPoint.Y + translation.Y);
        }

        public override void fromXML(XObjectElement xElement, XDocumentWithMetadata xDoc) 
        { 
            base.fromXML(xElement, xDoc);
            this.EntryPoint = xElement.Item("EntryPoint", this.EntryPoint);
            this.ExitPoint = xElement.Item("ExitPoint", this.ExitPoint);
            // The analysis type is read from its file label; a missing entry is passed on as an
            // empty string.
            this.AnalysisType = xElement.Item("AnalysisType", "").ToAnalysisType();
            this.FOS = xElement.Item("FOS", this.FOS);
        }

        public override XObjectElement toXML(XObjectElement xElement, XDocumentWithMetadata xDoc) 
        {
            XObjectElement ret = base.toXML(xElement, xDoc);

            ret.Item("EntryPoint", EntryPoint);
            ret.Item("ExitPoint", ExitPoint);
            // Stored as the file label so that fromXML can convert it back with ToAnalysisType.
            ret.Item("AnalysisType", AnalysisType.ToFileLabel());
            ret.Item("FOS", FOS);

            return ret;
        }
    }
}
