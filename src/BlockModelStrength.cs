/*
 * Holds the block-model kind of a material's strength settings on top of the base strength data: a
 * flag for overriding water parameters and a path to a block model file. The constructor and
 * restoreDefaults reset both to false and empty. copyFrom, internal_clone, toXML and fromXML carry
 * the two values, and toXML also tags the element with the block-model strength type label.
 * buildTree builds the property view from the project's current block-model function, and two
 * display-only properties supply the rows it refers to by name.
 */
using System.IO;
using RFC;
using RFC.PropertyDefinitions;

namespace Slide3
{
    public class BlockModelStrength : strength
    {
        private bool _override_water_parameters;
        private string _block_model_file_string;
        public BlockModelStrength(MaterialData m) : base(m)
        {
            // Goes through the property setter, so a change notification is raised; the path field
            // is set directly, without one.
            override_water_parameters = false;
            _block_model_file_string = string.Empty;
        }

        public void copyFrom(BlockModelStrength temp)
        {
            // Only the two block-model values are copied; base-class state on this instance is
            // left as it is.
            override_water_parameters = temp.override_water_parameters;
            block_model_file_string = temp.block_model_file_string;
        }

        public override strength internal_clone(MaterialData m)
        {
            BlockModelStrength temp = new BlockModelStrength(m);
            temp.override_water_parameters = override_water_parameters;
            temp.block_model_file_string = block_model_file_string;
            return temp;
        }

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);
            override_water_parameters = false;
            block_model_file_string = string.Empty;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            // Base fields are written first; strength_type then marks the element as this strength
            // kind.
            base.toXML(xStrength, xDoc);
            xStrength.Item("strength_type", RFC.EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.BLOCK_MODEL));
            xStrength.Item("override_water_parameters", override_water_parameters);
            xStrength.Item("block_model_file_string", block_model_file_string);
            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            // Each Item call passes the current value as the fallback, so a missing entry keeps
            // what the instance held, which is false and empty after construction.
            override_water_parameters = xStrength.Item("override_water_parameters", override_water_parameters);
            block_model_file_string = xStrength.Item("block_model_file_string", block_model_file_string);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {

            SlideProject sp = proj as SlideProject;

            RFCPropertyTree tree = new RFCPropertyTree(this);

            // Without a SlideProject or a block model function the tree stays empty, and with a
            // function but no temporary strength function nothing is added either.
            if (sp != null && sp.functionLibrary.BlockModelFunction != null)
            {
                if (sp.TempBlockModelStrengthFunction != null)
                {
                    int strengthNode = tree.AddNodeToRoot("Strength", eRFCPropertyTreeFilters.CentralToolbar);

                    // When the temporary function holds blocks, the edit row and that function's
                    // own subtree are shown; otherwise only the import row appears.
                    if (sp.TempBlockModelStrengthFunction.ContainsBlocks)
                    {
                        tree.AddNodeAsChild(strengthNode, "CanEditBlockModelFunction", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.CentralToolbar));
                        tree.AddSubTreeToRoot(sp.TempBlockModelStrengthFunction.buildTree(proj));
                    }

                    else
                    {
                        tree.AddNodeAsChild(strengthNode, "BlockModelFunctionNameImport", new RFCPropertyNotFilter(eRFCPropertyTreeFilters.CentralToolbar));
                    }
                }
            }

            return tree;
        }

        /// <summary>
        /// The getter always returns an empty string and the setter ignores its value, so this row
        /// exists only to offer its import sub-dialog with "None" as read-only text.
        /// </summary>
        [DisplayProperty("Block Model Function", "BlockModelFunctionNameImport")]
        [SubDialogProperty("ImportIcon")]
        [DisplayReadonlyStringValueProperty("None")]
        public string BlockModelFunctionNameImport
        {
            get { return string.Empty; }
            set { }
        }
        [DisplayProperty("Block Model Function", "CanEditBlockModelFunction")]
        [DisplayReadonlyStringValueProperty("Defined Function")]
        [SubDialogProperty("", "Pencil", "Block model files with filepaths not found found on this computer and block models imported in Slide3 v.3.022 or earlier cannot be edited")]
        public bool CanEditBlockModelFunction {
            // True only when a path is stored and that file exists on this computer right now, so
            // a saved path to a file that is absent here gives false.
            get { return _block_model_file_string != string.Empty && File.Exists(_block_model_file_string); }
            set { }
        }

        public bool override_water_parameters
        {
            get { return _override_water_parameters; }
            set { _override_water_parameters = value; RaisePropertyChanged("override_water_parameters"); }
        }

        public string block_model_file_string
        {
            get { return _block_model_file_string; }
            set { _block_model_file_string = value; RaisePropertyChanged("block_model_file_string"); }
        }
    }
}
