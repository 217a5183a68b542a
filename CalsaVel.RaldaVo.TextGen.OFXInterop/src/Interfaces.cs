/*
 * Declares the COM-visible interfaces and structs through which native code reaches the text
 * generator. One factory interface creates filter objects by filter name and optional preset
 * index, and reports preset counts and descriptions. Another takes a pointer on Load and has a
 * matching Unload. ISimpleTextFilter takes text, style, parameters and collections and reports
 * measured text size. Two execute interfaces process pixel data, one from raw memory pointers and
 * one from OpenCL memory handles after SetContext has supplied the OpenCL platform, context,
 * device, queue and program pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.TextGen.OFXInterop
{
	/// <summary>
	/// With InterfaceIsIUnknown, the methods are bound by their position in the vtable after the
	/// IUnknown methods, so the order of members in each interface must match the native
	/// declaration exactly.
	/// </summary>
	[ComVisible(true)]
	[Guid("53AA5EC6-F60B-4595-8BC5-CA3775B44CD7")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFilterFactory
	{
		/// <summary>
		/// Strings cross the boundary as null-terminated UTF-16 pointers because of the LPWStr
		/// marshaling.
		/// </summary>
		IFilterObject CreateFilter([MarshalAs(UnmanagedType.LPWStr)] String filter);

		IFilterObject CreateFilterEx([MarshalAs(UnmanagedType.LPWStr)] String filter, int preset);

		int PresetCount([MarshalAs(UnmanagedType.LPWStr)] String filter);

		[return: MarshalAs(UnmanagedType.LPWStr)]
		String PresetDescription([MarshalAs(UnmanagedType.LPWStr)] String filter, int index);
	}

	[ComVisible(true)]
	[Guid("F569A52C-20FD-4157-B104-832B607120F6")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFilterFactoryEx
	{
		void Load(IntPtr pOpenCLCompileProgram);
		void Unload();
	}

	/// <summary>
	/// Sequential layout gives four consecutive doubles, so native code can read it as a plain RGBA
	/// array of doubles.
	/// </summary>
	[ComVisible(true)]
	[Guid("0ED0BACB-4D48-4df4-826F-D018F256DEEA")]
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct ColorD
	{
		public double R;
		public double G;
		public double B;
		public double A;
	}

	/// <summary>
	/// Sequential layout means the native side depends on this exact field order, so fields must
	/// not be reordered, inserted or removed without changing the native struct to match.
	/// </summary>
	[ComVisible(true)]
	[Guid("AB76D965-D78A-47c5-98FA-4D008A3EA4DF")]
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct TextParameters
	{
		public ColorD TextColor;
		public ColorD BackgroundColor;
		public double Scale;
		public double OutlineWidth;
		public ColorD OutlineColor;

		public double LocationX;
		public double LocationY;
		public double LocationSizeX;
		public double LocationSizeY;

		public double Tracking;
		public double LineSpacing;

		public int RenderWidth;
		public int RenderHeight;

		/// <summary>
		/// This is a plain int, so it always marshals as four bytes.
		/// </summary>
		public int ShadowEnabled;
		public double ShadowBlur;
		public ColorD ShadowColor;
		public double ShadowOffsetX;
		public double ShadowOffsetY;

		/// <summary>
		/// With default struct marshaling, a bool field is passed as a four-byte Win32 BOOL, not as
		/// a single byte.
		/// </summary>
		public bool FitBackgroundColor;
	}

	[ComVisible(true)]
	[Guid("7D04E902-4507-4cbf-B155-82B68E93E1F4")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISimpleTextFilter
	{
		void setText([MarshalAs(UnmanagedType.LPWStr)] String text);

		void setStyle([MarshalAs(UnmanagedType.LPWStr)] String font, double size);

		void setTextRtf([MarshalAs(UnmanagedType.LPWStr)] String text);

        void setParameters(TextParameters parameters);

		void applyCollection([MarshalAs(UnmanagedType.LPWStr)] String collection);

		/// <summary>
		/// The four ref doubles are written by the implementation, so callers must pass variables
		/// that can receive the results.
		/// </summary>
		void getTextSize(int render_width, int render_height, double render_aspect,
						 ref double width, ref double height, ref double width10, ref double height10);

		int getNumberOfCollections();

		/// <summary>
		/// Both strings are returned through out parameters as LPWStr values, and the interop layer
		/// allocates them.
		/// </summary>
		void getCollectionName(int index, [MarshalAs(UnmanagedType.LPWStr)] out String name, [MarshalAs(UnmanagedType.LPWStr)] out String id);
	}

	[ComVisible(true)]
	[Guid("AB703495-7276-4902-B706-73C8DA819CAF")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFilterFloatFormatExecute
	{
		/// <summary>
		/// Each image is passed as a raw pointer paired with an int; the pointed-to memory must
		/// stay valid for the whole call.
		/// </summary>
		void FloatFormatExecute( IntPtr /* void* */ scanDst, int cbScanDst,
								 IntPtr /* void* */ scanSrc, int cbScanSrc,
								 int width, int height, double pixelAspect,
								 double progress);
	}

	[ComVisible(true)]
	[Guid("9AD21E11-2FEC-49c6-B77A-13242A87A2A0")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFilterOpenCLFormatExecute
	{
		void SetContext( IntPtr /*cl_platform_id*/ clPlatform, IntPtr /* cl_context */ clContext, 
						 IntPtr /* cl_device_id */ clDeviceID, IntPtr /* cl_command_queue */ clCommandQueue,
						 IntPtr /* cl_program* */ pCompileProgram );

		void OpenCLFormatExecute( IntPtr /* cl_mem */ scanDst,
								  IntPtr /* cl_mem */ scanSrc,
								  int width, int height, double pixelAspect, double progress);
	}
}
