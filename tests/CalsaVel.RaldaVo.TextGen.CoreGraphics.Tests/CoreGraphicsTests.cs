/*
 * Unit tests for the core graphics layer, each building a small value or image and checking one
 * computed result. They cover layout values converted between pixel, em and percent units, range
 * union, intersection and bounding, gradient evaluation with loops and steps, cloning of a ramp,
 * colour schemes and packed colours, change events on an editable point, and desaturation on small
 * filled images. The tests share no state, and each filter test owns its image through a using
 * block so the pixel memory is released when it ends.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo.TextGen.CoreGraphics;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.Layout;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using Xunit;
using PixelFormat = CalsaVel.RaldaVo.TextGen.CoreGraphics.PixelFormat;

namespace CoreGraphicsTests
{
    public class LayoutTests
    {
        [Fact]
        public void PercentWithPixelOffsetResolvesToPixels()
        {
            var v = new LayoutValue { _valuestring = "50%", _offset = "10px" };
            // 50% of the 400 dimension is 200, plus the 10px offset gives 210 pixels; with an em
            // of 20 pixels the same length is 210 / 20 = 10.5 em.
            Assert.Equal(210.0, v.GetValue(LayoutValue.UnitType.Pixel, 20, 400), 9);
            Assert.Equal(10.5, v.GetValue(LayoutValue.UnitType.Em, 20, 400), 9);
        }

        [Fact]
        public void PixelToPercentOfZeroDimensionThrows()
        {
            var v = new LayoutValue(5, LayoutValue.UnitType.Pixel);
            // A percent is relative to the dimension argument, so with a dimension of zero the
            // conversion is expected to throw instead of returning a number.
            Assert.Throws<DivideByZeroException>(() => v.GetValue(LayoutValue.UnitType.Percent, 20, 0));
        }
    }

    public class RangeTests
    {
        [Fact]
        public void UnionAndIntersect()
        {
            // A negative length extends left of the start: Range(10, -4) covers 6..10 and
            // Range(12, 3) covers 12..15, so the union 6..15 has start 6 and length 9.
            var u = Range.Union(new Range(10, -4), new Range(12, 3));
            Assert.True(u.Equals(new Range(6, 9), Range.Epsilon));
            // disjoint: zero length at the nearer bound of the second range
            var i = Range.Intersect(new Range(12, 3), new Range(0, 10));
            Assert.True(i.Equals(new Range(10, 0), Range.Epsilon));
        }

        [Fact]
        public void BoundWithLengthCapKeepsLength()
        {
            // Range(8, 6) covers 8..14; bounded to 0..10 with a length cap of 5, the start moves
            // back to 5 so the result 5..10 keeps the full length 5 instead of shrinking to 8..10.
            var r = new Range(8, 6).GetBoundAndPositiveRange(0, 10, 5);
            Assert.True(r.Equals(new Range(5, 5), Range.Epsilon));
        }
    }

    public class EvaluatorTests
    {
        [Fact]
        public void GradientLoopsAndSteps()
        {
            // Keys 0 → 0 and 1 → 10 make a straight ramp, so 0.25 evaluates to 2.5.
            var g = new GradientEvaluator();
            g.AddValue(0, 0);
            g.AddValue(1, 10);
            Assert.Equal(2.5, g.Evaluate(0.25), 9);
            // With two loops the ramp runs twice over 0..1, so 0.75 is halfway through the second
            // pass and gives 5.
            g.Loops = 2;
            Assert.Equal(5.0, g.Evaluate(0.75), 9);
            g.Loops = 1;
            // Four steps quantize the output: 0.3 falls in the step that starts at 0.25 and yields
            // 2.5, not 3.
            g.Steps = 4;
            Assert.Equal(2.5, g.Evaluate(0.3), 9);
        }

        [Fact]
        public void CloneGoesThroughXmlAndKeepsSettings()
        {
            var ramp = new LinearRamp(10) { InitialValue = 0, Loops = 2 };
            // The copy must be a new object that still carries Target from the constructor and
            // Loops from the initializer.
            var copy = (LinearRamp)ramp.Clone();
            Assert.NotSame(ramp, copy);
            Assert.Equal(10, copy.Target);
            Assert.Equal(2, copy.Loops);
        }
    }

    public class ColorTests
    {
        [Fact]
        public void ComplementarySchemeKeepsPrimaryAndAddsOpposite()
        {
            var scheme = new ColorScheme { PrimaryColor = XmlColorFloat.FromArgb(1f, 1f, 0f, 0f) };
            XmlColorFloat[][] rows = scheme.Scheme;
            // The scheme is two rows of four colours: row 0 starts with the primary unchanged, row
            // 1 with its complement.
            Assert.Equal(2, rows.Length);
            Assert.Equal(4, rows[0].Length);
            Assert.Equal(1f, rows[0][0].Red, 2);
            Assert.Equal(0f, rows[0][0].Green, 2);
            Assert.Equal(0f, rows[0][0].Blue, 2);
            // opposite hue: little red, green and blue both present
            Assert.True(rows[1][0].Red < 0.1f && rows[1][0].Green > 0.3f && rows[1][0].Blue > 0.3f);
            // lower value steps are darker
            Assert.True(rows[0][3].Red < rows[0][0].Red);
        }

        [Fact]
        public void PackedColorClampsChannels()
        {
            // Channels outside 0..255 are clamped: 300 becomes alpha 255 and -5 becomes red 0,
            // while 128 passes through unchanged.
            var c = ARGBPACKED.FromArgb(300, -5, 128, 255);
            Assert.Equal(255, c.a);
            Assert.Equal(0, c.r);
            Assert.Equal(128, c.g);
        }

        [Fact]
        public void EditablePointRaisesChangedOnlyOnChange()
        {
            var p = new EditablePoint(1, 2);
            int changed = 0;
            p.Changed += () => changed++;
            // Setting X to its current value 1 raises nothing; only the Y change from 2 to 3
            // fires, so the handler runs once.
            p.X = 1;
            p.Y = 3;
            Assert.Equal(1, changed);
            Assert.Equal(3, p.PointD.Y);
        }
    }

    public class FilterTests
    {
        [Fact]
        public void DesaturateGreysThroughNativeRenderer()
        {
            using (var image = ImageManager.Instance.GetFilledImageLock(2, 2, PixelFormat.PArgb32bpp, Color.FromArgb(255, 200, 100, 50)))
            {
                ImageLock result = new Desaturate().Process(image, 1.0);
                // Desaturate works in place and hands back the same lock.
                Assert.Same(image, result);
                byte[] px = new byte[4];
                // Scan0 + Stride + 4 is the pixel at x = 1, y = 1; its three colour bytes become
                // the same grey while alpha stays 255.
                Marshal.Copy(result.Scan0 + result.Stride + 4, px, 0, 4);
                Assert.Equal(new byte[] { 124, 124, 124, 255 }, px);
            }
        }

        [Fact]
        public void LumaMaskOnReadOnlyImageLeavesSourceAndWritesAlpha()
        {
            using (var owned = ImageManager.Instance.GetFilledImageLock(1, 1, PixelFormat.PArgb32bpp, Color.FromArgb(255, 200, 100, 50)))
            {
                // A second lock over the owned memory with ImageLockType.Locked, which the filter
                // must not write into.
                var locked = new ImageLock(owned.Scan0, owned.Stride, 1, 1, PixelFormat.PArgb32bpp, ImageLockType.Locked);
                ImageLock mask = new Desaturate(true).Process(locked, 1.0);
                // For a locked input the luma-mask variant returns a new image, so the source red
                // byte at offset 2 keeps 200 while the mask carries the grey value in its alpha
                // byte.
                Assert.NotSame(locked, mask);
                Assert.Equal(200, Marshal.ReadByte(owned.Scan0, 2));
                Assert.Equal(124, Marshal.ReadByte(mask.Scan0, 3));
                // The mask is a separate allocation and needs its own Dispose; the using block
                // frees only the original.
                mask.Dispose();
            }
        }
    }
}
