/*
 * Builds tension crack geometry in the CAD graph. When perform runs, TensionCrackOperationNode
 * turns the clean entity of its first parent into a single TensionCrackGeometryNode child, and
 * gives that child the tension crack property for all stages. TensionCrackGeometryNode and
 * TensionCrackByLocationNode both set the tension crack role and read their property from the
 * first stage of the staged project. TensionCrackByLocationNode can rebuild its surface by
 * interpolating the points in its property inside a given bounding box, but only when
 * extrapolation is turned on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;

namespace Slide3
{
    public class TensionCrackOperationNode : OperationNode
    {
		/// <summary>
		/// The setter raises "AppliedProperty" only when the new value is a different object
		/// reference.
		/// </summary>
		private PropertyData _tensionCrackProperty;
		public string Log;

		public TensionCrackOperationNode(string uid, string name, GeometryNode surface, PropertyData property, CAD3DGraph graph, bool isParentDeletable)
			: base(uid, name, graph)
		{
			FileLabel = "TensionCrackOperationNode";
            TensionCrackProperty = property;
			// This constructor links the surface as a parent. The other constructor does not, so
			// perform returns false until a parent is added.
			this.addParent(surface);
			IsParentDeletable = isParentDeletable;
		}

		public TensionCrackOperationNode(string uid, string name, PropertyData property, CAD3DGraph graph, bool isParentDeletable)
			: base(uid, name, graph)
		{
			FileLabel = "TensionCrackOperationNode";
			IsParentDeletable = isParentDeletable;

			TensionCrackProperty = property;
		}

		public override bool perform()
		{
			// The children are cleared first, so every path that returns false leaves the node
			// with no children.
			clearChildren();

			if (!Parents.Any() || Parents.First() as GeometryNode == null)
				return false;

			// The parent's clean entity is passed to the child without being cloned.
			Entity clean_mesh = (Parents.First() as GeometryNode).CleanEntity;

			// A surface that is not open gives no child and returns false.
			if (Geometer.IsOpenSurface(clean_mesh))
			{
				GeometryNode node = null;
				// Only a TensionCrackData property creates a node. A PropertyData of any other
				// type leaves node null, and perform returns false.
				if (_tensionCrackProperty is TensionCrackData)
					node = new TensionCrackGeometryNode(Guid.NewGuid().ToString(),
													_tensionCrackProperty.Name,
													null,
													clean_mesh,
													this, GeomGraph, false);

				if (node == null)
					return false;

				// The property is applied to every stage before the node is added, so the child
				// already has its property when it becomes a child.
				node.ApplyPropertyForAllStages(_tensionCrackProperty);

				addChild(node);
			}
			else
			{
				return false;
			}

			return true;
		}

        public PropertyData TensionCrackProperty
        {
            get { return _tensionCrackProperty; }
            set
            {
                if (!ReferenceEquals(value, _tensionCrackProperty))
                {
                    _tensionCrackProperty = value;
                    RaisePropertyChanged("AppliedProperty");
                }
            }
        }

		public bool IsParentDeletable { get; protected set; }
    }

	// This is a staged node that will use the operation node's control properties
	public class TensionCrackGeometryNode : DerivedGeometryNode
	{
		public TensionCrackGeometryNode(string uid, string name, Entity dummy, Entity surface, OperationNode parent, CAD3DGraph graph, bool initializeLater)
			: base(uid, name, dummy, surface, parent, graph, false, true)
		{
			FileLabel = "TensionCrackGeometryNode";
			Role = CAD3DGraph.TENSIONCRACK_ROLE;
		}

		public TensionCrackGeometryNode(string uid, string name, Entity origEnt, Entity cleanEnt, LabelModel label, OperationNode parent, CAD3DGraph graph, bool initializeLater)
			: base(uid, name, origEnt, cleanEnt, label, parent, graph, false, true)
		{
			FileLabel = "TensionCrackGeometryNode";
			Role = CAD3DGraph.TENSIONCRACK_ROLE;
		}

		public TensionCrackData current_property
		{
			// This reads the first stage only. It returns null when the property stored for that
			// stage is not a TensionCrackData.
			get { return AppliedProperties[GeomGraph.StagedProject.Stages[0]] as TensionCrackData; }
		}

	}

	//Tension Crack control point by location
	public class TensionCrackByLocationNode : GeometryNode
	{
		public TensionCrackByLocationNode(string uid, string name, Entity surface, CAD3DGraph graph, bool initializeLater)
			: base(uid, name, surface, null, graph, false, true)
		{
			FileLabel = "TensionCrackByLocationNode";
			Role = CAD3DGraph.TENSIONCRACK_ROLE;
		}
		public TensionCrackByLocationNode(string uid, string name, Entity origEnt, Entity cleanEnt, LabelModel label, CAD3DGraph graph, bool initializeLater)
			: base(uid, name, origEnt, cleanEnt, label, graph, false, true)
		{
			FileLabel = "TensionCrackByLocationNode";
			Role = CAD3DGraph.TENSIONCRACK_ROLE;
		}
		public TensionCrackByLocationData current_property
		{
			get
			{
				return AppliedProperties[GeomGraph.StagedProject.Stages[0]] as TensionCrackByLocationData;
			}
		}

		public void UpdateIfExtendOn(Point3D min_point, Point3D max_point)
		{
			TensionCrackByLocationData property = AppliedProperties[GeomGraph.StagedProject.Stages[0]] as TensionCrackByLocationData;
			if (property == null)
				return;

			// When the property is missing or extrapolation is off, the method returns without
			// changing the surface.
			if (property.is_extrapolate_on == false)
				return;

			BoreholeContainer bholes = new BoreholeContainer();
			// The interpolation receives a new list that holds the property's points, not the
			// property's own list.
			List<Point3D> input = new List<Point3D>(property.points);
			bholes.BoreholeSettings.InterpolationMode = property.interpolation_method;
			bholes.BoreholeSettings.SurfaceResolution = property.resolution_method;

			bool advancedMsg = true;
			// min_point and max_point give the box that the interpolated surface is extended to.
			Entity cleanMesh = new SurfaceInterpolation(bholes, advancedMsg).MainInterpolation_(input, property.is_extrapolate_on, min_point, max_point);

			Role = CAD3DGraph.TENSIONCRACK_ROLE;

			// The new mesh is set as the clean entity first, and the original entity is then
			// updated from it; doing these steps in the other order would use the old mesh.
			setCleanEntity(cleanMesh, true, true);
			updateOriginalEntityFromClean(false);
		}
	}
}
