// Stand-in for the outside library namespace devDept.Eyeshot.Entities: a plain replacement written from its callers in src/.

using System;

namespace devDept.Eyeshot.Entities
{
    public abstract partial class Entity
    {
        /// <summary>Returns a copy of the entity.</summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    public partial class Mesh : Entity
    {
    }

    public partial class Solid : Entity
    {
    }

    public partial class LinearPath : Entity, ICurve
    {
    }

    public partial interface ICurve
    {
    }

    public partial class IndexTriangle
    {
    }

    public partial class RichTriangle : IndexTriangle
    {
    }

    public partial class MultiLinearPath : Entity
    {
    }

}
