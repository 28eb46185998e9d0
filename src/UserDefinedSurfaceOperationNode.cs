/*
 * Operation node that turns its first parent's geometry into a user defined surface child node.
 * perform clears any existing children and clones the parent's clean entity. Only for an open
 * surface with surface data set does it create one child, named after that data, which stores the
 * data and applies it to all stages. Every other case returns false and leaves no children.
 */
using System;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using RFC;


namespace Slide3
{
    public class UserDefinedSurfaceOperationNode : OperationNode
    {
        // members
        private UserDefinedSurfaceData _userDefinedSurfaceProperty;
        public string Log;

        // construction

        public UserDefinedSurfaceOperationNode(string uid, string name, GeometryNode surface, UserDefinedSurfaceData property,
            CAD3DGraph graph, bool isParentDeletable)
            : base (uid, name, graph)
        {
            FileLabel = "UserDefinedSurfaceOperationNode";

            addParent (surface);
            IsParentDeletable = isParentDeletable;
            _userDefinedSurfaceProperty = property;
        }

        /// <summary>
        /// Adds no parent, so perform returns false until a parent is added.
        /// </summary>
        public UserDefinedSurfaceOperationNode(string uid, string name, UserDefinedSurfaceData property,
            CAD3DGraph graph, bool isParentDeletable)
            : base(uid, name, graph)
        {
            FileLabel = "UserDefinedSurfaceOperationNode";
            IsParentDeletable = isParentDeletable;
            _userDefinedSurfaceProperty = property;
        }

        public override bool perform()
        {
            // Clearing first means a failed run leaves no child from an earlier run.
            clearChildren ();

            if (!Parents.Any() || !(Parents.First() is GeometryNode))
            {
                return false;
            }

            // The child works on a clone, so the parent's clean entity is not shared with it.
            Entity contracted_entity = (Parents.First() as GeometryNode).CleanEntity.Clone() as Entity;
            if (Geometer.IsOpenSurface(contracted_entity))
            {
                UserDefinedSurfaceGeometryNode newNode = null;
                if (_userDefinedSurfaceProperty != null)
                {
                    newNode = new UserDefinedSurfaceGeometryNode(Guid.NewGuid().ToString(), _userDefinedSurfaceProperty.Name, null, contracted_entity, this, GeomGraph, false);
                    newNode.surface_params = _userDefinedSurfaceProperty;
                }
                
                // Null surface data gives no child and a result of false.
                if (newNode == null)
                {
                    return false;
                }

                // Applied to every stage, so the child's current_property finds it at stage 0.
                newNode.ApplyPropertyForAllStages(_userDefinedSurfaceProperty);

                addChild (newNode);
            }
            else
            {
                return false;
            }

            return true;
        }

        // accessors
        
        public UserDefinedSurfaceData userDefinedSurfaceProperty
        {
            get
            {
                return _userDefinedSurfaceProperty;
            }
            set
            {
                // Assigning the same reference raises nothing; a new value raises a notification
                // named "AppliedProperty" and does not rerun perform.
                if (value != _userDefinedSurfaceProperty)
                {
                    _userDefinedSurfaceProperty = value;
                    RaisePropertyChanged("AppliedProperty");
                }
            }
        }
        /// <summary>
        /// Set only by the constructors here or by subclasses.
        /// </summary>
        public bool IsParentDeletable
        {
            get;
            protected set;
        }
    }
}
