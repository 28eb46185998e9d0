/*
 * Builds a graph node from an original and a cleaned entity, gives it the result role, and keeps a
 * group name and an integer result id with it; GetGroupRole hands back that stored group name.
 */
using System;
using devDept.Eyeshot.Entities;

using RFC;

namespace Slide3
{
    public class AllResultNode : PrimitiveGeomNode, RFC.ISpecialPrimitiveGeomNode
    {
        public AllResultNode(
            String uid, String name, string group_name, int result_id, Entity origEnt, Entity cleanEnt, 
            RFC.CAD3DGraph graph, bool initializeLater)
            : base(uid, name, origEnt, cleanEnt, null, graph, false, initializeLater){

            Role = CAD3DGraph.RESULT_ROLE;

            GroupName = group_name;
            ResultId = result_id;
            FileLabel = "AllResultNode";
        }

        public int ResultId { get; set; }

        public override string GetGroupRole()
        {
            return GroupName;
        }

        public string GroupName { get; set; }
    }
}
