using System.Collections.Generic;
using System.Windows;
using Slide3.Functions;
using Xunit;

namespace SlopeStability.Tests
{
    public class SectionExportTests
    {
        [Fact]
        public void SimplifyingDropsNearlyCollinearVerticesButKeepsSharedOnes()
        {
            var shared = new Point(2, 0.001);
            var boundaries = new List<List<Point>>
            {
                new List<Point> { new Point(0, 0), new Point(1, 0.001), shared, new Point(3, 0.001), new Point(4, 0) }
            };
            var others = new List<List<Point>> { new List<Point> { shared, new Point(2, -5) } };

            // Vertices 0.001 off the chord from (0,0) to (4,0) are within maxDistance 0.01. shared
            // stays because it also appears in others.
            Assert.True(GeometryHelper.SimplifyBoundaries(ref boundaries, others, maxDistance: 0.01));

            Assert.Equal(new List<Point> { new Point(0, 0), shared, new Point(4, 0) }, boundaries[0]);
        }
    }
}
