/*
 * Lets a PointD be created from a string through a TypeConverter. Also wraps a PointD in a mutable
 * class whose X and Y setters raise Changed only when the value really differs. X and Y are
 * serialized as XML attributes "x" and "y", while the wrapped PointD is excluded from
 * serialization.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    public class PointDConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The string is only stored in _pointstring on a new PointD, and any parsing is left
            // to PointD.
            if (value is string)
                return new PointD(){_pointstring = (string)value};
            return base.ConvertFrom(context, culture, value);
        }
    }

	// Care - This is not a value type, it is a class
	public class EditablePoint
    {
        public delegate void ChangeHandler();
        public event ChangeHandler Changed;
       
		public EditablePoint(PointD pt)
		{
            this.pt = pt;
		}

        public EditablePoint(double x, double y)
        {
            pt.X = x;
            pt.Y = y;
        }

        public EditablePoint()
        {
            pt.X = 0.0;
            pt.Y = 0.0;
        }
       
        [XmlAttribute("x")]
        [NumberAttribute(-10.0, 10.0, 0.0)]
        [DisplayAttribute("_X", 0)] 
        public double X
        {
            get { return pt.X; }
            set 
            { 
              // Assigning an equal value raises nothing. Because NaN != NaN, setting NaN raises
              // Changed on every assignment.
              if (pt.X != value)
              {
                pt.X = value; 

                if (Changed != null)
                  Changed();
              }
            }
        }
        
		[XmlAttribute("y")]
        [NumberAttribute(-10.0, 10.0, 0.0)]
        [DisplayAttribute("_Y", 1)] 
        public double Y
        {
            get { return pt.Y; }
            set 
            { 
              // This follows the same rule as X: only a real change raises Changed.
              if (pt.Y != value)
              {
                pt.Y = value; 

                if (Changed != null)
                  Changed(); 
              }    
            }
        }
        
		[XmlIgnore]
		public PointD PointD
		{
			get { return pt; }
			// Replacing the whole point raises no Changed event, even when X or Y differ.
			set { pt = value; }
		}
		
		private PointD pt;
    }
}
