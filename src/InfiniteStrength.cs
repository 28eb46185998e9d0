/*
 * Defines a material strength model whose shear strength is unbounded, shown by its formula τ = ∞,
 * with one setting of its own: whether sliding along a boundary is allowed. Cloning, resetting,
 * saving, loading and unit conversion each call the base class's version and then handle that
 * flag. The flag appears in the property tree only when the project is a SlideProject. Its setter
 * raises a change notification only when the value actually changes.
 */
using RFC;
using System.ComponentModel;

namespace Slide3
{
    public class InfiniteStrength : strength
    {
        #region Fields



        #endregion Fields

        #region Constructors

        public InfiniteStrength(MaterialData m) : base(m)
        {
        }
        #endregion Constructors

        #region Methods

        public override strength internal_clone(MaterialData m)
        {
            var cloned = new InfiniteStrength(m);

            // Going through the property on the new instance means a change event fires on the
            // clone whenever the copied value differs from its current one.
            cloned.AllowSliding = AllowSliding;

            return cloned;
        }

        public override void restoreDefaults(Units units)
        {
            base.restoreDefaults(units);

            // The field is written directly after the base reset, so resetting raises no change
            // event for AllowSliding.
            _allowSliding = false;
        }

        public override XObjectElement toXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.toXML(xStrength, xDoc);
            // The type label is written after the base items so that a reader of the element can
            // tell which strength model produced it.
            xStrength.Item("strength_type", EnumViewConverter.GetEnumFileLabel(MaterialStrengthType.INFINITE_STRENGTH));
            xStrength.Item("AllowSliding", _allowSliding);
            return xStrength;
        }

        public override void fromXML(XObjectElement xStrength, XDocumentWithMetadata xDoc)
        {
            base.fromXML(xStrength, xDoc);
            // The current value is passed as the fallback, so an element without this item leaves
            // the flag as it was.
            _allowSliding = xStrength.Item("AllowSliding", _allowSliding);
        }

        public override RFCPropertyTree buildTree(IStagedProject proj)
        {
            SlideProject p = proj as SlideProject;
            RFCPropertyTree tree = new RFCPropertyTree(this);
            // For any other project type the returned tree has no Strength node at all.
            if (p != null)
            {
                //STRENGTH
                var strengthNode = tree.AddNodeToRoot("Strength");
                tree.AddNodeAsChild(strengthNode, "AllowSliding");
            }
            return tree;
        }

        public override void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // The flag carries no unit, so only the base class's values need converting.
            base.ConvertToUnit(oldUnit, newUnit);
        }

        #endregion Methods

        #region Other

        private bool _allowSliding;

        [DisplayName("Allow Sliding")]
        [SearchableProperty]
        [DisplayProperty("Allow sliding along boundary", nameof(AllowSliding))]
        public bool AllowSliding
        {
            get { return _allowSliding; }
            set
            {
                if (_allowSliding != value)
                {
                    var o = _allowSliding;
                    _allowSliding = value;
                    RaisePropertyChanged(nameof(AllowSliding), o, value);
                }
            }
        }

        public override string Formula
        {
            get
            {
                return @"\tau = \infty";
            }
        }

        #endregion Other
    }
}
