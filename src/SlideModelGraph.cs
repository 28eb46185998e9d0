/*
 * Builds the slope-stability model graph on top of the generic CAD graph. It registers which node
 * types may carry each role, and it keeps filtered live views over the shared Nodes collection for
 * water, anisotropic, weak-layer, tension-crack, user-defined, focus-search and section nodes. It
 * also decides which roles and edit actions invalidate the mesh and results. It manages which node
 * is the external volume, and that choice drives borehole applications, by-location water extents
 * and the external-piece flags. Factory methods share one pattern: attach an operation to its
 * parents and perform it, then add the operation and its children to Nodes on success, or detach
 * it on failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using RFC;
using RFC.StageFactors;

namespace Slide3
{
	/// <summary>
	/// Graph for the slide model: the constructor configures roles and views, and the members below
	/// answer "what does this affect" questions and add, remove or query specialised nodes through
	/// NodesWritable.
	/// </summary>
	public class SlideModelGraph : CAD3DGraph, IPropertyWithoutStage
	{
		/// <summary>
		/// Each CollectionViewSource field holds the source behind one of the public filtered
		/// views; every one of them is pointed at the same Nodes collection.
		/// </summary>
		private CollectionViewSource _waterSource;

		private CollectionViewSource _waterByLocationSource;

		private CollectionViewSource _anisotropicSource;

		private CollectionViewSource _anisotropicByLocationSource;

		private CollectionViewSource _weaklayerSource;

		private CollectionViewSource _weakLayerByLocationSource;

		private CollectionViewSource _tensionCrackSource;

		private CollectionViewSource _tensionCrackByLocationSource;

		private CollectionViewSource _userdefinedSource;

		private CollectionViewSource _focusSearchRegionSource;

		private CollectionViewSource _sectionNodeSource;

		/// <summary>
		/// Created in the constructor with this graph as owner; setExternal moves its bounding
		/// volume between null and the current external.
		/// </summary>
		private BoreholeContainer _boreholeContainer;

		/// <summary>
		/// Resolved through Roles on each access; the constructor adds this entry, together with
		/// its display name, before any lookup inside the graph uses it.
		/// </summary>
		public static string MULTIPLANARINTERSECTED_ROLE
		{
			get
			{
				return Roles.Get("MULTIPLANARINTERSECTED_ROLE");
			}
		}

		/// <summary>
		/// Resolved through Roles on each access; the constructor registers it with the display
		/// name "Focus Search", and RoleAffects treats it as affecting results.
		/// </summary>
		public static string FOCUSSEARCH_ROLE
		{
			get
			{
				return Roles.Get("FOCUSSEARCH_ROLE");
			}
		}

		/// <summary>
		/// Order matters here: the two custom roles are added before SetApplicableTypes refers to
		/// them, and the views are built before the collection-change handlers are subscribed.
		/// </summary>
		public SlideModelGraph(SlideProject proj, ILongActionHandler longActionHandler, GeometrySettings settings) : base(proj, longActionHandler, settings)
		{
			// The container is created first, so BoreholeContainer is non-null for everything that
			// follows, including setExternal.
			this._boreholeContainer = new BoreholeContainer(this);
			// Registered with no applicable types; the later SetApplicableTypes call for this role
			// supplies MultiplanarIntersectedPlanesNode.
			Roles.Add("MULTIPLANARINTERSECTED_ROLE", "Intersected Search Planes", Type.EmptyTypes);
			Roles.Add("FOCUSSEARCH_ROLE", "Focus Search", Type.EmptyTypes);
			// An empty type list is used for roles that no node type is registered to carry
			// through this table, such as the predivided geology, boundary, problem and preview
			// roles.
			Roles.SetApplicableTypes("GEOLOGY_ROLE_PREDIVIDED", Type.EmptyTypes);
			Roles.SetApplicableTypes("BOUNDARY_ROLE", Type.EmptyTypes);
			Roles.SetApplicableTypes("LOAD_ROLE", new Type[]
			{
				typeof(LoadGeometryNode)
			});
			Roles.SetApplicableTypes("WATER_LOAD_ROLE", new Type[]
			{
				typeof(WP_LoadNode)
			});
			Roles.SetApplicableTypes("PWP_POINT_SET", new Type[]
			{
				typeof(PWPPointSetNode)
			});
			Roles.SetApplicableTypes("BOLT_ROLE", new Type[]
			{
				typeof(SlideBoltGeometryNode)
			});
			// Role-to-type registrations: a role may list several node types, as here, where both
			// the geometry form and the by-location form of a water surface carry the
			// water-surface role.
			Roles.SetApplicableTypes("WATERSURFACE_ROLE", new Type[]
			{
				typeof(WaterSurfaceGeometryNode),
				typeof(WaterSurfaceByLocationNode)
			});
			Roles.SetApplicableTypes("SURFACES_ROLE", new Type[]
			{
				typeof(SurfaceNode),
				typeof(UserDefinedSurfaceGeometryNode)
			});
			Roles.SetApplicableTypes("ANISOTROPICSURFACE_ROLE", new Type[]
			{
				typeof(AnisotropicSurfaceGeometryNode),
				typeof(AnisotropicSurfaceByLocationNode)
			});
			Roles.SetApplicableTypes("WEAKLAYERSURFACE_ROLE", new Type[]
			{
				typeof(WeakLayerSurfaceGeometryNode),
				typeof(WeakLayerSurfaceByLocationNode)
			});
			Roles.SetApplicableTypes("MULTIPLANAR_ROLE", new Type[]
			{
				typeof(MultiplanarSurfaceGeometryNode)
			});
			Roles.SetApplicableTypes("MULTIPLANARINTERSECTED_ROLE", new Type[]
			{
				typeof(MultiplanarIntersectedPlanesNode)
			});
			Roles.SetApplicableTypes("TENSIONCRACK_ROLE", new Type[]
			{
				typeof(TensionCrackGeometryNode),
				typeof(TensionCrackByLocationNode)
			});
			Roles.SetApplicableTypes("SLOPELIMIT_ROLE", new Type[]
			{
				typeof(SlopeLimitGeometryNode)
			});
			Roles.SetApplicableTypes("SLOPELIMITAREA_ROLE", new Type[]
			{
				typeof(SlopeLimitAreaNode)
			});
			Roles.SetApplicableTypes("SLOPELIMITENTITY_ROLE", new Type[]
			{
				typeof(SlopeLimitEntityNode)
			});
			Roles.SetApplicableTypes("SLOPELIMITZSURFACE_ROLE", new Type[]
			{
				typeof(SlopeLimitZLimitSurfaceNode)
			});
			Roles.SetApplicableTypes("SLOPELIMITNPSURFACE_ROLE", new Type[]
			{
				typeof(SlopeLimitNonProjectionSurfaceNode)
			});
			Roles.SetApplicableTypes("GRID_SEARCH_ROLE", new Type[]
			{
				typeof(GridSearchGeometryNode)
			});
			Roles.SetApplicableTypes("FOCUSSEARCH_ROLE", new Type[]
			{
				typeof(FocusSearchGeometryNode)
			});
			Roles.SetApplicableTypes("SECTION_ROLE", new Type[]
			{
				typeof(SectionPlaneNode)
			});
			Roles.SetApplicableTypes("BLOCK_MODEL", new Type[]
			{
				typeof(BlockModelNode)
			});
			Roles.SetApplicableTypes("DISCRETE_FUNCTION_POINT_SET", new Type[]
			{
				typeof(DiscreteFunctionPointSetNode)
			});
			Roles.SetApplicableTypes("PROBLEM_ROLE", Type.EmptyTypes);
			Roles.SetApplicableTypes("PREVIEW_ROLE", Type.EmptyTypes);
			Roles.SetApplicableTypes("INVALID_GEOM_ROLE", Type.EmptyTypes);
			Roles.SetApplicableTypes("CLEANED_GEOM_ROLE", Type.EmptyTypes);
			// Every result-node type that GetDefaultProperty short-circuits is registered here,
			// together with SurfaceResultNode; BombardmentNode is kept separately under the
			// preliminary-result role.
			Roles.SetApplicableTypes("RESULT_ROLE", new Type[]
			{
				typeof(SurfaceResultNode),
				typeof(AllResultNode),
				typeof(CuttingPlaneResultNode),
				typeof(ElevationMapNode),
				typeof(SurfaceSafetyMapNode)
			});
			Roles.SetApplicableTypes("PRELIMINARY_RESULT_ROLE", new Type[]
			{
				typeof(BombardmentNode)
			});
			Roles.SetApplicableTypes("VISUALIZATION_ROLE", new Type[]
			{
				typeof(SlideSectionCutNode)
			});
			// Each view below is a live filter over Nodes, and it is registered with the base
			// graph. The views overlap: a WaterSurfaceByLocationNode appears both in
			// WaterSurfaceNodes and in WaterSurfaceByLocationNodes.
			this._waterSource = new CollectionViewSource();
			this._waterSource.Source = this.Nodes;
			this.WaterSurfaceNodes = this._waterSource.View;
			// The filter receives each item as object, so a pattern test is enough and no cast is
			// needed.
			this.WaterSurfaceNodes.Filter = ((object n) => n is WaterSurfaceGeometryNode || n is WaterSurfaceByLocationNode);
			base.registerNodeCollectionView(this.WaterSurfaceNodes);
			this._waterByLocationSource = new CollectionViewSource();
			this._waterByLocationSource.Source = this.Nodes;
			this.WaterSurfaceByLocationNodes = this._waterByLocationSource.View;
			this.WaterSurfaceByLocationNodes.Filter = ((object n) => n is WaterSurfaceByLocationNode);
			base.registerNodeCollectionView(this.WaterSurfaceByLocationNodes);
			this._anisotropicSource = new CollectionViewSource();
			this._anisotropicSource.Source = this.Nodes;
			this.AnisotropicSurfaceNodes = this._anisotropicSource.View;
			this.AnisotropicSurfaceNodes.Filter = ((object n) => n is AnisotropicSurfaceGeometryNode || n is AnisotropicSurfaceByLocationNode);
			base.registerNodeCollectionView(this.AnisotropicSurfaceNodes);
			this._anisotropicByLocationSource = new CollectionViewSource();
			this._anisotropicByLocationSource.Source = this.Nodes;
			this.AnisotropicSurfaceByLocationNodes = this._anisotropicByLocationSource.View;
			this.AnisotropicSurfaceByLocationNodes.Filter = ((object n) => n is AnisotropicSurfaceByLocationNode);
			base.registerNodeCollectionView(this.AnisotropicSurfaceByLocationNodes);
			this._weaklayerSource = new CollectionViewSource();
			this._weaklayerSource.Source = this.Nodes;
			this.WeakLayerSurfaceNodes = this._weaklayerSource.View;
			this.WeakLayerSurfaceNodes.Filter = ((object n) => n is WeakLayerSurfaceGeometryNode || n is WeakLayerSurfaceByLocationNode);
			base.registerNodeCollectionView(this.WeakLayerSurfaceNodes);
			// The user-defined view is built between the two weak-layer views; the order of
			// construction has no effect on the filters, because each one tests only its own
			// types.
			this._userdefinedSource = new CollectionViewSource();
			this._userdefinedSource.Source = this.Nodes;
			this.UserDefinedSurfaceNodes = this._userdefinedSource.View;
			this.UserDefinedSurfaceNodes.Filter = ((object n) => n is UserDefinedSurfaceGeometryNode);
			base.registerNodeCollectionView(this.UserDefinedSurfaceNodes);
			this._weakLayerByLocationSource = new CollectionViewSource();
			this._weakLayerByLocationSource.Source = this.Nodes;
			this.WeakLayerSurfaceByLocationNodes = this._weakLayerByLocationSource.View;
			this.WeakLayerSurfaceByLocationNodes.Filter = ((object n) => n is WeakLayerSurfaceByLocationNode);
			base.registerNodeCollectionView(this.WeakLayerSurfaceByLocationNodes);
			this._tensionCrackSource = new CollectionViewSource();
			this._tensionCrackSource.Source = this.Nodes;
			this.TensionCrackNodes = this._tensionCrackSource.View;
			this.TensionCrackNodes.Filter = ((object n) => n is TensionCrackGeometryNode || n is TensionCrackByLocationNode);
			base.registerNodeCollectionView(this.TensionCrackNodes);
			this._tensionCrackByLocationSource = new CollectionViewSource();
			this._tensionCrackByLocationSource.Source = this.Nodes;
			this.TensionCrackByLocationNodes = this._tensionCrackByLocationSource.View;
			this.TensionCrackByLocationNodes.Filter = ((object n) => n is TensionCrackByLocationNode);
			base.registerNodeCollectionView(this.TensionCrackByLocationNodes);
			this._focusSearchRegionSource = new CollectionViewSource();
			this._focusSearchRegionSource.Source = this.Nodes;
			this.FocusSearchRegionNodes = this._focusSearchRegionSource.View;
			this.FocusSearchRegionNodes.Filter = ((object n) => n is FocusSearchGeometryNode);
			base.registerNodeCollectionView(this.FocusSearchRegionNodes);
			this._sectionNodeSource = new CollectionViewSource();
			this._sectionNodeSource.Source = this.Nodes;
			this.SectionNodes = this._sectionNodeSource.View;
			this.SectionNodes.Filter = ((object n) => n is SectionPlaneNode);
			base.registerNodeCollectionView(this.SectionNodes);
			// The graph's own geometry handlers are subscribed before the display control's, so
			// for an ordinary multicast event they run first on both the preview and the
			// after-change notifications.
			this.Nodes.PreviewCollectionChanged += this.OnNodesPreviewCollectionChangedForGeometry;
			((INotifyCollectionChanged)this.Nodes).CollectionChanged += this.OnNodesCollectionChangedForGeometry;
			// The display control is notified both before and after each change to Nodes, in the
			// same way as the graph's own handlers above.
			this.Nodes.PreviewCollectionChanged += this.GeometryDisplayControl.OnNodesPreviewCollectionChanged;
			((INotifyCollectionChanged)this.Nodes).CollectionChanged += this.GeometryDisplayControl.OnNodesCollectionChanged;
		}

		/// <summary>
		/// Casts the staged project to SlideProject; the constructor receives a SlideProject, so
		/// the cast holds for a graph built through it.
		/// </summary>
		public SlideProject SlideProj
		{
			get
			{
				return (SlideProject)base.StagedProject;
			}
		}

		/// <summary>
		/// Override required by the base graph; it returns the same container as the
		/// BoreholeContainer property.
		/// </summary>
		public override BoreholeContainer borehole_container
		{
			get
			{
				return this.BoreholeContainer;
			}
		}

		/// <summary>
		/// Surface nodes, user-defined surface nodes and their operations affect only "Results",
		/// and only while the project's surface options are in manual search mode; every other node
		/// is decided by the base graph.
		/// </summary>
		public override bool NodeAffects(CAD3DNode geomNode, string property)
		{
			if (geomNode is SurfaceNode || geomNode is UserDefinedSurfaceGeometryNode || geomNode is UserDefinedSurfaceOperationNode)
			{
				// Example: deleting a SurfaceNode while manual searching is on gives true for
				// "Results", and false for "Mesh" or any other property.
				return property == "Results" && this.SlideProj.SurfOptions.IsManualSearching;
			}
			return base.NodeAffects(geomNode, property);
		}

		/// <summary>
		/// Every role affects "Mesh". For "Results" the chain below decides role by role, and any
		/// other property, or any role not listed, gives false.
		/// </summary>
		public override bool RoleAffects(string role, string property)
		{
			// Mesh invalidation is unconditional, so any geometry edit asks for a remesh whatever
			// role it carries.
			if (property == "Mesh")
			{
				return true;
			}
			if (property == "Results")
			{
				// Roles that only guide construction or display, or that hold results themselves,
				// give false; roles that define material, water, loads, supports or search limits
				// give true.
				if (role == CAD3DGraph.CONSTRUCTION_ROLE)
				{
					return false;
				}
				// The literal "Geology" is compared here, while the other roles are compared
				// through CAD3DGraph constants.
				if (role == "Geology")
				{
					return true;
				}
				if (role == CAD3DGraph.GEOLOGY_ROLE_PREDIVIDED)
				{
					return true;
				}
				if (role == CAD3DGraph.EXCAVATION_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.BOUNDARY_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.SUPPORT_TAB_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.PWP_POINT_SET)
				{
					return true;
				}
				if (role == CAD3DGraph.LOAD_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.BOLT_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.WATERSURFACE_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.PROBLEM_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.PREVIEW_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.INVALID_GEOM_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.CLEANED_GEOM_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.ANNOTATION_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.COMPUTE_TAB)
				{
					return false;
				}
				if (role == CAD3DGraph.SURFACE_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.NURB_CONTROL_POINT_GRID_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.SLOPELIMIT_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.RESULT_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.BOREHOLE_SURFACE_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.TENSIONCRACK_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.ANISOTROPICSURFACE_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.WEAKLAYERSURFACE_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.SLOPELIMITAREA_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.SLOPELIMITENTITY_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.SLOPELIMITZSURFACE_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.SLOPELIMITNPSURFACE_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.GRID_SEARCH_ROLE)
				{
					return false;
				}
				// The two roles registered by this class are checked through its own static
				// properties: intersected search planes do not invalidate results, but a focus
				// search region does.
				if (role == SlideModelGraph.MULTIPLANARINTERSECTED_ROLE)
				{
					return false;
				}
				if (role == SlideModelGraph.FOCUSSEARCH_ROLE)
				{
					return true;
				}
				if (role == CAD3DGraph.POINT_CLOUD_SURFACE_DATA_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.SECTION_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.VISUALIZATION_ROLE)
				{
					return false;
				}
				if (role == CAD3DGraph.OPERATION_ROLE)
				{
					return false;
				}
				// Reached for a "Results" query whose role matches none of the checks above, such
				// as a role string unknown to this table.
				return false;
			}
			return false;
		}

		/// <summary>
		/// Fills action.Affects with "Mesh", "Results" and sometimes the material-overlay flag,
		/// choosing by the action's runtime type. The first matching type wins and returns, so the
		/// order of the checks decides the outcome for an action that derives from several of the
		/// listed types.
		/// </summary>
		public override void SetAffectsFlagsForCommonActions(UndoableAction action, object extra_param = null)
		{
			// Replacing the external volume, adding to it, processing it or unpartitioning it
			// always invalidates both the mesh and the results.
			if (action is SetExternalAction)
			{
				action.Affects.Add("Mesh", true);
				action.Affects.Add("Results", true);
				return;
			}
			if (action is AddPrimitiveGeomAction)
			{
				// Adding a primitive looks only at its role for "Results" and sets no "Mesh"
				// entry; it always flags the material overlay.
				action.Affects.Add("Results", this.RoleAffects((action as AddPrimitiveGeomAction)._role, "Results"));
				action.Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
				return;
			}
			if (action is AddToExternalAction)
			{
				action.Affects.Add("Mesh", true);
				action.Affects.Add("Results", true);
				return;
			}
			if (action is ExternalProcessingAction)
			{
				action.Affects.Add("Mesh", true);
				action.Affects.Add("Results", true);
				return;
			}
			if (action is UnPartitionExternalAction)
			{
				action.Affects.Add("Mesh", true);
				action.Affects.Add("Results", true);
				return;
			}
			if (action is ImportGeometryActionBase)
			{
				// For imports, extra_param must be the imported role names as a string[]. "Mesh"
				// becomes true if any role is given, since RoleAffects returns true for "Mesh" on
				// every role, and "Results" is true if any of the roles affects results.
				string[] fn = extra_param as string[];
				bool affectsMesh = fn.Any((string r) => this.RoleAffects(r, "Mesh"));
				bool affectsResults = fn.Any((string r) => this.RoleAffects(r, "Results"));
				action.Affects.Add("Mesh", affectsMesh);
				action.Affects.Add("Results", affectsResults);
				action.Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
				return;
			}
			// Deletion first asks NodeAffects about the deleted node itself, and only if that says
			// no does it scan the node's recorded roles, stopping at the first role that affects
			// results.
			DeleteNodeAction deleteNodeAction = action as DeleteNodeAction;
			if (deleteNodeAction != null)
			{
				bool flag = this.NodeAffects(deleteNodeAction.NodeToDelete, "Results");
				if (!flag)
				{
					foreach (string role in deleteNodeAction._roles)
					{
						if (this.RoleAffects(role, "Results"))
						{
							flag = true;
							break;
						}
					}
				}
				// Results is assigned through the indexer here, where the other branches use Add.
				action.Affects["Results"] = flag;
				action.Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
				return;
			}
			if (action is ExtrudeGeomAction)
			{
				// For node-based actions, extra_param carries the input or affected nodes, and
				// base.NodesAffect reduces them to one flag per property. The expected collection
				// type varies by action (List, IList or IEnumerable), and it must match the cast
				// used in that branch.
				List<GeometryNode> nodes = extra_param as List<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is AddGeomCopyAction)
			{
				IList<GeometryNode> nodes = extra_param as IList<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				action.Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
				return;
			}
			if (action is LoftGeomAction)
			{
				List<GeometryNode> nodes = extra_param as List<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			// Sectioning by planes, reversing curves and extracting bounding curves produce helper
			// geometry and are marked as affecting neither the mesh nor the results.
			if (action is SectionGeomByPlanesAction)
			{
				action.Affects.Add("Mesh", false);
				action.Affects.Add("Results", false);
				return;
			}
			if (action is ReverseCurveGeomAction)
			{
				action.Affects.Add("Mesh", false);
				action.Affects.Add("Results", false);
				return;
			}
			if (action is ExtractBoundingCurveGeomAction)
			{
				action.Affects.Add("Mesh", false);
				action.Affects.Add("Results", false);
				return;
			}
			if (action is UnionGeomAction)
			{
				IEnumerable<GeometryNode> nodes = extra_param as IEnumerable<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is DifferenceGeomAction)
			{
				List<GeometryNode> nodes = extra_param as List<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is IntersectGeomAction)
			{
				List<GeometryNode> nodes = extra_param as List<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is SplitGeomAction)
			{
				List<GeometryNode> nodes = extra_param as List<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is TransformGeomAction)
			{
				List<GeometryNode> nodes = extra_param as List<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is CreatePolygonsFromPolylinesAction)
			{
				List<GeometryNode> nodes = extra_param as List<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is CopyMultipleGeomAction)
			{
				IList<GeometryNode> nodes = extra_param as IList<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is RevolveGeomAction)
			{
				List<GeometryNode> nodes = extra_param as List<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is EditPrimitiveGeomAction)
			{
				// For edit, extrude-edit, sweep and segment actions, extra_param is the role of
				// the edited geometry as a string.
				string role = extra_param as string;
				action.Affects.Add("Mesh", this.RoleAffects(role, "Mesh"));
				action.Affects.Add("Results", this.RoleAffects(role, "Results"));
				action.Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
				return;
			}
			if (action is ExtrudeEditGeomAction)
			{
				string role = extra_param as string;
				action.Affects.Add("Mesh", this.RoleAffects(role, "Mesh"));
				action.Affects.Add("Results", this.RoleAffects(role, "Results"));
				return;
			}
			if (action is SweepEditGeomAction)
			{
				string role = extra_param as string;
				action.Affects.Add("Mesh", this.RoleAffects(role, "Mesh"));
				action.Affects.Add("Results", this.RoleAffects(role, "Results"));
				return;
			}
			if (action is SegmentEditGeomAction)
			{
				string role = extra_param as string;
				action.Affects.Add("Mesh", this.RoleAffects(role, "Mesh"));
				action.Affects.Add("Results", this.RoleAffects(role, "Results"));
				return;
			}
			if (action is EditTransformGeomAction)
			{
				IList<GeometryNode> nodes = extra_param as IList<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				action.Affects.Add(CAD3DProject.AFFECTS_MATERIAL_OVERLAY, true);
				return;
			}
			if (action is SweepGeomAction)
			{
				string role = extra_param as string;
				action.Affects.Add("Mesh", this.RoleAffects(role, "Mesh"));
				action.Affects.Add("Results", this.RoleAffects(role, "Results"));
				return;
			}
			// Annotations never affect the mesh or the results.
			if (action is AddAnnotationAction)
			{
				action.Affects.Add("Mesh", false);
				action.Affects.Add("Results", false);
				return;
			}
			if (action is SegmentGeomAction)
			{
				string role = extra_param as string;
				action.Affects.Add("Mesh", this.RoleAffects(role, "Mesh"));
				action.Affects.Add("Results", this.RoleAffects(role, "Results"));
				return;
			}
			// Remeshing, merging, volume creation, surface splitting and fast volume collapse all
			// share the node-list rule.
			if (action is RemeshGeomAction || action is MergeGeomAction || action is CreateVolumeAction || action is SplitSurfaceAction || action is FastCollapseVolumeAction)
			{
				IList<GeometryNode> nodes = extra_param as IList<GeometryNode>;
				action.Affects.Add("Mesh", base.NodesAffect(nodes, "Mesh"));
				action.Affects.Add("Results", base.NodesAffect(nodes, "Results"));
				return;
			}
			if (action is ExternalGraphSimplificationAction)
			{
				action.Affects.Add("Mesh", false);
				action.Affects.Add("Results", false);
				return;
			}
		}

		/// <summary>
		/// Restricts the roles offered for geometry. The external node may only be Geology;
		/// excavation nodes may be Geology, Excavation or Construction; plain primitives may be
		/// Geology or Construction. Special primitives, other geometry and non-geometry nodes fall
		/// back to the base graph.
		/// </summary>
		public override List<string> GetApplicableRoles(CAD3DNode node)
		{
			List<string> result;
			if (node is GeometryNode)
			{
				// The external check runs first, so the external node gets only "Geology" even
				// when it carries another role or is a primitive.
				if (node == this.External)
				{
					result = new List<string>
					{
						"Geology"
					};
				}
				else if (node.Role == CAD3DGraph.EXCAVATION_ROLE)
				{
					result = new List<string>
					{
						"Geology",
						CAD3DGraph.EXCAVATION_ROLE,
						CAD3DGraph.CONSTRUCTION_ROLE
					};
				}
				else if (node is PrimitiveGeomNode && !(node is ISpecialPrimitiveGeomNode))
				{
					result = new List<string>
					{
						"Geology",
						CAD3DGraph.CONSTRUCTION_ROLE
					};
				}
				else
				{
					result = base.GetApplicableRoles(node);
				}
			}
			else
			{
				result = base.GetApplicableRoles(node);
			}
			return result;
		}

		public void ExternalChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// After the base graph recomputes the box, every geometry node in the slope-limit role has
		/// its dummyPropertyChangeRaiser set to true. This relies on every node carrying that role
		/// being a SlopeLimitGeometryNode, because the as-cast result is dereferenced directly.
		/// </summary>
		public override void computeBoundingBox()
		{
			base.computeBoundingBox();
			foreach (GeometryNode geometryNode in this.GeometryNodeEnumerator)
			{
				if (geometryNode.Role == CAD3DGraph.Roles.Get("SLOPELIMIT_ROLE"))
				{
					(geometryNode as SlopeLimitGeometryNode).dummyPropertyChangeRaiser = true;
				}
			}
		}

		/// <summary>
		/// New geometry defaults to the Geology role, and to the Construction role once global
		/// minimum results are loaded; cur_view_tab does not influence the result.
		/// </summary>
		public override string GetInitialGeometryRole(string cur_view_tab)
		{
			string result = "Geology";
			if (this.SlideProj.GlobalMinResultsLoaded)
			{
				result = CAD3DGraph.CONSTRUCTION_ROLE;
			}
			return result;
		}

		/// <summary>
		/// Only plain geometry may be transformed. Boundary applications, boreholes and borehole
		/// surfaces, query nodes, any node in a water-surface role, and every water, anisotropic,
		/// weak-layer, tension-crack, surface and slope-limit node type are refused.
		/// </summary>
		public override bool CanTransformNode(GeometryNode g)
		{
			return !(g is BoundaryApplicationGeometryNode) && !(g is BoreholeNode) && !CAD3DGraph.IsWaterSurfaceRole(g.Role) && !(g is SurfaceQueryNode) && !(g is WaterSurfaceGeometryNode) && !(g is WaterSurfaceByLocationNode) && !(g is SlopeLimitGeometryNode) && !(g is AnisotropicSurfaceGeometryNode) && !(g is SurfaceNode) && !(g is WeakLayerSurfaceGeometryNode) && !(g is AnisotropicSurfaceByLocationNode) && !(g is WeakLayerSurfaceByLocationNode) && !(g is TensionCrackByLocationNode) && !(g is TensionCrackGeometryNode) && !(g is SlopeLimitAreaNode) && !(g is SlopeLimitEntityNode) && !(g is SlopeLimitNonProjectionSurfaceNode) && !(g is SlopeLimitZLimitSurfaceNode) && !(g is BoreholeSurfaceNode);
		}

		private void error_on_applied_property()
		{
		}

		/// <summary>
		/// Applies the property only when the project's stage is implicit, and then to the first
		/// stage alone; otherwise it calls error_on_applied_property and applies nothing.
		/// </summary>
		public void ApplyProperty(GeometryNode gn, PropertyData p)
		{
			if (this.StagedProject.IsStageImplicit)
			{
				gn.ApplyProperty(this.StagedProject.Stages.First<Stage>(), p);
				return;
			}
			this.error_on_applied_property();
		}

		/// <summary>
		/// Returns the first PropertyData among the node's applied properties when the stage is
		/// implicit; a null node, null applied properties or an explicit-stage project all give
		/// null.
		/// </summary>
		public PropertyData AppliedProperty(GeometryNode gn)
		{
			PropertyData result = null;
			if (this.StagedProject.IsStageImplicit)
			{
				result = gn?.AppliedProperties?.GetFirstOfType<PropertyData>();
			}
			else
			{
				this.error_on_applied_property();
			}
			return result;
		}

		/// <summary>
		/// Filtered views over Nodes, assigned once in the constructor; each one tracks additions
		/// and removals in Nodes, so callers can bind to it or iterate it directly.
		/// </summary>
		public ICollectionView WaterSurfaceNodes { get; private set; }

		public ICollectionView WaterSurfaceByLocationNodes { get; private set; }

		public ICollectionView AnisotropicSurfaceNodes { get; private set; }

		public ICollectionView AnisotropicSurfaceByLocationNodes { get; private set; }

		public ICollectionView WeakLayerSurfaceNodes { get; private set; }

		public ICollectionView WeakLayerSurfaceByLocationNodes { get; private set; }

		public ICollectionView TensionCrackNodes { get; private set; }

		public ICollectionView TensionCrackByLocationNodes { get; private set; }

		public ICollectionView UserDefinedSurfaceNodes { get; private set; }

		public ICollectionView FocusSearchRegionNodes { get; private set; }

		public ICollectionView SectionNodes { get; private set; }

		/// <summary>
		/// Data and result nodes (safety maps, elevation maps, all-result, bombardment,
		/// cutting-plane, block model, terrain, annotation, section cut, borehole surface, discrete
		/// function point set) all receive the same orange base property. Every other node gets the
		/// default for its role.
		/// </summary>
		public override PropertyData GetDefaultProperty(CAD3DNode node)
		{
			// result and defaultProperty refer to the same object, so the early returns below all
			// give an identical value, whichever of the two variable names they use.
			PropertyData defaultProperty = base.GetDefaultProperty("Orange", System.Windows.Media.Colors.Orange);
			PropertyData result = defaultProperty;
			SurfaceSafetyMapNode surfaceSafetyMapNode = node as SurfaceSafetyMapNode;
			if (surfaceSafetyMapNode != null)
			{
				return result;
			}
			ElevationMapNode elevationMapNode = node as ElevationMapNode;
			if (elevationMapNode != null)
			{
				return result;
			}
			AllResultNode allResultNode = node as AllResultNode;
			if (allResultNode != null)
			{
				return result;
			}
			BombardmentNode bombardmentNode = node as BombardmentNode;
			if (bombardmentNode != null)
			{
				return result;
			}
			CuttingPlaneResultNode cuttingPlaneResultNode = node as CuttingPlaneResultNode;
			if (cuttingPlaneResultNode != null)
			{
				return result;
			}
			BlockModelNode blockModelNode = node as BlockModelNode;
			if (blockModelNode != null)
			{
				return defaultProperty;
			}
			DigitalTerrainModelNode digitalTerrainModelNode = node as DigitalTerrainModelNode;
			if (digitalTerrainModelNode != null)
			{
				return defaultProperty;
			}
			AnnotationNode annotationNode = node as AnnotationNode;
			if (annotationNode != null)
			{
				return defaultProperty;
			}
			SectionCutNode sectionCutNode = node as SectionCutNode;
			if (sectionCutNode != null)
			{
				return defaultProperty;
			}
			BoreholeSurfaceNode boreholeSurfaceNode = node as BoreholeSurfaceNode;
			if (boreholeSurfaceNode != null)
			{
				return defaultProperty;
			}
			DiscreteFunctionPointSetNode discreteFunctionPointSetNode = node as DiscreteFunctionPointSetNode;
			if (discreteFunctionPointSetNode != null)
			{
				return defaultProperty;
			}
			// Here the node carries none of the listed types, so its role string selects the
			// default through the role-based overload.
			return this.GetDefaultProperty(node.Role);
		}

		/// <summary>
		/// Changes the external node without touching operation subtrees. The old external loses
		/// its flags, the new one gains them, and PropertyChanged reports the old and new values.
		/// It returns true only when the node actually changed, so passing the current external
		/// returns false and does nothing.
		/// </summary>
		public override bool setExternal(GeometryNode newExt)
		{
			bool result = false;
			if (this._external != newExt)
			{
				GeometryNode external = this._external;
				if (external != null)
				{
					// Piece flags on the old external are cleared before its IsExternal flag is
					// reset.
					this.updateIsExternalPiece(false, new CAD3DNode[]
					{
						external
					});
					CAD3DGraph.SetIsExternal(external, false);
				}
				if (newExt != null)
				{
					// The new external must already be in Nodes; otherwise an exception is thrown
					// after the old external has already been unflagged, and _external still
					// points to the old node.
					if (this.Nodes.Contains(newExt))
					{
						// For the new external, IsExternal is set before updateIsExternalPiece
						// walks it, which is the reverse of the order used for the old one.
						CAD3DGraph.SetIsExternal(newExt, true);
						this.updateIsExternalPiece(true, new CAD3DNode[]
						{
							newExt
						});
					}
					else
					{
						throw new Exception("Attempting to set a non-existent node as External.");
					}
				}
				this._external = newExt;
				this.RaisePropertyChanged("External", external, newExt, null);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Swaps the external without recomputing derived operations: no borehole application or
		/// borehole water is added for the new external.
		/// </summary>
		public override bool setExternal(Project proj, GeometryNode newExt, out IList<OperationNode> oldSubTrees, bool remove_divided = true)
		{
			IList<OperationNode> list;
			return this.setExternal(proj, newExt, out oldSubTrees, out list, false, remove_divided);
		}

		/// <summary>
		/// Swaps the external and recomputes derived operations, returning the newly created
		/// subtrees in newSubTrees.
		/// </summary>
		public override bool setExternal(Project proj, GeometryNode newExt, out IList<OperationNode> oldSubTrees, out IList<OperationNode> newSubTrees, bool remove_divided = true)
		{
			return this.setExternal(proj, newExt, out oldSubTrees, out newSubTrees, true, remove_divided);
		}

		/// <summary>
		/// Full external swap. It detaches the old external's divided subtree and property
		/// applicators, resets the borehole bounding volume, switches the external, optionally
		/// rebuilds the borehole application, refits the extents of by-location water surfaces, and
		/// finally flags the external pieces. Everything removed is returned in oldSubTrees and
		/// everything added in newSubTrees, so the caller can undo or redo the change.
		/// </summary>
		public bool setExternal(Project proj_, GeometryNode newExt, out IList<OperationNode> oldSubTrees, out IList<OperationNode> newSubTrees, bool recomputeDerivedOperations, bool remove_divided = true)
		{
			bool result = false;
			oldSubTrees = new List<OperationNode>();
			// The teardown below runs even when newExt is the current external, so passing the
			// same node still removes and, if requested, rebuilds its derived subtrees.
			if (this._external != null)
			{
				this.updateIsExternalPiece(false, new CAD3DNode[]
				{
					this._external
				});
				if (this._external.Children != null)
				{
					if (remove_divided)
					{
						// SingleOrDefault assumes the old external has at most one child
						// implementing IExternalModifier; remove_divided false keeps that divided
						// subtree in the graph.
						OperationNode operationNode = (OperationNode)this._external.Children.SingleOrDefault((CAD3DNode on) => on is IExternalModifier);
						if (operationNode != null)
						{
							oldSubTrees.Add(operationNode);
							this.removeSubTreeFromGraph(operationNode, null);
						}
					}
					// The applicator children are copied to a list first, because
					// removeSubTreeFromGraph changes the Children collection that the query reads
					// from.
					foreach (OperationNode operationNode2 in (from c in this._external.Children
					where c is PropertyApplicatorNode
					select c).Cast<OperationNode>().ToList<OperationNode>())
					{
						oldSubTrees.Add(operationNode2);
						this.removeSubTreeFromGraph(operationNode2, null);
					}
				}
			}
			BoreholeApplicationNode removedApplication;
			BoreholeApplicationNode unusedApplication;
			// Clearing the bounding volume with a null volume detaches any borehole application;
			// the removed one is recorded for undo, and the unused out value is ignored.
			this.BoreholeContainer.setBoundingVolume(null, out removedApplication, out unusedApplication, false);
			if (removedApplication != null)
			{
				oldSubTrees.Add(removedApplication);
			}
			// The external reference is switched only when it differs. The result reports this
			// switch, not whether any subtrees were removed or added.
			if (this._external != newExt)
			{
				GeometryNode external = this._external;
				if (external != null)
				{
					CAD3DGraph.SetIsExternal(external, false);
				}
				if (newExt != null)
				{
					if (this.Nodes.Contains(newExt))
					{
						CAD3DGraph.SetIsExternal(newExt, true);
					}
					else
					{
						// Throwing here leaves the old subtrees already removed and the old
						// external unflagged, while _external still points to the old node.
						throw new Exception("Attempting to set a non-existent node as External.");
					}
				}
				this._external = newExt;
				this.RaisePropertyChanged("External", external, newExt, null);
				result = true;
			}
			newSubTrees = new List<OperationNode>();
			if (recomputeDerivedOperations)
			{
				BoreholeApplicationNode unusedOldApplication;
				BoreholeApplicationNode newApplication;
				// The borehole volume is set to the new external, which may be null; a new
				// application is produced only when the container creates one.
				this.BoreholeContainer.setBoundingVolume(this._external, out unusedOldApplication, out newApplication, true);
				if (newApplication != null)
				{
					newSubTrees.Add(newApplication);
					// Borehole data is read from the first stage of each borehole node's applied
					// properties, and the resulting list is passed to addWaterFromBorehole
					// together with the new application.
					IList<BoreholeNode> boreholeNodes = newApplication.BoreholeContainer.getBoreholeNodes();
					ObservableCollection<BoreholeData> boreholeDataList = new ObservableCollection<BoreholeData>();
					foreach (BoreholeNode boreholeNode in boreholeNodes)
					{
						BoreholeData boreholeData = boreholeNode.AppliedProperties[this.StagedProject.Stages[0]] as BoreholeData;
						boreholeDataList.Add(boreholeData);
					}
					this.addWaterFromBorehole(boreholeDataList, this._boreholeContainer, newApplication);
				}
			}
			// Every by-location water surface is refitted to the new external's clean bounding
			// box, or given null bounds when there is no external, whether or not the external
			// changed.
			foreach (WaterSurfaceByLocationNode waterSurfaceByLocationNode in this.WaterSurfaceByLocationNodes)
			{
				if (this._external != null)
				{
					waterSurfaceByLocationNode.UpdateIfExtendOn(this._external.CleanEntity.BoxMin, this._external.CleanEntity.BoxMax);
				}
				else
				{
					waterSurfaceByLocationNode.UpdateIfExtendOn(null, null);
				}
			}
			// External pieces are flagged last, after the borehole and water updates, so the
			// topological walk sees the final state of the subtree.
			if (this._external != null)
			{
				this.updateIsExternalPiece(true, new CAD3DNode[]
				{
					this._external
				});
			}
			return result;
		}

		/// <summary>
		/// Sets the external-piece flag on the given nodes and on everything reached by the
		/// topological sort. Only geology, excavation, construction and operation-role nodes take
		/// isExternal; helper node types and any other role are always set to false.
		/// </summary>
		protected override void updateIsExternalPiece(bool isExternal, params CAD3DNode[] nodes)
		{
			// A null or empty array returns at once, so callers may pass an empty params list.
			if (nodes == null || !nodes.Any<CAD3DNode>())
			{
				return;
			}
			IList<CAD3DNode> list;
			CAD3DGraph.topoSort(nodes, true, true, out list);
			foreach (CAD3DNode cad3DNode in list)
			{
				bool isExternalPiece = isExternal;
				// Example: with isExternal true, a Geology volume becomes an external piece, while
				// a PropertyApplicatorNode below it, or a child in a water-surface role, is
				// explicitly set to false.
				if (cad3DNode is PropertyApplicatorNode || cad3DNode is BoreholeApplicationNode || cad3DNode is DiscardedOperationNode || cad3DNode is BoundaryApplicationGeometryNode || cad3DNode is BoreholeNode || cad3DNode is QueryNode || cad3DNode is DiscardedGeometryNode || (cad3DNode.Role != CAD3DGraph.OPERATION_ROLE && cad3DNode.Role != "Geology" && cad3DNode.Role != CAD3DGraph.EXCAVATION_ROLE && cad3DNode.Role != CAD3DGraph.CONSTRUCTION_ROLE))
				{
					isExternalPiece = false;
				}
				CAD3DGraph.SetIsExternalPiece(cad3DNode, isExternalPiece);
			}
		}

		/// <summary>
		/// Leaves are counted while ignoring property-applicator and borehole-application children,
		/// so a volume whose only children are those applicators still counts as a leaf; boundary
		/// applications are excluded.
		/// </summary>
		public override IEnumerable<GeometryNode> getVolumeAndBoreholeLeaves()
		{
			return from n in this.GeometryNodeEnumerator
			where !(n is BoundaryApplicationGeometryNode) && n.Children.Count((CAD3DNode c) => !(c is PropertyApplicatorNode) && !(c is BoreholeApplicationNode)) == 0
			select n;
		}

		public BoreholeContainer BoreholeContainer
		{
			get
			{
				return this._boreholeContainer;
			}
		}

		/// <summary>
		/// A node is cut when it is a model leaf and either a Geology or Excavation volume or a
		/// surface result node. The leaves are placed in a HashSet so that each membership test is
		/// constant time.
		/// </summary>
		public override IEnumerable<GeometryNode> GetCutableNodes()
		{
			IEnumerable<GeometryNode> modelLeaves = this.getModelLeaves();
			HashSet<GeometryNode> modelLeavesHash = new HashSet<GeometryNode>(modelLeaves);
			// The explicit parentheses group the role test with the volume test, so
			// SurfaceResultNode passes on type alone, whatever its role or shape.
			return from n in this.GeometryNodeEnumerator
			where modelLeavesHash.Contains(n) && ((n.Role == "Geology" || n.Role == CAD3DGraph.EXCAVATION_ROLE) && Geometer.IsVolume(n.CleanEntity) || n is SurfaceResultNode)
			select n;
		}

		/// <summary>
		/// Special cut targets are model leaves in water, anisotropic, weak-layer, tension-crack,
		/// load, surface or slope-limit roles. Bolts qualify only when their first PropertyData is
		/// a SlideBoltData whose bolt type is GeoTextile.
		/// </summary>
		public IEnumerable<GeometryNode> GetSpecialCutableNodes()
		{
			IEnumerable<GeometryNode> modelLeaves = this.getModelLeaves();
			HashSet<GeometryNode> modelLeavesHash = new HashSet<GeometryNode>(modelLeaves);
			return from n in this.GeometryNodeEnumerator
			where modelLeavesHash.Contains(n) && (n.Role == CAD3DGraph.WATERSURFACE_ROLE || n.Role == CAD3DGraph.ANISOTROPICSURFACE_ROLE || n.Role == CAD3DGraph.WEAKLAYERSURFACE_ROLE || n.Role == CAD3DGraph.TENSIONCRACK_ROLE || n.Role == CAD3DGraph.LOAD_ROLE || n.Role == CAD3DGraph.SURFACE_ROLE || CAD3DGraph.IsSlopeLimitRole(n.Role) || (n.Role == CAD3DGraph.BOLT_ROLE && n.AppliedProperties.GetFirstOfType<PropertyData>() is SlideBoltData boltData && boltData.BoltTypeProps is GeoTextile))
			select n;
		}

		public IEnumerable<GeometryNode> GetAllCutableNodes()
		{
			// Concat simply appends the special nodes to the regular ones, and both queries are
			// deferred, so they are evaluated on each enumeration.
			return this.GetCutableNodes().Concat(this.GetSpecialCutableNodes());
		}

		public IEnumerable<GeometryNode> getSectionNodes()
		{
			return from n in this.GeometryNodeEnumerator
			where n is SectionPlaneNode
			select n;
		}

		public IEnumerable<GeometryNode> getWaterSurfaces()
		{
			return from n in this.GeometryNodeEnumerator
			where n.Role == CAD3DGraph.WATERSURFACE_ROLE
			select n;
		}

		/// <summary>
		/// Builds phreatic conditions for water-surface nodes from the sub-type in each node's
		/// current property. Only water tables and piezometric surfaces are emitted; drawdown and
		/// other sub-types are skipped, even though the type mapping below covers them.
		/// </summary>
		public List<PhreaticCondition> getPhreaticWaterSurfaceProperties()
		{
			IEnumerable<GeometryNode> source = from n in this.GeometryNodeEnumerator
			where n.Role == CAD3DGraph.WATERSURFACE_ROLE
			select n;
			List<PhreaticCondition> list = new List<PhreaticCondition>();
			foreach (GeometryNode g in source)
			{
				// A node in the water-surface role that is neither water node type keeps an empty
				// sub-type, maps to DRY, and is not added.
				string text = string.Empty;
				if (g is WaterSurfaceGeometryNode)
				{
					text = (g as WaterSurfaceGeometryNode).current_property.role_sub_type;
				}
				else if (g is WaterSurfaceByLocationNode)
				{
					// The by-location node's current property is cast to WaterSurfaceData to reach
					// the sub-type; the geometry node exposes it directly.
					text = ((WaterSurfaceData)(g as WaterSurfaceByLocationNode).current_property).role_sub_type;
				}
				// The sub-type maps to a water type: water table gives WATER_SURFACE, piezometric
				// surface gives PIEZOMETRIC_LINE, drawdown gives DRAWDOWN_LINE, and anything else
				// gives DRY.
				PhreaticCondition.WaterType waterType = (text == CAD3DGraph.WATERTABLE_ROLE) ? PhreaticCondition.WaterType.WATER_SURFACE : ((text == CAD3DGraph.PIEZOSURFACE_ROLE) ? PhreaticCondition.WaterType.PIEZOMETRIC_LINE : ((text == CAD3DGraph.DRAWDOWNSURFACE_ROLE) ? PhreaticCondition.WaterType.DRAWDOWN_LINE : PhreaticCondition.WaterType.DRY));
				if (text == CAD3DGraph.WATERTABLE_ROLE)
				{
					// Each condition takes the node's name, UID and the colour of its first
					// applied PropertyData, with parameter type NONE and a value of -1.0.
					list.Add(new PhreaticCondition(waterType, g.Name, g.UID, g.AppliedProperties.GetFirstOfType<PropertyData>().Colour, PhreaticCondition.ParameterType.NONE, -1.0));
				}
				else if (text == CAD3DGraph.PIEZOSURFACE_ROLE)
				{
					list.Add(new PhreaticCondition(waterType, g.Name, g.UID, g.AppliedProperties.GetFirstOfType<PropertyData>().Colour, PhreaticCondition.ParameterType.NONE, -1.0));
				}
			}
			return list;
		}

		/// <summary>
		/// Each node in the PWP point-set role becomes a PWP_POINT_SET condition with the same NONE
		/// parameter and -1.0 value; the foreach cast requires every such node to be a
		/// PWPPointSetNode.
		/// </summary>
		public List<PhreaticCondition> getWaterGridsProperties()
		{
			IEnumerable<GeometryNode> source = from n in this.GeometryNodeEnumerator
			where n.Role == CAD3DGraph.PWP_POINT_SET
			select n;
			List<PhreaticCondition> list = new List<PhreaticCondition>();
			foreach (PWPPointSetNode pwppointSetNode in source)
			{
				PhreaticCondition.WaterType waterType = PhreaticCondition.WaterType.PWP_POINT_SET;
				list.Add(new PhreaticCondition(waterType, pwppointSetNode.Name, pwppointSetNode.UID, pwppointSetNode.AppliedProperties.GetFirstOfType<PropertyData>().Colour, PhreaticCondition.ParameterType.NONE, -1.0));
			}
			return list;
		}

		public IEnumerable<CAD3DNode> getLoadOperationNodes()
		{
			// Scans all of Nodes, not only geometry, because load operations are operation nodes.
			return from n in this.Nodes.Cast<CAD3DNode>()
			where n is LoadOperationNode
			select n;
		}

		/// <summary>
		/// Returns every geometry node in the water-surface role, with no further filter on
		/// sub-type or leaf status.
		/// </summary>
		public IEnumerable<GeometryNode> getLoadApplicableWaterLeaves()
		{
			return from n in this.GeometryNodeEnumerator
			where n.Role == CAD3DGraph.WATERSURFACE_ROLE
			select n;
		}

		/// <summary>
		/// The counters below rebuild their list from Nodes on every read, so each read costs a
		/// full scan of the graph.
		/// </summary>
		public int NumTensionCracks
		{
			get
			{
				List<CAD3DNode> list = (from x in this.Nodes
				where x.Role == CAD3DGraph.TENSIONCRACK_ROLE
				select x).ToList<CAD3DNode>();
				if (list != null)
				{
					return list.Count;
				}
				return 0;
			}
		}

		public int NumAnisoSurfaces
		{
			get
			{
				List<CAD3DNode> list = (from x in this.Nodes
				where x.Role == CAD3DGraph.ANISOTROPICSURFACE_ROLE
				select x).ToList<CAD3DNode>();
				if (list != null)
				{
					return list.Count;
				}
				return 0;
			}
		}

		public int NumWeaklayerSurfaces
		{
			get
			{
				List<CAD3DNode> list = (from x in this.Nodes
				where x.Role == CAD3DGraph.WEAKLAYERSURFACE_ROLE
				select x).ToList<CAD3DNode>();
				if (list != null)
				{
					return list.Count;
				}
				return 0;
			}
		}

		/// <summary>
		/// Counts water-surface nodes whose current property sub-type is the water-table role; both
		/// the by-location and the geometry forms are checked, and each reads its sub-type in its
		/// own way.
		/// </summary>
		public int NumWaterTables
		{
			get
			{
				List<CAD3DNode> list = (from x in this.Nodes
				where x.Role == CAD3DGraph.WATERSURFACE_ROLE && ((x is WaterSurfaceByLocationNode && ((WaterSurfaceData)(x as WaterSurfaceByLocationNode).current_property).role_sub_type == CAD3DGraph.WATERTABLE_ROLE) || (x is WaterSurfaceGeometryNode && (x as WaterSurfaceGeometryNode).current_property.role_sub_type == CAD3DGraph.WATERTABLE_ROLE))
				select x).ToList<CAD3DNode>();
				if (list != null)
				{
					return list.Count;
				}
				return 0;
			}
		}

		/// <summary>
		/// Same scan as NumWaterTables, matching the drawdown sub-type instead.
		/// </summary>
		public int NumDrawdownLines
		{
			get
			{
				List<CAD3DNode> list = (from x in this.Nodes
				where x.Role == CAD3DGraph.WATERSURFACE_ROLE && ((x is WaterSurfaceByLocationNode && ((WaterSurfaceData)(x as WaterSurfaceByLocationNode).current_property).role_sub_type == CAD3DGraph.DRAWDOWNSURFACE_ROLE) || (x is WaterSurfaceGeometryNode && (x as WaterSurfaceGeometryNode).current_property.role_sub_type == CAD3DGraph.DRAWDOWNSURFACE_ROLE))
				select x).ToList<CAD3DNode>();
				if (list != null)
				{
					return list.Count;
				}
				return 0;
			}
		}

		/// <summary>
		/// Same scan as NumWaterTables, matching the piezometric sub-type instead.
		/// </summary>
		public int NumPiezoLines
		{
			get
			{
				List<CAD3DNode> list = (from x in this.Nodes
				where x.Role == CAD3DGraph.WATERSURFACE_ROLE && ((x is WaterSurfaceByLocationNode && ((WaterSurfaceData)(x as WaterSurfaceByLocationNode).current_property).role_sub_type == CAD3DGraph.PIEZOSURFACE_ROLE) || (x is WaterSurfaceGeometryNode && (x as WaterSurfaceGeometryNode).current_property.role_sub_type == CAD3DGraph.PIEZOSURFACE_ROLE))
				select x).ToList<CAD3DNode>();
				if (list != null)
				{
					return list.Count;
				}
				return 0;
			}
		}

		public override bool reapplyOperation(OperationNode oldOp, Dictionary<CAD3DNode, CAD3DNode> oldToNewNodeMap)
		{
			return base.reapplyOperation(oldOp, oldToNewNodeMap);
		}

		public override PrimitiveGeomNode addPrimitive(Entity origEnt, Entity cleanEnt, string name, string role, PropertyData appliedProperty, LabelModel label, bool requiresSubEntities, bool initializeLater, PrimitiveParameters parameters = null)
		{
			PrimitiveGeomNode primitiveGeomNode = base.addPrimitive(origEnt, cleanEnt, name, role, appliedProperty, label, requiresSubEntities, initializeLater, parameters);
			return primitiveGeomNode;
		}

		/// <summary>
		/// Copies the input's clean entity, name, role and staged properties into a new primitive,
		/// with no original entity. Sub-entities are requested when the input has a Sub; a null
		/// input gives null.
		/// </summary>
		public PrimitiveGeomNode ConvertToPrimitiveGeom(GeometryNode input, bool initialize_later)
		{
			if (input == null)
			{
				return null;
			}
			return this.ConvertToPrimitiveGeom(null, input.CleanEntity, input.Name, input.Role, input.AppliedProperties, input.Sub != null, initialize_later);
		}

		/// <summary>
		/// Creates a primitive with a fresh GUID and applies the staged properties in stage order.
		/// The node is returned without being added to Nodes here, so the caller decides whether it
		/// joins the graph.
		/// </summary>
		public PrimitiveGeomNode ConvertToPrimitiveGeom(Entity origEnt, Entity cleanEnt, string name, string role, StageDictionary<PropertyData> properties, bool requires_subentities, bool initializeLater)
		{
			PrimitiveGeomNode primitiveGeomNode = new PrimitiveGeomNode(Guid.NewGuid().ToString(), name, origEnt, cleanEnt, this, requires_subentities, initializeLater, null);
			if (primitiveGeomNode != null)
			{
				primitiveGeomNode.Role = role;
				if (properties != null)
				{
					primitiveGeomNode.ApplyProperties(properties.OrderedStageValues());
				}
			}
			return primitiveGeomNode;
		}

		/// <summary>
		/// Unlike ConvertToPrimitiveGeom, this adds the piece to the graph at once, with the same
		/// property applied to every stage.
		/// </summary>
		public PredividedExternalPieceNode addPredividedExternalPiece(Entity origEnt, Entity cleanEnt, string name, string role, PropertyData appliedProperty, bool initializeLater)
		{
			PredividedExternalPieceNode predividedExternalPieceNode = null;
			predividedExternalPieceNode = new PredividedExternalPieceNode(Guid.NewGuid().ToString(), name, origEnt, cleanEnt, this, initializeLater);
			predividedExternalPieceNode.Role = role;
			predividedExternalPieceNode.ApplyPropertyForAllStages(appliedProperty);
			this.NodesWritable.Add(predividedExternalPieceNode);
			return predividedExternalPieceNode;
		}

		/// <summary>
		/// Creates a water-pressure interpolation load on the given parents. The operation is
		/// attached to every parent before perform; on success it and its WP_LoadNode children are
		/// added to the graph, on failure it is detached again and null is returned.
		/// </summary>
		public WP_LoadOperationNode addWP_InterpolationLoad(IList<GeometryNode> parents, IList<EntityPiece> surface, PropertyData appliedProperty, BoundaryApplicationDuration duration)
		{
			WP_LoadOperationNode result = null;
			List<EntityPiece> list = new List<EntityPiece>(3);
			// A null surface list becomes an empty list, so the operation never receives null
			// pieces.
			if (surface != null)
			{
				list.AddRange(surface);
			}
			WP_LoadOperationNode wp_LoadOperationNode = new WP_LoadOperationNode(Guid.NewGuid().ToString(), "<wp load>", parents, list, appliedProperty, duration, this);
			foreach (GeometryNode parent in parents)
			{
				parent.attachOperation(wp_LoadOperationNode);
			}
			if (wp_LoadOperationNode.perform())
			{
				// The count includes the operation plus its children; for example, three children
				// give 4. When the base graph judges that count long, the additions are bracketed
				// by begin and end calls.
				bool flag = base.getShouldBeginLongNodeListOperation(1 + wp_LoadOperationNode.Children.Count);
				if (flag)
				{
					this.beginLongNodeListOperation();
				}
				// The operation is added before its children, so listeners on Nodes see the parent
				// first.
				this.NodesWritable.Add(wp_LoadOperationNode);
				foreach (WP_LoadNode item in wp_LoadOperationNode.Children)
				{
					this.NodesWritable.Add(item);
				}
				if (flag)
				{
					this.endLongNodeListOperation();
				}
				result = wp_LoadOperationNode;
			}
			else
			{
				foreach (GeometryNode geometryNode in parents)
				{
					geometryNode.detachOperation(wp_LoadOperationNode);
				}
			}
			return result;
		}

		/// <summary>
		/// Single-bolt form of addBoltPatternToGraph: one parent taken from the piece's
		/// view-independent node, one piece and one location, with point 0 mapped to piece 0.
		/// </summary>
		public SlideBoltOperationNode addBoltToGraph(EntityPiece piece, SlideBoltApplicationProperties boltAppProps, Point3D location, SlideBoltData appliedProperty, BoundaryApplicationDuration duration)
		{
			SlideBoltOperationNode result = null;
			List<GeometryNode> list = new List<GeometryNode>();
			list.Add(piece.ViewIndependentNode);
			List<EntityPiece> list2 = new List<EntityPiece>();
			list2.Add(piece);
			List<Point3D> list3 = new List<Point3D>();
			list3.Add(location);
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			dictionary.Add(0, 0);
			SlideBoltOperationNode slideBoltOperationNode = new SlideBoltOperationNode(Guid.NewGuid().ToString(), "<bolt>", list, list2, list3, dictionary, appliedProperty, boltAppProps, duration, this, null, null, null);
			// The boundary role is set before perform and again after it, on both the success and
			// the failure path, so the returned node carries that role.
			slideBoltOperationNode.Role = CAD3DGraph.BOUNDARY_ROLE;
			piece.ViewIndependentNode.attachOperation(slideBoltOperationNode);
			if (slideBoltOperationNode.perform())
			{
				bool flag = base.getShouldBeginLongNodeListOperation(1 + slideBoltOperationNode.Children.Count);
				if (flag)
				{
					this.beginLongNodeListOperation();
				}
				this.NodesWritable.Add(slideBoltOperationNode);
				foreach (DerivedGeometryNode item in slideBoltOperationNode.Children)
				{
					this.NodesWritable.Add(item);
				}
				if (flag)
				{
					this.endLongNodeListOperation();
				}
				result = slideBoltOperationNode;
			}
			else
			{
				piece.ViewIndependentNode.detachOperation(slideBoltOperationNode);
			}
			slideBoltOperationNode.Role = CAD3DGraph.BOUNDARY_ROLE;
			return result;
		}

		/// <summary>
		/// Adds a bolt pattern whose locations map to entity pieces through point_to_entity_piece,
		/// for example {0:0, 1:0} places two points on the first piece. It follows the same attach,
		/// perform, then add-or-detach sequence as the single-bolt form.
		/// </summary>
		public SlideBoltOperationNode addBoltPatternToGraph(List<GeometryNode> parents, List<EntityPiece> pieces, List<Point3D> locations, Dictionary<int, int> point_to_entity_piece, SlideBoltApplicationProperties boltAppProps, SlideBoltData appliedProperty, BoundaryApplicationDuration duration, GeometryNode imprint_operand = null, List<GeometryNode> imprint_nodes = null, BCApplicationWizardParameters params_ = null)
		{
			SlideBoltOperationNode result = null;
			Guid guid = Guid.NewGuid();
			SlideBoltOperationNode slideBoltOperationNode = new SlideBoltOperationNode(guid.ToString(), "<bolt pattern>", parents, pieces, locations, point_to_entity_piece, appliedProperty, boltAppProps, duration, this, imprint_operand, imprint_nodes, params_);
			slideBoltOperationNode.Role = CAD3DGraph.BOUNDARY_ROLE;
			foreach (GeometryNode geometryNode in parents)
			{
				geometryNode.attachOperation(slideBoltOperationNode);
			}
			if (slideBoltOperationNode.perform())
			{
				bool flag = base.getShouldBeginLongNodeListOperation(1 + slideBoltOperationNode.Children.Count);
				if (flag)
				{
					this.beginLongNodeListOperation();
				}
				this.NodesWritable.Add(slideBoltOperationNode);
				foreach (DerivedGeometryNode item in slideBoltOperationNode.Children)
				{
					this.NodesWritable.Add(item);
				}
				if (flag)
				{
					this.endLongNodeListOperation();
				}
				result = slideBoltOperationNode;
			}
			else
			{
				foreach (GeometryNode geometryNode2 in parents)
				{
					geometryNode2.detachOperation(slideBoltOperationNode);
				}
			}
			slideBoltOperationNode.Role = CAD3DGraph.BOUNDARY_ROLE;
			return result;
		}

		/// <summary>
		/// Creates and adds a SurfaceNode under the given role; the proj parameter does not
		/// influence the node.
		/// </summary>
		public SurfaceNode addUserDefinedSurfaceToGraph(string name, string role, IStagedProject proj, PropertyData prop)
		{
			SurfaceNode surfaceNode = new SurfaceNode(Guid.NewGuid().ToString(), name, prop, this, true);
			surfaceNode.Role = role;
			this.NodesWritable.Add(surfaceNode);
			return surfaceNode;
		}

		/// <summary>
		/// Adds a control grid named "Control Grid" under a fresh GUID, with no operation or parent
		/// involved.
		/// </summary>
		public virtual NurbControlPointGridNode addNurbControlGrid(NurbControlPointGridData data)
		{
			NurbControlPointGridNode nurbControlPointGridNode = new NurbControlPointGridNode(Guid.NewGuid().ToString(), "Control Grid", data, this, true);
			this.NodesWritable.Add(nurbControlPointGridNode);
			return nurbControlPointGridNode;
		}

		/// <summary>
		/// Creates an anisotropic-surface operation on one surface. On success the operation and
		/// its children are added, log is set to empty and the operation is returned; on failure
		/// log takes the operation's Log, the operation is detached and null is returned.
		/// </summary>
		public AnisotropicSurfaceOperationNode addAnisotropicSurface(GeometryNode surface, PropertyData options, bool isParentDeletable, out string log)
		{
			AnisotropicSurfaceOperationNode anisotropicSurfaceOperationNode = new AnisotropicSurfaceOperationNode(Guid.NewGuid().ToString(), "<anisotropic surface>", surface, options, this, isParentDeletable);
			((GeometryNode)surface).attachOperation(anisotropicSurfaceOperationNode);
			bool flag = anisotropicSurfaceOperationNode.perform();
			if (flag)
			{
				this.NodesWritable.Add(anisotropicSurfaceOperationNode);
				// Children are added after the operation, one by one, with no long-operation
				// bracketing, unlike the load and bolt methods.
				using (IEnumerator<CAD3DNode> enumerator = anisotropicSurfaceOperationNode.Children.AsEnumerable<CAD3DNode>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CAD3DNode item = enumerator.Current;
						this.NodesWritable.Add(item);
					}
				}
				log = "";
			}
			else
			{
				log = anisotropicSurfaceOperationNode.Log;
				((GeometryNode)surface).detachOperation(anisotropicSurfaceOperationNode);
			}
			if (!flag)
			{
				return null;
			}
			return anisotropicSurfaceOperationNode;
		}

		/// <summary>
		/// Same sequence as addAnisotropicSurface, using the weak-layer operation and its options.
		/// </summary>
		public WeakLayerSurfaceOperationNode addWeakLayerSurface(GeometryNode surface, WeakLayerSurfaceData options, bool isParentDeletable, out string log)
		{
			WeakLayerSurfaceOperationNode weakLayerSurfaceOperationNode = new WeakLayerSurfaceOperationNode(Guid.NewGuid().ToString(), "<weaklayer surface>", surface, options, this, isParentDeletable);
			((GeometryNode)surface).attachOperation(weakLayerSurfaceOperationNode);
			bool flag = weakLayerSurfaceOperationNode.perform();
			if (flag)
			{
				this.NodesWritable.Add(weakLayerSurfaceOperationNode);
				using (IEnumerator<CAD3DNode> enumerator = weakLayerSurfaceOperationNode.Children.AsEnumerable<CAD3DNode>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CAD3DNode item = enumerator.Current;
						this.NodesWritable.Add(item);
					}
				}
				log = "";
			}
			else
			{
				log = weakLayerSurfaceOperationNode.Log;
				((GeometryNode)surface).detachOperation(weakLayerSurfaceOperationNode);
			}
			if (!flag)
			{
				return null;
			}
			return weakLayerSurfaceOperationNode;
		}

		/// <summary>
		/// Same sequence as addAnisotropicSurface; the multiplanar operation's children are added
		/// along with it.
		/// </summary>
		public MultiplanarSurfaceOperationNode addMultiPlanarSurface(GeometryNode surface, MultiplanarSurfaceData options, bool isParentDeletable, out string log)
		{
			MultiplanarSurfaceOperationNode multiplanarSurfaceOperationNode = new MultiplanarSurfaceOperationNode(Guid.NewGuid().ToString(), "<multiplanar surface>", surface, options, this, isParentDeletable);
			((GeometryNode)surface).attachOperation(multiplanarSurfaceOperationNode);
			bool flag = multiplanarSurfaceOperationNode.perform();
			if (flag)
			{
				this.NodesWritable.Add(multiplanarSurfaceOperationNode);
				using (IEnumerator<CAD3DNode> enumerator = multiplanarSurfaceOperationNode.Children.AsEnumerable<CAD3DNode>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CAD3DNode item = enumerator.Current;
						this.NodesWritable.Add(item);
					}
				}
				log = "";
			}
			else
			{
				log = multiplanarSurfaceOperationNode.Log;
				((GeometryNode)surface).detachOperation(multiplanarSurfaceOperationNode);
			}
			if (!flag)
			{
				return null;
			}
			return multiplanarSurfaceOperationNode;
		}

		/// <summary>
		/// Same sequence as addAnisotropicSurface, for a user-defined surface operation.
		/// </summary>
		public UserDefinedSurfaceOperationNode addUserDefinedSurface(GeometryNode surface, UserDefinedSurfaceData options, bool isParentDeletable, out string log)
		{
			UserDefinedSurfaceOperationNode userDefinedSurfaceOperationNode = new UserDefinedSurfaceOperationNode(Guid.NewGuid().ToString(), "<userdefined surface>", surface, options, this, isParentDeletable);
			((GeometryNode)surface).attachOperation(userDefinedSurfaceOperationNode);
			bool flag = userDefinedSurfaceOperationNode.perform();
			if (flag)
			{
				this.NodesWritable.Add(userDefinedSurfaceOperationNode);
				using (IEnumerator<CAD3DNode> enumerator = userDefinedSurfaceOperationNode.Children.AsEnumerable<CAD3DNode>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CAD3DNode item = enumerator.Current;
						this.NodesWritable.Add(item);
					}
				}
				log = "";
			}
			else
			{
				log = userDefinedSurfaceOperationNode.Log;
				((GeometryNode)surface).detachOperation(userDefinedSurfaceOperationNode);
			}
			if (!flag)
			{
				return null;
			}
			return userDefinedSurfaceOperationNode;
		}

		/// <summary>
		/// Adds a focus-search region directly, with no operation node; it then appears in
		/// FocusSearchRegionNodes through the live filter.
		/// </summary>
		public FocusSearchGeometryNode addFocusSearchGeometryNode(Entity cleanEnt, string name, FocusSearchSettings settings)
		{
			FocusSearchGeometryNode focusSearchGeometryNode = new FocusSearchGeometryNode(Guid.NewGuid().ToString(), name, cleanEnt, settings, this);
			this.NodesWritable.Add(focusSearchGeometryNode);
			return focusSearchGeometryNode;
		}

		/// <summary>
		/// The grid-search node takes its name from the options, and no entity is given.
		/// </summary>
		public GridSearchGeometryNode addGridSearchNode(PropertyData options)
		{
			GridSearchGeometryNode gridSearchGeometryNode = new GridSearchGeometryNode(Guid.NewGuid().ToString(), options.Name, null, options, this, false);
			this.NodesWritable.Add(gridSearchGeometryNode);
			return gridSearchGeometryNode;
		}

		public void addGridSearchNode(GridSearchGeometryNode gn)
		{
			this.NodesWritable.Add(gn);
		}

		/// <summary>
		/// The matches are copied to a list before removal, since removing from NodesWritable while
		/// enumerating that same collection would invalidate the enumeration.
		/// </summary>
		public void removeGridSearchNode()
		{
			foreach (CAD3DNode cad3DNode in (from gn in this.NodesWritable
			where gn is GridSearchGeometryNode
			select gn).ToList<CAD3DNode>())
			{
				this.NodesWritable.Remove(cad3DNode);
			}
		}

		public bool hasGridSearchNode()
		{
			return this.NodesWritable.Any((CAD3DNode node) => node is GridSearchGeometryNode);
		}

		public MultiplanarIntersectedPlanesNode addMultiplanarIntersectedPlanesNode()
		{
			MultiplanarIntersectedPlanesNode multiplanarIntersectedPlanesNode = new MultiplanarIntersectedPlanesNode(Guid.NewGuid().ToString(), "Multi-planar Intersection", null, null, this, false);
			this.NodesWritable.Add(multiplanarIntersectedPlanesNode);
			return multiplanarIntersectedPlanesNode;
		}

		public void addMultiplanarIntersectedPlanesNode(MultiplanarIntersectedPlanesNode gn)
		{
			this.NodesWritable.Add(gn);
		}

		/// <summary>
		/// Removes both intersected-plane nodes and multiplanar surface geometry nodes, again from
		/// a copied list.
		/// </summary>
		public void removeMultiplanarGeometryNodes()
		{
			foreach (CAD3DNode cad3DNode in (from gn in this.NodesWritable
			where gn is MultiplanarIntersectedPlanesNode || gn is MultiplanarSurfaceGeometryNode
			select gn).ToList<CAD3DNode>())
			{
				this.NodesWritable.Remove(cad3DNode);
			}
		}

		public void removeMultiplanarIntersectedPlanesNode()
		{
			foreach (CAD3DNode cad3DNode in (from gn in this.NodesWritable
			where gn is MultiplanarIntersectedPlanesNode
			select gn).ToList<CAD3DNode>())
			{
				this.NodesWritable.Remove(cad3DNode);
			}
		}

		public bool hasMultiplanarIntersectedPlanesNode()
		{
			return this.NodesWritable.Any((CAD3DNode node) => node is MultiplanarIntersectedPlanesNode);
		}

		/// <summary>
		/// Same attach, perform, then add-or-detach sequence as addAnisotropicSurface, producing a
		/// tension-crack operation.
		/// </summary>
		public TensionCrackOperationNode addTensionCrack(GeometryNode surface, PropertyData options, bool isParentDeletable, out string log)
		{
			TensionCrackOperationNode tensionCrackOperationNode = new TensionCrackOperationNode(Guid.NewGuid().ToString(), "<tension crack>", surface, options, this, isParentDeletable);
			((GeometryNode)surface).attachOperation(tensionCrackOperationNode);
			bool flag = tensionCrackOperationNode.perform();
			if (flag)
			{
				this.NodesWritable.Add(tensionCrackOperationNode);
				using (IEnumerator<CAD3DNode> enumerator = tensionCrackOperationNode.Children.AsEnumerable<CAD3DNode>().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CAD3DNode item = enumerator.Current;
						this.NodesWritable.Add(item);
					}
				}
				log = "";
			}
			else
			{
				log = tensionCrackOperationNode.Log;
				((GeometryNode)surface).detachOperation(tensionCrackOperationNode);
			}
			if (!flag)
			{
				return null;
			}
			return tensionCrackOperationNode;
		}

		/// <summary>
		/// Invalidating interpreted output means removing it, so every result and
		/// preliminary-result node goes away.
		/// </summary>
		public virtual void invalidateInterpretNodes()
		{
			this.removeInterpretNodes();
		}

		public virtual void removeInterpretNodes()
		{
			// Nodes in either result role are collected first, then each is removed together with
			// its subtree through removeArbitrarySubTreeFromGraph.
			List<CAD3DNode> list = this.Nodes.Cast<CAD3DNode>().Where(n => n.Role == CAD3DGraph.RESULT_ROLE || n.Role == CAD3DGraph.PRELIMINARY_RESULT_ROLE).ToList();
			foreach (CAD3DNode node_ in list)
			{
				this.removeArbitrarySubTreeFromGraph(node_, null);
			}
		}

		/// <summary>
		/// The result-adding methods below add the given node as it is and return it, without any
		/// validation.
		/// </summary>
		public SurfaceResultNode addSurfaceResultNode(SurfaceResultNode node)
		{
			this.NodesWritable.Add(node);
			return node;
		}

		public AllResultNode addAllResultNode(AllResultNode node)
		{
			this.NodesWritable.Add(node);
			return node;
		}

		public BombardmentNode addBombardmentNode(BombardmentNode node)
		{
			this.NodesWritable.Add(node);
			return node;
		}

		public bool hasBombardmentNode()
		{
			return this.NodesWritable.Any((CAD3DNode node) => node is BombardmentNode);
		}

		public CuttingPlaneResultNode addCuttingPlaneResultNode(CuttingPlaneResultNode node)
		{
			this.NodesWritable.Add(node);
			return node;
		}

		/// <summary>
		/// An elevation map is added only if the node and its clean entity are both non-null;
		/// otherwise errmsg explains the cause, null is returned and nothing is added.
		/// </summary>
		public ElevationMapNode addElevationMapNode(ElevationMapNode node, out string errmsg)
		{
			errmsg = "";
			if (((node != null) ? node.CleanEntity : null) == null)
			{
				errmsg = string.Join("\n", new string[]
				{
					"An error has occurred in adding the Elevation Map to the model.",
					"Please make sure that there is at least one external piece that is not excavated (it has some material) and is not a Construction piece"
				});
				return null;
			}
			this.NodesWritable.Add(node);
			return node;
		}

		public SurfaceSafetyMapNode addSurfaceSafetyMapNode(SurfaceSafetyMapNode node)
		{
			this.NodesWritable.Add(node);
			return node;
		}

		public VisualizationNode addVisualizationNode(VisualizationNode node)
		{
			this.NodesWritable.Add(node);
			return node;
		}

		public SlideSectionCutNode addSurfaceColumnResultNode(SlideSectionCutNode node)
		{
			this.NodesWritable.Add(node);
			return node;
		}

		/// <summary>
		/// Returns a delete action bound to the slide project for the given nodes; it only builds
		/// the action and does not perform it.
		/// </summary>
		public override UndoableAction DeleteMultipleNodesAction(IReadOnlyList<CAD3DNode> nodes)
		{
			return new DeleteMultipleNodesAction(this.SlideProj, nodes);
		}
	}
}
