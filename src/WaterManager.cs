/*
 * Static helpers that detach a water node from every material in the project and let a caller save
 * and restore the materials around that change. SaveMaterials copies each material before clearing
 * the references, so the copies still hold them, and RestoreMaterials puts those copies back
 * through ChangePropertyData.
 */
using RFC;
using System.Collections.Generic;

namespace Slide3
{
    public class WaterManager
    {
        public WaterManager()
        {
        }

        public static void RemoveReferenceToWater(SlideProject proj, GeometryNode node)
        {
            //check if any process is referencing this water for phreactic conditions

            foreach (MaterialData md in proj.MaterialsLibrary)
            {
                md.remove_reference_to_water(node.UID);
                foreach (var kvp in md.StageFactors.OrderedStageValues())
                {
                    // Each stage whose phreatic condition is this node falls back to the
                    // material's own hydraulic phreatic condition; every stage value must be a
                    // MaterialStageFactors or the next line fails.
                    var factors = kvp.Value as MaterialStageFactors;
                    if (factors.PhreaticCondition.UID == node.UID)
                    {
                        factors.PhreaticCondition = md.Hydraulic.Phreatic;
                    }
                }
            }
        }

        public static void SaveMaterials(SlideProject proj, out List<MaterialData> materials, GeometryNode node)
        {
            materials = new List<MaterialData>();
            foreach (MaterialData m in proj.MaterialsLibrary)
            {
                // The copy is made before RemoveReferenceToWater runs, so it still carries the
                // water references.
                var newMat = new MaterialData(m, proj);
                materials.Add(newMat);
            }

            RemoveReferenceToWater(proj, node);
        }

        public static void RestoreMaterials(SlideProject proj, List<MaterialData> materials)
        {
            foreach (MaterialData m in materials)
            {
                proj.ChangePropertyData(m);
            }

        }
    }
}
