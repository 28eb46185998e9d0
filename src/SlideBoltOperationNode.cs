/*
 * A graph operation node that turns each entry of AppliedGeometry into a child
 * SlideBoltGeometryNode with a new unique id and a generated name. perform rebuilds its children
 * from scratch on every call. The name prefix depends on whether the applied bolt data is a
 * geotextile. The imprint operand, imprint nodes and wizard parameters reach the base as null and
 * are assigned afterwards.
 */
using System;
using System.Collections.Generic;

using RFC;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Slide3
{
    public class SlideBoltOperationNode : BoltOperationNode
    {
        public SlideBoltOperationNode(String uid, String name,
            IList<GeometryNode> geometryNodes, IList<EntityPiece> pieces,
            List<Point3D> locations, Dictionary<int, int> location_to_subEntityIdx,
            PropertyData appliedProperty, SlideBoltApplicationProperties boltAppProps,
            BoundaryApplicationDuration duration, RFC.CAD3DGraph graph, GeometryNode imprint_operand_ = null, List<RFC.GeometryNode> imprint_nodes_ = null,
            RFC.BCApplicationWizardParameters params_ = null) :
            base(uid, name, geometryNodes, pieces, locations, location_to_subEntityIdx, appliedProperty, boltAppProps, 
                duration, graph, null, null, null)
        {
            imprint_operand = imprint_operand_;
            imprint_nodes = imprint_nodes_;
            bc_application_parameters = params_;    //GB-13195
        }

        public override bool perform()
        {
            // Clearing first means repeated calls replace the children rather than piling up
            // duplicates.
            this.clearChildren();
            foreach (var entitySetting in AppliedGeometry)
            {
                String uid = System.Guid.NewGuid().ToString();
                // The name comes from the graph's name registry, keyed by the new uid and built
                // from the prefix.
                String name = this.GeomGraph.NodeNames.AddOrMakeUniqueName(uid, this.prefix); //Generate the name!
                var geotextileNode = new SlideBoltGeometryNode(uid, name, this, entitySetting, false);
                this.addChild(geotextileNode);
            }

            return true;
        }


        protected String prefix
        {
            get
            {
                // AppliedProperty must be SlideBoltData: otherwise the as-cast gives null and
                // reading BoltType throws.
                if ((AppliedProperty as SlideBoltData).BoltType == BoltType.GEOTEXTILE)
                {
                    return "Geotextile ";
                }
                else
                {
                    return this.AppliedProperty.Name;
                }
            }
        }

        public SlideBoltApplicationProperties SlideBoltAppProps
        {
            get
            {
                // Returns null when the stored BoltAppProps is some other type.
                return this.BoltAppProps as SlideBoltApplicationProperties;
            }
            set {
                this.BoltAppProps = value;
            }
        }
    }
}
