/*
 * Holds an integer index and a System.Drawing image as one mutable pair, set by the constructor
 * and changeable afterward.
 */
using System;
using System.Drawing;

namespace CalsaVel.Vegas.Slideshow {
    class ProgressState {
        public ProgressState (Int32 index, Image image) {
            Index = index;
            Image = image;
        }

        public Int32 Index { get; set; }
        public Image Image { get; set; }
    }
}
