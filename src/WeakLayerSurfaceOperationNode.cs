/*
 * Builds weak layer surface geometry in the CAD graph. When perform runs,
 * WeakLayerSurfaceOperationNode clones the clean entity of its first parent and makes it a single
 * WeakLayerSurfaceGeometryNode child, which gets the weak layer property for all stages.
 * WeakLayerSurfaceGeometryNode and WeakLayerSurfaceByLocationNode set the weak layer role and read
 * their property from the first stage. WeakLayerSurfaceByLocationNode can rebuild its surface by
 * interpolating the property's points inside a given box when extrapolation is turned on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;

namespace Slide3
{
    public class WeakLayerSurfaceOperationNode : OperationNode
    {
		private WeakLayerSurfaceData _weakLayerSurfaceProperty;
		public string Log;
		public WeakLayerSurfaceOperationNode(string uid, string name, GeometryNode surface, WeakLayerSurfaceData property, CAD3DGraph graph, bool isParentDeletable)
			: base(uid, name, graph)
		{
			FileLabel = "WeakLayerSurfaceOperationNode";
			this.addParent(surface);
			IsParentDeletable = isParentDeletable;
			// The constructors assign the field directly, so no "AppliedProperty" change is raised
			// during construction. Only a later set through WeakLayerSurfaceProperty raises it.
			_weakLayerSurfaceProperty = property;
		}

		/// <summary>
		/// This constructor adds no parent, so perform returns false until one is linked.
		/// </summary>
		public WeakLayerSurfaceOperationNode(string uid, string name, WeakLayerSurfaceData property, CAD3DGraph graph, bool isParentDeletable)
			: base(uid, name, graph)
		{
			FileLabel = "WeakLayerSurfaceOperationNode";
			IsParentDeletable = isParentDeletable;

			_weakLayerSurfaceProperty = property;
		}

		public override bool perform()
		{
			// The children are cleared first, so a failed perform leaves no stale child behind.
			clearChildren();

			if (!Parents.Any() || Parents.First() as GeometryNode == null)
				return false;

			// Weaklayer will not go through mapping, so the parent may be a Polyline.
			Entity clean_mesh = (Parents.First() as GeometryNode).CleanEntity.Clone() as Entity;

			// The openness check runs on the clone, and the child receives the clone, so the
			// parent's own entity is not shared with the child.
			if (Geometer.IsOpenSurface(clean_mesh))
			{
				GeometryNode node = null;
				// Any non-null WeakLayerSurfaceData creates a node. A null property leaves node
				// null, and perform returns false.
				if (_weakLayerSurfaceProperty != null)
					node = new WeakLayerSurfaceGeometryNode(Guid.NewGuid().ToString(),
													_weakLayerSurfaceProperty.Name,
													null,
													clean_mesh,
													this, GeomGraph, false);

				if (node == null)
					return false;

				// The property is applied to every stage before the child is linked under this
				// operation.
				node.ApplyPropertyForAllStages(_weakLayerSurfaceProperty);

				addChild(node);
			}
			else
			{
				return false;
			}

			return true;
		}

		public WeakLayerSurfaceData WeakLayerSurfaceProperty
		{
			get { return _weakLayerSurfaceProperty; }
			set
			{
				// The change event is raised only when the new value is a different object
				// reference; setting the same instance again does nothing.
				if (!ReferenceEquals(value, _weakLayerSurfaceProperty))
				{
					_weakLayerSurfaceProperty = value;
					RaisePropertyChanged("AppliedProperty");
				}
			}
		}

		public bool IsParentDeletable { get; protected set; }
	}

	public class WeakLayerSurfaceGeometryNode : DerivedGeometryNode, RFC.DataModel.IAmRequiredImmediately
	{

		public WeakLayerSurfaceGeometryNode(string uid, string name, Entity dummy, Entity surface, OperationNode parent, CAD3DGraph graph, bool initializeLater)
			: base(uid, name, dummy, surface, parent, graph, false, true)
		{
			FileLabel = "WeakLayerSurfaceGeometryNode";
			Role = CAD3DGraph.WEAKLAYERSURFACE_ROLE;
		}

		public WeakLayerSurfaceGeometryNode(string uid, string name, Entity origEnt, Entity cleanEnt, LabelModel label, OperationNode parent, CAD3DGraph graph, bool initializeLater)
			: base(uid, name, origEnt, cleanEnt, label, parent, graph, false, true)
		{
			FileLabel = "WeakLayerSurfaceGeometryNode";
			Role = CAD3DGraph.WEAKLAYERSURFACE_ROLE;
		}

		public WeakLayerSurfaceData current_property
		{
			// This returns the property of the first stage, or null when that property is not a
			// WeakLayerSurfaceData.
			get { return AppliedProperties[GeomGraph.StagedProject.Stages[0]] as WeakLayerSurfaceData; }
		}
	}

	//Weak layer control point by location
	public class WeakLayerSurfaceByLocationNode : GeometryNode
	{
		public WeakLayerSurfaceByLocationNode(string uid, string name, Entity surface, CAD3DGraph graph, bool initializeLater)
			: base(uid, name, null, surface, graph, false, true)
		{
			FileLabel = "WeakLayerSurfaceByLocationNode";
			Role = CAD3DGraph.WEAKLAYERSURFACE_ROLE;
		}

		public WeakLayerSurfaceByLocationNode(string uid, string name, Entity origEnt, Entity cleanEnt, LabelModel label, CAD3DGraph graph, bool initializeLater)
			: base(uid, name, origEnt, cleanEnt, label, graph, false, true)
		{
			FileLabel = "WeakLayerSurfaceByLocationNode";
			Role = CAD3DGraph.WEAKLAYERSURFACE_ROLE;
		}
		public WeakLayerSurfaceByLocationData current_property
		{
			get { return AppliedProperties[GeomGraph.StagedProject.Stages[0]] as WeakLayerSurfaceByLocationData; }
		}
		public void UpdateIfExtendOn(Point3D min_point, Point3D max_point)
		{
			WeakLayerSurfaceByLocationData property = AppliedProperties[GeomGraph.StagedProject.Stages[0]] as WeakLayerSurfaceByLocationData;
			if (property == null)
				return;

			// When there is no matching property, or extrapolation is off, the current surface is
			// kept as it is.
			if (property.is_extrapolate_on == false)
				return;

			BoreholeContainer bholes = new BoreholeContainer();
			// A new list of the property's points is passed to the interpolation, together with
			// the interpolation and resolution settings taken from the property.
			List<Point3D> input = new List<Point3D>(property.points);
			bholes.BoreholeSettings.InterpolationMode = property.interpolation_method;
			bholes.BoreholeSettings.SurfaceResolution = property.resolution_method;

			bool advancedMsg = true;
			// The interpolated mesh is extended to the box given by min_point and max_point.
			Entity cleanMesh = new SurfaceInterpolation(bholes, advancedMsg).MainInterpolation_(input, property.is_extrapolate_on, min_point, max_point);

			Role = CAD3DGraph.WEAKLAYERSURFACE_ROLE;

			// The clean entity must be set before the original entity is updated from it, so that
			// the original entity matches the new mesh.
			setCleanEntity(cleanMesh, true, true);
			updateOriginalEntityFromClean(false);
		}
	}


}
