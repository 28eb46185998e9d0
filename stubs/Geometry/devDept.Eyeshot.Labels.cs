// Stand-in for the CAD library's label namespace devDept.Eyeshot.Labels: labels keep what they are given and draw nothing.

using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Labels
{
    /// <summary>A text label at a 3D position.</summary>
    public partial class TextOnly
    {
        public Point3D Position { get; set; }
        public string Text { get; set; }
        public Font Font { get; set; }
        public Color Color { get; set; }
        public ContentAlignment Alignment { get; set; }

        public TextOnly(Point3D position, string text, Font font, Color color, ContentAlignment alignment)
        {
            Position = position;
            Text = text;
            Font = font;
            Color = color;
            Alignment = alignment;
        }
    }
}
