// Stand-in for the outside library namespace RFC (graph operations that add water, pore-pressure and function nodes; selection groups): a plain replacement written from its callers in src/.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace RFC
{
    public partial class GeometryDisplaySettings
    {
        /// <summary>Named selection groups: group name to node UIDs.</summary>
        public Dictionary<string, List<string>> SelectionGroups { get; } = new Dictionary<string, List<string>>();

        /// <summary>Writes the selection groups to the archive file key, one group per line (name, then UIDs, tab separated).</summary>
        public void save_in_archive(string key, IO.Archiver archive)
        {
            using (Stream s = archive.serialize_overwrite(key))
            using (StreamWriter w = new StreamWriter(s))
            {
                foreach (KeyValuePair<string, List<string>> g in SelectionGroups)
                {
                    w.WriteLine(string.Join("\t", new[] { g.Key }.Concat(g.Value)));
                }
            }
        }

        /// <summary>Reads the groups written by save_in_archive; a missing key leaves no groups.</summary>
        public void load_from_archive(Project project, string key, IO.Archiver archive)
        {
            SelectionGroups.Clear();
            if (!archive.file_exists(key))
            {
                return;
            }
            using (Stream s = archive.deserialize(key))
            using (StreamReader r = new StreamReader(s))
            {
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length > 0 && parts[0].Length > 0)
                    {
                        SelectionGroups[parts[0]] = parts.Skip(1).ToList();
                    }
                }
            }
        }
    }

    public partial class CAD3DGraph
    {
        private int _suppressionDepth;

        /// <summary>Suppresses all graph notifications until the matching EndTotalSuppression.</summary>
        public void BeginTotalSuppression()
        {
            _suppressionDepth++;
            IsDormant = true;
        }

        public void EndTotalSuppression()
        {
            if (_suppressionDepth > 0)
            {
                _suppressionDepth--;
            }
            if (_suppressionDepth == 0)
            {
                IsDormant = false;
                refreshNodeCollectionViews();
            }
        }

        /// <summary>Adds a water surface made from the given surface; null (and the reason in log) when it fails.</summary>
        public WaterSurfaceOperationNode addWaterSurface(GeometryNode surface, PropertyData property, bool isParentDeletable, ref string log)
        {
            WaterSurfaceOperationNode op = new WaterSurfaceOperationNode(Guid.NewGuid().ToString(), "<water surface>", surface, property, this, isParentDeletable);
            surface?.attachOperation(op);
            if (!op.perform())
            {
                log = op.Log;
                surface?.detachOperation(op);
                return null;
            }
            addSubTree(op);
            computeBoundingBox();
            log = "";
            return op;
        }

        /// <summary>Adds a pore-pressure point set node (the entity marks the set in the view).</summary>
        public PWPPointSetNode addWP_InterpolationSet(Entity origEnt, Entity cleanEnt, string name, string role, PropertyData property)
        {
            PWPPointSetNode n = new PWPPointSetNode(Guid.NewGuid().ToString(), name, origEnt, cleanEnt, this);
            n.Role = role;
            n.ApplyPropertyForAllStages(property);
            _nodes.Add(n);
            return n;
        }

        /// <summary>Adds a water surface defined by the location points of the property.</summary>
        public WaterSurfaceByLocationNode addWaterSurfaceByLocationNode(WaterSurfaceByLocationData data)
        {
            if (data == null)
            {
                return null;
            }
            Entity surface = new SurfaceInterpolation(borehole_container ?? new BoreholeContainer(this), true).MainInterpolation_(new List<Point3D>(data.points), true, null, null);
            WaterSurfaceByLocationNode n = new WaterSurfaceByLocationNode(Guid.NewGuid().ToString(), data.Name, surface, surface, null, this, false);
            n.ApplyPropertyForAllStages(data);
            _nodes.Add(n);
            if (_external != null && _external.CleanEntity != null)
            {
                n.UpdateIfExtendOn(_external.CleanEntity.BoxMin, _external.CleanEntity.BoxMax);
            }
            return n;
        }

        /// <summary>
        /// Adds the water tables the boreholes define. The stand-in interpolates no water levels from
        /// borehole logs, so no water surface is added.
        /// </summary>
        public void addWaterFromBorehole(ObservableCollection<BoreholeData> boreholes, BoreholeContainer container, BoreholeApplicationNode application)
        {
        }

        /// <summary>Adds the node that shows the points of a discrete strength function; null for no function.</summary>
        public DiscreteFunctionPointSetNode CreateNewDiscreteFunctionNode(DiscreteFunctionStrengthFunction function)
        {
            if (function == null)
            {
                return null;
            }
            DiscreteFunctionPointSetNode n = new DiscreteFunctionPointSetNode(function.UUID, function.Name, null, null, this);
            n.Role = Roles.Get("DISCRETE_FUNCTION_POINT_SET");
            if (!hasNode(n.UID))
            {
                _nodes.Add(n);
            }
            return n;
        }
    }
}
