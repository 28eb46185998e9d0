/*
 * Provides the base record for a property that varies from a datum: a name, an in-use flag, three
 * double values tempX, tempY and tempZ, and an observable list of named items. Subclasses fill the
 * list in restoreDefault and relabel and convert its items in ConvertToUnit. This base copies the
 * list between instances and writes and reads it as a DatumList element holding one One_Datum
 * child per item.
 */
using System.Collections.ObjectModel;

using RFC;

namespace Slide3
{
    public class DatumDependency : IXMLConvertible
    {
        private bool _inuse;
        public bool inuse { get { return _inuse; } set { _inuse = value; } }

        private string Name_;
        public string Name { get { return Name_; } set { Name_ = value; } }

        public ObservableCollection<DatumDependencyItem> ItemList_;
        public double tempX { get; set; }
        public double tempY { get; set; }
        public double tempZ { get; set; }
        public ObservableCollection<DatumDependencyItem> ItemList { get { return ItemList_; } set { ItemList_ = value; } }

        /// <summary>
        /// Starts with an empty list, so ItemList is non-null unless a caller assigns null to it.
        /// </summary>
        public DatumDependency()
        {
            initializeLists();
        }
        private void initializeLists()
        {
            ItemList = new ObservableCollection<DatumDependencyItem>();
        }

        /// <summary>
        /// Resets the scalar fields only and leaves the item list untouched; subclasses override
        /// this to rebuild their items.
        /// </summary>
        public virtual void restoreDefault(Units units)
        {
            Name = "";
            tempX = 0;
            tempY = 0;
            tempZ = 0;
            inuse = false; 
    }
        /// <summary>
        /// The new list holds the same DatumDependencyItem objects as this one, so renaming or
        /// converting an item through either instance shows in both.
        /// </summary>
        public virtual DatumDependency clone()
        {
            DatumDependency d = new DatumDependency();
            d.ItemList.Clear();
            foreach(DatumDependencyItem item in ItemList)
            {
                d.ItemList.Add(item);
            }
            d.Name = Name;
            d.tempX = tempX;
            d.tempY = tempY;
            d.tempZ = tempZ;
            d.inuse = inuse;
            return d;

        }
        /// <summary>
        /// Copies item references the same way clone does; clearing first means repeated calls
        /// never accumulate entries.
        /// </summary>
        public virtual void copyFrom(DatumDependency d)
        {
            Name = d.Name;
            tempX = d.tempX;
            tempY = d.tempY;
            tempZ = d.tempZ;
            inuse = d.inuse;
            ItemList.Clear();
            foreach(DatumDependencyItem item in d.ItemList)
            {
                ItemList.Add(item);
            }
        }
        public virtual XObjectElement toXML(XObjectElement xDatumDependency, XDocumentWithMetadata xDoc)
        {
            xDatumDependency.Item("Name", Name);
            xDatumDependency.Item("TempX", tempX);
            xDatumDependency.Item("TempY", tempY);
            xDatumDependency.Item("TempZ", tempZ);
            xDatumDependency.Item("InUse", inuse);
            // Items are written in list order, and fromXML adds them back in that order, so
            // positions survive a round trip.
            XObjectElement xStrengthDatum_ = new XObjectElement("DatumList", typeof(ObservableCollection<DatumDependency>));
            foreach(DatumDependencyItem item in ItemList)
            {
                xStrengthDatum_.Add(item.toXML(new XObjectElement("One_Datum", item.GetType()), xDoc));
            }
            xDatumDependency.Add(xStrengthDatum_);
            return xDatumDependency;
        }

        public virtual void fromXML(XObjectElement xDatumDependency, XDocumentWithMetadata xDoc)
        {
            // A missing Name becomes a single space, while the other scalars keep their current
            // values when absent.
            Name = xDatumDependency.Item("Name", " ");
            tempX = xDatumDependency.Item("TempX", tempX);
            tempY = xDatumDependency.Item("TempY", tempY);
            tempZ = xDatumDependency.Item("TempZ", tempZ);
            inuse = xDatumDependency.Item("InUse", inuse);
            XObjectElement xStrengthDatum_ = xDatumDependency.ObjectElement("DatumList");
            // With no DatumList element the current items are kept; otherwise the list is replaced
            // by items rebuilt one per child element.
            if (xStrengthDatum_ != null)
            {
                ItemList.Clear();
                foreach (XObjectElement x in xStrengthDatum_.ObjectElements())
                {
                    DatumDependencyItem temp = new DatumDependencyItem();
                    temp.fromXML(x, xDoc);
                    ItemList.Add(temp);

                }
            }
        }

        /// <summary>
        /// The base holds no unit-bearing values, so it does nothing; subclasses override it.
        /// </summary>
        public virtual void ConvertToUnit(Units oldUnit, Units newUnit)
        {

        }
    }
}
