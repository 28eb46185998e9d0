/*
 * Defines a graph geometry node for the multiplanar-intersected-planes role. Both constructors
 * pass fixed false and true flags to the base, whatever initializeLater holds, and then set the
 * file label and role constant. Beyond that, the node only adds a property used to trigger change
 * notifications.
 */
using System.Windows;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using EntityOperators;
using RFC;

namespace Slide3
{
    public class MultiplanarIntersectedPlanesNode : GeometryNode
    {
        public MultiplanarIntersectedPlanesNode(string uid, string name, Entity dummy, Entity surface, 
            CAD3DGraph graph, bool initializeLater )
            : base( uid, name, dummy, surface, graph, false, true )
        {
            FileLabel = "MultiplanarIntersectedPlanesNode";
            Role = SlideModelGraph.MULTIPLANARINTERSECTED_ROLE;
        }

        public MultiplanarIntersectedPlanesNode(string uid, string name, Entity origEnt, Entity cleanEnt, LabelModel label, OperationNode parent, CAD3DGraph graph, bool initializeLater)
    : base(uid, name, origEnt, cleanEnt, label, graph, false, true )
        {
            FileLabel = "MultiplanarIntersectedPlanesNode";
            Role = SlideModelGraph.MULTIPLANARINTERSECTED_ROLE;
        }

        /// <summary>
        /// The getter always returns true. Assigning any value stores nothing and only raises a
        /// change notification named DummyProperty, so callers can use an assignment to prompt
        /// bound listeners to refresh.
        /// </summary>
        public bool dummyPropertyChangeRaiser
        {
            get
            {
                return true;
            }
            set
            {
                RaisePropertyChanged("DummyProperty");
            }
        }
       
    }
}
