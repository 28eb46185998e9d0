/*
 * Stores one named value of a datum dependency, which may be an enum, a number or a flag. It
 * serializes the value as a name plus a string tagged with its runtime type name, so fromXML can
 * rebuild a value of the same type.
 */
using RFC;
using System;

namespace Slide3
{
    public class DatumDependencyItem : PropertyChangedRaiser, IXMLConvertible
    {
        private object _data;
        public String Name { get; set; }
        public object Data { get => _data; set => _data = value; }
        public DatumDependencyItem() { }
        public DatumDependencyItem(String temp, object o)
        {
            Name = temp; Data = o;
        }
        public XObjectElement toXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            xData.Add(new XObjectElement("DataName", typeof(String), Name));
            XObjectElement x = new XObjectElement("Data", typeof(String));
            // Data must be non-null here. A DepthRadial is written as its int value with the int
            // type name so that Convert.ChangeType can parse it back.
            x.ValueType = Data.GetType().ToString();
            string value = Data.ToString();
            if(Data is DepthRadial)
            {
                x.ValueType = typeof(int).ToString();
                value = ((int)Data).ToString();
            }
            x.Value = value;
            xData.Add(x);
            return xData;
        }

        public void fromXML(XObjectElement xData, XDocumentWithMetadata xDoc)
        {
            Name = xData.Item("DataName", Name);
            XObjectElement x = xData.ObjectElement("Data");
            if (x != null)
            {
                this.Data = Convert.ChangeType(x.Value, Type.GetType(x.ValueType));
            }
            // Only an item named exactly "Datum Type" is turned from int back into DepthRadial, so
            // this text must match the name used in restoreDefault.
            if (Name == "Datum Type")
            { Data = (DepthRadial)Data; };
        }
    }
}
