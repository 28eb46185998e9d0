/*
 * Imports Slide result geometry from a file into a graph as an undoable action. The first Do hands
 * the file to Persister.importSlide3Results, which returns the created nodes. A redo re-adds those
 * same nodes and Undo removes them. Bulk changes are wrapped in begin and end long-node-list
 * calls; the import is always wrapped, while redo and Undo are wrapped only when the graph says
 * the node count calls for it.
 */
using RFC;
using RFCCore;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using Alphaleonis.Win32.Filesystem;
using System.Linq;

namespace Slide3
{
    public class ImportSlideResultAction : RFC.UndoableAction
    {
        // action members
        CAD3DGraph _graph;
        PropertyData _appliedProperty;
        string _file;
        string _role;
        IList<PrimitiveGeomNode> _newNodes;

        public ImportSlideResultAction(CAD3DGraph graph, PropertyData appliedProperty, string file, string role)
          : base("Import Slide Result from " + Path.GetFileName(file))
        {
            _graph = graph;
            _appliedProperty = appliedProperty;
            _file = file;
            _role = role;
            // Null marks that no import has run yet; Undo needs a Do first, since it reads the
            // node count.
            _newNodes = null;

            Affects.Add("Mesh", false);
            Affects.Add("Results", false);
        }

        // apply changes
        public override bool Do()
        {
            bool success = false;

            if (_newNodes == null)
            {
                _graph.beginLongNodeListOperation();
                success = Persister.importSlide3Results(_graph, _appliedProperty, _file, _role, out _newNodes, out string log);
                _graph.endLongNodeListOperation();
                Log = log;
            }
            else
            {
                success = true;
                Log = "";

                // The graph decides from the node count whether the batch wrapper is used.
                bool use_long_node_list_op = _graph.getShouldBeginLongNodeListOperation(_newNodes.Count);

                if (use_long_node_list_op)
                {
                    _graph.beginLongNodeListOperation();
                }

                foreach (var n in _newNodes)
                {
                    // The && skips further adds after the first failure. Nodes added before it
                    // stay in the graph, and the loop ends with that node's name in Log.
                    success = success && _graph.addExistingNode(n);

                    if (!success)
                    {
                        Log = "Failed to add " + n.Name;
                        break;
                    }
                }

                if (use_long_node_list_op)
                {
                    _graph.endLongNodeListOperation();
                }
            }

            return success;
        }

        // undo changes
        public override bool Undo()
        {
            bool success = true;
            Log = "";

            bool use_long_node_list_op = _graph.getShouldBeginLongNodeListOperation(_newNodes.Count);

            if (use_long_node_list_op)
            {
                _graph.beginLongNodeListOperation();
            }

            foreach (var n in _newNodes)
            {
                // Same pattern on removal: nodes removed before a failure stay removed.
                success = success && _graph.removeSubTreeFromGraph(n);

                if (!success)
                {
                    Log = "Failed to remove " + n.Name;
                    break;
                }
            }

            if (use_long_node_list_op)
            {
                _graph.endLongNodeListOperation();
            }



            return success;
        }
    }

}
