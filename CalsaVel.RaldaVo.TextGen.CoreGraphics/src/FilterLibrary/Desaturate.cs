/*
 * Wraps a native desaturation routine as a filter that works in place on a locked image buffer.
 * The constructor hooks the handler into the base filter's in-place callback, and GenerateLumaMask
 * is handed to the native call as its mask flag on each run.
 */
using System;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	public class Desaturate : StandardFilter
	{
		[DllImport("CoreGraphics.Native.dll", EntryPoint = "Desaturate")]
		private static extern bool DesaturateNative(IntPtr ptrDst, int cbScanDst, int cbPixel, int width, int height, bool convertToMask);

		public Desaturate()
			: base()
		{
			this.InplaceProcessCore += new StandardFilter.InplaceProcessCallback(Desaturate_InplaceProcessCore);
			this.FloatProcessingCapable = true;
		}

		public Desaturate(bool lumaMask)
			: this()
		{
			this.GenerateLumaMask = lumaMask;
		}

		bool lumaMask;
		public bool GenerateLumaMask {
			get { return lumaMask; }
			set { lumaMask = value; }
		}

		public override string ToString()
		{
			return ResManager.GetDisplayString(typeof(Desaturate), "_Desaturate");
		}

		private void Desaturate_InplaceProcessCore(ImageLock image, double pixelAspect)
		{
			// Passes the buffer start, row stride and bytes per pixel so the native code can walk
			// rows by stride; pixelAspect is not used.
			DesaturateNative(image.Scan0, image.Stride, image.BytesPerPixel, image.Width, image.Height, this.lumaMask);
		}
	}
}
