using System;

namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// Names a property or enum value for the editor: the display-string key and its order.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DisplayAttribute : Attribute
    {
        public DisplayAttribute(string key, int order)
        {
            Key = key;
            Order = order;
        }

        public string Key { get; private set; }
        public int Order { get; private set; }
        public string Category { get; set; }
        public string Tags { get; set; }
        public bool GenerateEditor { get; set; } = true;
    }

    /// <summary>
    /// Range, default and display scaling of a numeric property: shown value = value * DisplayScaler + DisplayOffset.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class NumberAttribute : Attribute
    {
        public enum NumericCategory
        {
            None,
            Position,
            Angle
        }

        public NumberAttribute(double min, double max, double defaultValue)
        {
            Min = min;
            Max = max;
            Default = defaultValue;
        }

        public NumberAttribute(double min, double max, double defaultValue, double displayOffset, double displayScaler)
            : this(min, max, defaultValue)
        {
            DisplayOffset = displayOffset;
            DisplayScaler = displayScaler;
        }

        public NumberAttribute(double min, double max, double defaultValue, double displayOffset, double displayScaler, NumericCategory category)
            : this(min, max, defaultValue, displayOffset, displayScaler)
        {
            Category = category;
        }

        public double Min { get; private set; }
        public double Max { get; private set; }
        public double Default { get; private set; }
        public double DisplayOffset { get; set; }
        public double DisplayScaler { get; set; } = 1.0;
        public double Quantum { get; set; }
        public int DecimalDigits { get; set; } = 2;
        public NumericCategory Category { get; private set; }
    }

    /// <summary>
    /// Marks a property whose change replaces sibling properties, so the editor rebuilds them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PeerModifierAttribute : Attribute
    {
    }
}
