using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RFC;
using Slide3;
using Xunit;

namespace SlopeStability.Tests
{
    public class SurfaceResultsTests
    {
        [Fact]
        public void SurfaceKeepsItsVerticesThroughXml()
        {
            var surface = new SlideSurface();
            surface.AddVertex(1, 2);
            surface.AddVertex(3, 4);

            // No document is passed, so the surface must write and read without metadata.
            var written = surface.toXML(new XObjectElement("Surface", typeof(SlideSurface)), null);
            var read = new SlideSurface();
            // A new wrapper around the written element carries nothing over from the first
            // XObjectElement.
            read.fromXML(new XObjectElement(written.Element), null);

            Assert.Equal(new[] { new Point(1, 2), new Point(3, 4) }, read.Vertices);
        }

        private static ColumnInfo Column(double zBase)
        {
            // All corners of a column get the same base height, so one number describes the
            // column.
            var column = new ColumnInfo { m_isActive = true };
            foreach (var corner in column.corners)
            {
                corner.Zbase = zBase;
            }
            return column;
        }

        [Fact]
        public void UnifyingCornersOnAGridWiderThanLongLowersSharedCornersOnACopy()
        {
            // Two rows of three columns; the last column of the first row is the lowest.
            var grid = new List<List<ColumnInfo>>
            {
                new List<ColumnInfo> { Column(5), Column(5), Column(1) },
                new List<ColumnInfo> { Column(5), Column(5), Column(5) },
            };

            SurfaceResultNode.UnifyBottomPoints(grid, 0, 1, out ColumnCorners[] corners);

            // Corners 3 and 4 are shared with the column at (0, 2).
            Assert.Equal(new double[] { 5, 5, 5, 1, 1 }, corners.Select(c => c.Zbase));
            // The grid's own columns keep 5 at every corner, so lowering happens only on the
            // returned copy.
            Assert.All(grid[0][1].corners, c => Assert.Equal(5, c.Zbase));
        }
    }
}
