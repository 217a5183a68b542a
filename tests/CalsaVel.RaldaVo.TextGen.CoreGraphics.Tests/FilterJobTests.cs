/*
 * Tests for single filters and shapes run on small filled images, checked by reading raw bytes
 * back. Filled takes an image from the shared ImageManager, Blue reads the first byte of a 4-byte
 * pixel, and Blotch paints opaque black pixels along row 1 so a filter has structure to act on.
 * Vignette, masks, fill light, HSL adjustment and opacity are checked by comparing bytes at the
 * centre and corners, and the clone test compares a filter with its copy pixel by pixel.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo.TextGen.CoreGraphics;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary;
using Xunit;
using PixelFormat = CalsaVel.RaldaVo.TextGen.CoreGraphics.PixelFormat;

namespace CoreGraphicsTests
{
    public class FilterJobTests
    {
        private static ImageLock Filled(int w, int h, Color c, PixelFormat format = PixelFormat.PArgb32bpp)
        {
            return ImageManager.Instance.GetFilledImageLock(w, h, format, c);
        }

        private static byte Blue(ImageLock image, int x, int y)
        {
            // y * Stride + x * 4 addresses a 4-byte pixel, so this helper fits the 32-bit format
            // only; the float test below computes 16-byte offsets itself.
            return Marshal.ReadByte(image.Scan0, y * image.Stride + x * 4);
        }

        [Fact]
        public void VignetteDarkensEdgesAndKeepsCentre()
        {
            var v = new Vignette { ExteriorEffectType = Vignette.EffectType.Black };
            using (var image = Filled(40, 20, Color.White))
            {
                ImageLock result = v.Process(image, 1.0);
                // (20, 10) is the centre of the 40 × 20 image and stays white, while the corner
                // falls below 40.
                Assert.Equal(255, Blue(result, 20, 10));
                Assert.True(Blue(result, 0, 0) < 40);
            }
            // At half strength the corner is only partly darkened, expected between 110 and 180.
            v.Strength = 0.5;
            using (var image = Filled(40, 20, Color.White))
            {
                byte corner = Blue(v.Process(image, 1.0), 0, 0);
                Assert.InRange(corner, 110, 180);
            }
        }

        [Fact]
        public void DisabledVignetteLeavesImage()
        {
            using (var image = Filled(8, 8, Color.White))
                Assert.Equal(255, Blue(new Vignette(false) { ExteriorEffectType = Vignette.EffectType.Black }.Process(image, 1.0), 0, 0));
        }

        [Fact]
        public void SimpleMaskShowsEllipseMaskOnly()
        {
            // In MaskOnly mode the result shows the mask itself: 255 inside the ellipse at the
            // centre and 0 at the corner (2, 2).
            var mask = new SimpleMask(MaskDefinition.Type.Ellipse, SimpleMask.MaskMode.MaskOnly);
            using (var image = Filled(40, 40, Color.Red))
            {
                ImageLock result = mask.Process(image, 1.0);
                Assert.Equal(255, Blue(result, 20, 20));
                Assert.Equal(0, Blue(result, 2, 2));
                // Byte 3 of pixel (2, 2) is its alpha, still 255, so outside the ellipse the mask
                // is drawn opaque rather than made transparent.
                Assert.Equal(255, Marshal.ReadByte(result.Scan0, 2 * result.Stride + 2 * 4 + 3));
            }
        }

        [Fact]
        public void InvertedRectangleAlphaMaskOnFloatImage()
        {
            var mask = new RectangleMask { Inverted = true, AlphaMask = true };
            // PArgbFloat pixels are four floats, 16 bytes each, hence the x * 16 offsets below.
            using (var image = Filled(20, 20, Color.White, PixelFormat.PArgbFloat))
            {
                ImageLock result = mask.Process(image, 1.0);
                float[] centre = new float[4], corner = new float[4];
                // Inverted, the alpha mask clears alpha inside the rectangle at (10, 10) while
                // channel 0 keeps 1, and leaves alpha 1 at the corner.
                Marshal.Copy(result.Scan0 + 10 * result.Stride + 10 * 16, centre, 0, 4);
                Marshal.Copy(result.Scan0, corner, 0, 4);
                Assert.Equal(0f, centre[3], 3);
                Assert.Equal(1f, centre[0], 3);
                Assert.Equal(1f, corner[3], 3);
            }
        }

        [Fact]
        public void FillLightLiftsShadowsOnly()
        {
            var fill = new FillLight();
            using (var image = Filled(4, 4, Color.FromArgb(255, 64, 64, 64)))
                Assert.InRange(Blue(fill.Process(image, 1.0), 1, 1), 75, 95);
            using (var image = Filled(4, 4, Color.Black))
                Assert.Equal(0, Blue(fill.Process(image, 1.0), 1, 1));
        }

        [Fact]
        public void HslTintGreysAndOpacityScales()
        {
            using (var image = Filled(2, 2, Color.FromArgb(255, 200, 100, 50)))
            {
                // The default adjustment turns the pixel grey, so the blue and red bytes become
                // equal.
                ImageLock grey = new HslAdjust().Process(image, 1.0);
                byte b = Blue(grey, 0, 0);
                Assert.Equal(b, Marshal.ReadByte(grey.Scan0, 2));
                ImageLock half = new Opacity(0.5).Process(grey, 1.0);
                // Opacity 0.5 brings alpha 255 down to 128.
                Assert.Equal(128, Marshal.ReadByte(half.Scan0, 3));
            }
        }

        [Fact]
        public void HslRotateTurnsHueAndKeepsColour()
        {
            using (var image = Filled(2, 2, Color.FromArgb(255, 200, 100, 50)))
            {
                // Red 200 is the strongest channel; turning the hue by 120 degrees moves that
                // dominance to green, which must then exceed both blue and red.
                ImageLock result = new HslAdjust { Mode = HslAdjust.AdjustmentMode.Rotate, Rotation = 120 }.Process(image, 1.0);
                byte green = Marshal.ReadByte(result.Scan0, 1);
                Assert.True(green > Blue(result, 0, 0) && green > Marshal.ReadByte(result.Scan0, 2));
            }
        }

        [Fact]
        public void StarShapeBuildsClosedPath()
        {
            var star = new StarShape();
            // BaseNode is cast to PathNode to read the path text the star builds.
            string path = ((CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary.PathNode)star.BaseNode).SVGFormattedPath;
            Assert.StartsWith("M  0.5,0.000999", path);
            Assert.EndsWith("z ", path);
            // One comma per x,y pair, so ten commas mean ten vertices.
            Assert.Equal(10, path.Split(',').Length - 1);
        }

        [Fact]
        public void EffectItemCloneKeepsFilterSettings()
        {
            var v = new Vignette { Strength = 0.6 };
            // The copy comes from cloning the collection item, and its Filter is run against the
            // original vignette below.
            var copy = (EffectsCollectionItem)new EffectsCollectionItem(v, "v").Clone();
            Assert.Equal("v", copy.Description);
            using (var a = Filled(30, 20, Color.White))
            using (var b = Filled(30, 20, Color.White))
            {
                // Both images get the same pattern so any difference between the outputs comes
                // from the filters.
                Blotch(a);
                Blotch(b);
                ImageLock ra = v.Process(a, 1.0), rb = copy.Filter.Process(b, 1.0);
                for (int x = 0; x < 30; x += 3)
                    Assert.Equal(Blue(ra, x, 1), Blue(rb, x, 1));
                // The vignette must change row 1 between x = 0 and x = 20, so matching bytes are
                // not just a uniform image.
                Assert.NotEqual(Blue(ra, 0, 1), Blue(ra, 20, 1));
            }
        }

        private static void Blotch(ImageLock image)
        {
            // Pixels 0, 2, …, 28 of row 1 get 0xFF000000: alpha 255 with all colour bytes 0.
            for (int x = 0; x < 30; x += 2)
                Marshal.WriteInt32(image.Scan0, image.Stride + x * 4, unchecked((int)0xFF000000));
        }

        [Fact]
        public void CurveFollowsBezierControls()
        {
            var c = new Curve();
            // With these two keys the curve passes 0.5 at the midpoint, and an input of 2, past
            // the last key, gives 1.
            c.AddValue(0, new BezierValue(0, 0, 0));
            c.AddValue(1, new BezierValue(1, 1, 1));
            Assert.Equal(0.5, c.Evaluate(0.5), 9);
            Assert.Equal(1.0, c.Evaluate(2), 9);
        }
    }
}
