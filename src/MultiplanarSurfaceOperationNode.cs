/*
 * Defines an operation node that turns its first parent geometry node into a multiplanar surface
 * child node. perform clears the old children, clones the parent's clean entity and requires it to
 * be an open surface. It then builds a MultiplanarSurfaceGeometryNode, applies the stored
 * MultiplanarSurfaceData to all of its stages and attaches it as the only child. The data is
 * supplied at construction and can be replaced through a notifying property.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;

namespace Slide3
{
    public class MultiplanarSurfaceOperationNode : OperationNode
    {
        /// <summary>
        /// This field is shared by perform and the notifying property below. When it is null,
        /// perform produces no child.
        /// </summary>
        MultiplanarSurfaceData _MultiplanarSurfaceProperty;
        public string Log;

        public MultiplanarSurfaceOperationNode(string uid, string name, GeometryNode surface, MultiplanarSurfaceData property, CAD3DGraph graph, bool isParentDeletable)
            : base(uid, name, graph)
        {
            FileLabel = "MultiplanarSurfaceOperationNode";
            addParent(surface);
            IsParentDeletable = isParentDeletable;
            _MultiplanarSurfaceProperty = property;
        }

        /// <summary>
        /// This constructor adds no parent, so perform returns false until a GeometryNode parent is
        /// attached.
        /// </summary>
        public MultiplanarSurfaceOperationNode(string uid, string name, MultiplanarSurfaceData property, CAD3DGraph graph, bool isParentDeletable)
            : base(uid, name, graph)
        {
            FileLabel = "MultiplanarSurfaceOperationNode";
            IsParentDeletable = isParentDeletable;
            _MultiplanarSurfaceProperty = property;
        }

        /// <summary>
        /// Returns true only when a child was created. Any earlier exit returns false and leaves
        /// the node with no children, because children are cleared first.
        /// </summary>
        public override bool perform()
        {
            clearChildren();

            if (!Parents.Any() || !(Parents.First() is GeometryNode))
            {
                return false;
            }

            // The operation works on a clone, so the child gets its own entity instead of sharing
            // the parent's clean entity.
            Entity en = ((Parents.First() as GeometryNode).CleanEntity.Clone()) as Entity;
            if (Geometer.IsOpenSurface(en))
            {
                GeometryNode geomNode = null;
                if (_MultiplanarSurfaceProperty != null)
                {
                    geomNode = new MultiplanarSurfaceGeometryNode(Guid.NewGuid().ToString(), _MultiplanarSurfaceProperty.Name, null, en, this, GeomGraph, false);
                }
                if (geomNode == null)
                    return false;
                // The same data object is applied to every stage of the new child.
                geomNode.ApplyPropertyForAllStages(_MultiplanarSurfaceProperty);
                addChild(geomNode);
                (Parents.First() as GeometryNode).GeomGraph.getModelLeaves().Where((gn) => gn.Role == CAD3DGraph.MULTIPLANAR_ROLE).ToList();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The setter raises AppliedProperty only when the reference changes. Assigning the same
        /// instance after editing it in place notifies nobody.
        /// </summary>
        public MultiplanarSurfaceData MultiplanarSurfaceProperty
        {
            get { return _MultiplanarSurfaceProperty; }
            set
            {
                if (value != _MultiplanarSurfaceProperty)
                {
                    _MultiplanarSurfaceProperty = value;
                    RaisePropertyChanged("AppliedProperty");
                }
            }
        }

        public bool IsParentDeletable { get; protected set; }

    }
}
