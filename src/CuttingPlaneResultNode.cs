/*
 * A cutting-plane result node: a graph node in the result role that stores a plane normal and two
 * axis positions, the committed AxisPos and the PreviewAxisPos, plus a group name. Both positions
 * start at the constructor's axisPos and raise change notifications when set. The group name is
 * also what the node reports as its group role.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;


namespace Slide3
{
    public class CuttingPlaneResultNode : RFC.PrimitiveGeomNode, RFC.ISpecialPrimitiveGeomNode
    {
        private double _axisPos;
        private double _previewAxisPos;
        private Vector3D _planeNormal = new Vector3D();

        public string GroupName { get; set; }
        public CuttingPlaneResultNode(string uid, string name, string group_name,  Vector3D normal, 
                                        double axisPos, Entity origEnt, Entity cleanEnt, RFC.CAD3DGraph graph, bool initializeLater) 
            : base(uid, name, origEnt, cleanEnt,  null,
             graph,  false,
                    initializeLater)
        {
            Role = RFC.CAD3DGraph.RESULT_ROLE;
            GroupName = group_name;

            // The normal is stored as a Clone rather than the caller's reference.
            _planeNormal = normal.Clone() as Vector3D;
            _axisPos = axisPos;
            // Preview and committed positions start equal and change only through their own
            // setters.
            _previewAxisPos = axisPos;
            FileLabel = "CuttingPlaneResultNode";
        }

        public double AxisPos
        {
            get
            {
                return _axisPos;
            }
            set
            {
                _axisPos = value;
                // The notification name matches the property name.
                this.RaisePropertyChanged("AxisPos");
            }
        }

        public double PreviewAxisPos
        {
            get
            {
                return _previewAxisPos;
            }
            set
            {
                _previewAxisPos = value;
                this.RaisePropertyChanged("PreviewAxisPos");
            }
        }

        /// <summary>
        /// There is no setter, so the normal stays fixed after construction.
        /// </summary>
        public Vector3D PlaneNormal
        {
            get
            {
                return _planeNormal;
            }
        }

        /// <summary>
        /// Reports whatever GroupName currently holds, including null.
        /// </summary>
        public override string GetGroupRole()
        {
            return this.GroupName;
        } 
    }
}
