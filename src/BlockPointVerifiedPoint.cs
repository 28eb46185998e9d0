/*
 * Holds one material string for a point, starting empty rather than null, read and replaced
 * through GetMaterial and SetMaterial.
 */
using BlockModel;
using devDept.Geometry;
using Point3D = devDept.Geometry.Point3D;

namespace Slide3
{
    public class BlockPointVerifiedPoint
    {
        private string m_material;
        
        public BlockPointVerifiedPoint() { m_material = string.Empty; }
        public string GetMaterial() { return m_material; }
        public void SetMaterial(string mat) { m_material = mat; }
    }
}
