// Stand-in for the outside library namespace devDept.Geometry: a plain replacement written from its callers in src/.

using System;

namespace devDept.Geometry
{
    public partial class Point3D
    {
    }

    public partial class Vector3D : Point3D
    {
    }

    public partial class Point2D
    {
    }

    public partial class Vector2D : Point2D
    {
    }

    public partial class Transformation
    {
    }

    public partial class Plane
    {
    }

    public partial class Rotation : Transformation
    {
    }

}
