/*
 * Carries the name of a changed property as event data, set once when constructed and read-only
 * afterward.
 */
using System;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    public class PropertyChangedEventArgs : EventArgs
    {
        private string propertyName;
        public string PropertyName { get { return propertyName; } }

        public PropertyChangedEventArgs(string propertyName)
        {
            // Stored as given, with no null or empty check.
            this.propertyName = propertyName;
        }
    }
}
