using System.ComponentModel;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// A point of two doubles (a value type). _pointstring keeps the text a PointDConverter read it from.
    /// </summary>
    [TypeConverter(typeof(CalsaVel.RaldaVo.TextGen.CoreGraphics.PointDConverter))]
    public struct PointD
    {
        public double X;
        public double Y;

        [XmlIgnore]
        public string _pointstring;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
            _pointstring = null;
        }
    }
}
