/*
 * Implements the host's preview device, which shows video on a chosen display through a native
 * renderer in Monitor3D.dll, with optional line-alternate or checkerboard multiview and
 * shader-based deinterlacing or level adjustment. The constructor renders an exit-hint overlay
 * once with WPF. LoadPreview then picks a display with FindDisplay, creates the native monitor,
 * sends it an init message holding video, window and shader settings, and waits up to five seconds
 * for the window to open. From then on, PreviewFrame pushes frames to the native monitor until
 * Unload drops it. The settings, the chosen display and the multiview capabilities are instance
 * state shared by the property, capability and load calls; the load, unload, state and capability
 * calls take lock(this).
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using System.Drawing;
using System.Windows.Forms;
using Size = System.Windows.Size;


using Rectangle = System.Drawing.Rectangle;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Message = CalsaVel.RaldaVo.Message;


namespace CalsaVel.Monitor3D
{
    //--------------------------------------------------------------------
    // Monitor3D
    //--------------------------------------------------------------------
    public class Monitor3D : IVideoDevice, IVideoPreviewDevice, IMultiviewDevice, IVideoDeviceProperties
    {
	    //
        // Constructors
        //
        public Monitor3D(IVideoDeviceCallback callback)
        {
            myCallback = callback;
            // myHostApp is null when the callback does not implement IHostApplication, and it is
            // passed to the native create call unchanged.
            myHostApp = callback as IHostApplication;
            // Render overlay to a bitmap. Where WPF is absent RenderOverlay cannot even be compiled,
            // which fails at this call; that too leaves no overlay.
            try
            {
                RenderOverlay();
            }
            catch (Exception)
            {
                myOverlayBitmap = null;
            }
        }


        /// <summary>
        /// Creates the native monitor for the chosen display and multiview mode, then initializes
        /// it and gives it the overlay. FindDisplay must have set myDisplayInfo first. A non-zero
        /// create result throws, whereas a failing Initialize returns false and leaves myMonitor
        /// set; LoadPreview then clears it through Unload.
        /// </summary>
        private bool CreateMonitor()
        {
            if (Monitor3D_Create(myMultiviewMode, myDisplayInfo.DeviceName, myHostApp, out myMonitor) != 0)
            {
                throw new ApplicationException("Failed to create 3D monitor.");
            }
            try
            {
                myMonitor.Initialize(myCallback);
            }
            catch 
            {
                return false;
            }

            // Create and set overlay buffer. With no overlay rendered (where WPF is absent) it is not called: that
            // method cannot even be compiled there.
            IVideoBuffer overlayBuffer = (myOverlayBitmap != null) ? CreateOverlayBuffer() : null;
            myMonitor.SetOverlaySources(overlayBuffer);

            return true;
        }

        //------------------------------------------------------------------------------
        // GetRezText
        //------------------------------------------------------------------------------        
        private string GetRezText(string name)
        {
            string txt;
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                using (Stream stream = assembly.GetManifestResourceStream(name))
                using (StreamReader srdr = new StreamReader(stream))
                {
                    txt = srdr.ReadToEnd();
                }
            }
            catch(Exception)
            {
                txt = null;
            }

            return txt;
        }

        //------------------------------------------------------------------------------
        // GetRezImageBuffer
        //------------------------------------------------------------------------------
        private IVideoBuffer GetRezImageBuffer(string rezName)
        {
            // Only 32-bit ARGB is accepted, because rows are copied byte for byte into an ARGB
            // buffer with no conversion.
            Bitmap bm = DeviceModule.GetRezBitmap(rezName);
            if(bm.PixelFormat != PixelFormat.Format32bppArgb)
            {
                throw new ApplicationException("bitmap unexpected pixel format");
            }
            int width = bm.Width;
            int height = bm.Height;
            // Locking exposes a raw pointer to the pixels and their stride, and the stride can be
            // negative for bottom-up bitmaps.
            BitmapData bmd = bm.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadWrite,bm.PixelFormat);


            IVideoInfo srcVI;
            ((ICreateVideoInfo)myCallback).CreateReadOnlyFromSettings((uint)FourCC.ARGB, width, height, 1.0, 1.0, InterlaceType.Progressive, out srcVI);
            
            IVideoBuffer videoBuffer;
            ((ICreateVideoBuffer)myCallback).CreateFromVideoInfo(srcVI, out videoBuffer);

            IntPtr pImage = bmd.Scan0;
            int srcStride = bmd.Stride;

            IntPtr pBuffer = videoBuffer.WritableImageBits();
            int dstStride = videoBuffer.RowBytes().ToInt32();
            // Each row copies the smaller of the two stride magnitudes, so neither row is overrun.
            // For example, a 100-pixel-wide image has a 400-byte source stride, and a 416-byte
            // buffer row receives 400 bytes.
            UIntPtr cb = new UIntPtr(Math.Min((uint)Math.Abs(srcStride),(uint)Math.Abs(dstStride)));
            for(int iRow = 0; iRow < height; iRow++)
            {
                CopyMemory(pBuffer, pImage, cb );
                // Both pointers advance by their signed stride, so a negative stride walks
                // backward through memory.
                pImage = new IntPtr(pImage.ToInt64()+srcStride);
                pBuffer = new IntPtr(pBuffer.ToInt64()+dstStride);
            }
            // The data size counts whole destination rows, padding included; 50 rows of 416 bytes
            // give 20800.
            videoBuffer.SetDataSize(new UIntPtr((uint)Math.Abs(height*dstStride)));
            videoBuffer.SetSampleCount(1);
            return videoBuffer;
        }

        //------------------------------------------------------------------------------
        // EventSignaler
        //------------------------------------------------------------------------------
        protected class EventSignaler : IMessenger
        {
            //------------------------------------------------------------------------------
            // constructor
            //------------------------------------------------------------------------------
            public EventSignaler(
                EventWaitHandle             handle
                )
            {
                // Resetting the event here means LoadPreview's wait sees only the reply to this
                // load, not a signal left over from an earlier load on the shared event.
                handle.Reset();
                myHandle = handle;
            }

            //------------------------------------------------------------------------------
            // methods
            //------------------------------------------------------------------------------
            // IMessenger
            public void CreateMessage(uint what, out IMessage msg)
            {
                msg = new Message(what);
            }

            public void PostMessage(IMessage msg)
            {
                // The message is stored before the event is set, so the waiting thread can read
                // ResultMessage once WaitOne returns.
                ResultMessage = msg;
                myHandle.Set();
            }

            //------------------------------------------------------------------------------
            // public members
            //------------------------------------------------------------------------------
            public IMessage             ResultMessage;
            //------------------------------------------------------------------------------
            // private members
            //------------------------------------------------------------------------------
            private readonly EventWaitHandle myHandle;

        }

        //
        // IVideoDevice methods
        //
        public void GetClassID(out System.Guid classID)
        {
		    classID			= new Guid("95836B47-01D2-4111-A1BA-7B587E2C28A2");
        }

        public void GetCapabilities(out DeviceCapabilities caps)
        {
		    caps = DeviceCapabilities.LoadAtRealtimePriority | DeviceCapabilities.ExclusiveMode;
        }

        public void GetDescription(out string description)
        {
            // The title comes from the localized resources, so DeviceModule.SetCallback must have
            // run before this.
            description = DeviceModule.LRZ("Monitor3DTitle");
        }

        public int IsAvailable()
        {
            // Returns 0 unconditionally, whether or not a display or the native library is
            // present.
            return 0;
        }

        public void IsLoaded(out DeviceMode mode)
        {
            lock (this)
            {
                mode = myDeviceMode;
            }
        }

        public void Unload()
        {
            lock (this)
            {
                // The mode is marked unloaded before hiding, so IsLoaded reflects it at once. Hide
                // errors are swallowed, so the monitor reference is dropped in every case, which
                // is why LoadPreview's failure paths can call Unload.
                myDeviceMode = DeviceMode.Unloaded;
                if (myMonitor != null)
                {
                    try
                    {
                        myMonitor.Hide(null);
                    }
                    catch
                    {
                    }
                    myMonitor = null;
                }
            }
        }

        public void GetDeckControl(out IDeckControl deckControl)
        {
            deckControl = null;
        }

        //
        // IMultiviewDevice methods
        //
        public void GetMultiviewCapabilities(DeviceMode deviceMode, out MultiviewModes mvModes)
        {
            // Only preview mode has multiview choices; every other mode reports Normal alone.
            if (deviceMode == DeviceMode.Preview)
            {
                lock (this)
                {
                    // Capabilities are queried for the chosen display, finding one first when none
                    // was chosen yet.
                    if (myDisplayInfo != null || FindDisplay() == true)
                    {
                        // The result is cached in myMultiviewCapabilities, which SetMultiviewMode
                        // checks against. When no display is found, the previous cached value is
                        // returned; before any query, that is the enum's default value.
                        Monitor3D_GetMVCaps(myDisplayInfo.DeviceName, out myMultiviewCapabilities);
                    }
                    mvModes = myMultiviewCapabilities;
                }
            }
            else
            {
                mvModes = MultiviewModes.Normal;
            }
        }

        public void GetMultiviewMode(DeviceMode deviceMode, out MultiviewModes mvMode)
        {
            // Returns the stored mode for every device mode, not just preview.
            mvMode = myMultiviewMode;
        }

        public void SetMultiviewMode(DeviceMode deviceMode, MultiviewModes mvMode)
        {
            if (deviceMode != DeviceMode.Preview)
            {
                throw new ApplicationException("unexpected device mode");
            }
            // A mode with any bit outside the last queried capabilities is rejected, so
            // GetMultiviewCapabilities should run first. A mode with no bits set always passes.
            if (mvMode != (mvMode & myMultiviewCapabilities))
            {
                throw new ApplicationException("invalid multiview mode");
            }
            myMultiviewMode = mvMode;
        }

        //
        // IVideoPreviewDevice methods
        //
        public void LoadPreview(IVideoInfo videoInfo, IEditVideoInfo pDeviceVideoInfo)
        {
            // replyCB is declared outside the lock so that the wait and the reply check can run
            // after the lock is released, leaving other locked calls free to proceed while the
            // window opens.
            EventSignaler replyCB = null;
            lock (this)
            {
                // SetProperties replaces the settings but never sets them to null. A null video
                // info is rejected before any state changes.
                if (mySettings == null) throw new ApplicationException();
                if (videoInfo == null) throw new ApplicationException();

                // Create locals
                IMessage initMsg = new Message((uint)DeviceMode.Preview);

                // Save video info
                myVideoInfo = videoInfo;

                // Set video params
                initMsg.AddInt32("VideoWidth", myVideoInfo.Width());
                initMsg.AddInt32("VideoHeight", myVideoInfo.Height());
                initMsg.AddFloat("VideoPAR", (float)myVideoInfo.PixelAspectRatio());
                initMsg.AddDouble("VideoFrameRate", myVideoInfo.FrameRate());

                // The display is chosen again on every load, so a DisplayID changed through
                // SetProperties takes effect here, and the chosen name is written back to the
                // settings. This call also sets IsSingleDisplay, which becomes the ActivateWindow
                // flag below.
                if (FindDisplay() == false)
                {
                    throw new ApplicationException("Failed to find secondary display.");
                }

                // A failed Initialize leaves a created monitor behind, and Unload hides and drops
                // it before the exception is thrown.
                if (CreateMonitor() == false)
                {
                    Unload();
                    throw new ApplicationException("Failed to create Monitor3D.");
                }

                // Set window params
                Rectangle devRect = myDisplayInfo.DesktopBounds;
                // Screen.GetBounds returns the bounds of the screen that contains devRect. The
                // window size therefore comes from the managed screen, while its position comes
                // from the device's own settings.
                Rectangle wndRect = Screen.GetBounds(devRect);

                initMsg.AddInt32("WindowLeft", devRect.Left);
                initMsg.AddInt32("WindowTop", devRect.Top);
                initMsg.AddInt32("WindowWidth", wndRect.Width);
                initMsg.AddInt32("WindowHeight", wndRect.Height);

                // Set shader params
                initMsg.AddBool("ActivateWindow", IsSingleDisplay);
                initMsg.AddBool("ScaleToFit", mySettings.ScaleToFit);

                // Deinterlacing is forced off for progressive video, so both the flag sent and the
                // shader chosen below match the source. For example, EnableDeinterlace true with
                // Progressive input sends false.
                bool enableDeinterlace = mySettings.EnableDeinterlace;
                if (enableDeinterlace && myVideoInfo.Interlace() == InterlaceType.Progressive)
                {
                    enableDeinterlace = false;
                }
                initMsg.AddBool("EnableDeinterlace", enableDeinterlace);
                initMsg.AddBool("AdjustLevels", mySettings.AdjustLevels);
                initMsg.AddBool("EnableVSync", mySettings.EnableVSync);
                initMsg.AddBool("EnableHostGLSharing", mySettings.EnableHostGLSharing);

                // Set multiview params
                initMsg.AddInt32("MultiviewMode", (int)myMultiviewMode);
                initMsg.AddUInt32("LatencyBias", mySettings.LatencyBias);
                // myBias keeps the value sent here, so GetLatencyStats reports this load's bias
                // even if the settings change later.
                myBias = mySettings.LatencyBias;


                // Set shaders
                string vtxSrc = null;
                string pixSrc = null;

                // Shaders are chosen in a fixed order of priority: the multiview modes first, then
                // deinterlacing, then level adjustment. If none applies, both sources stay null.
                // Only one pair is loaded, so checkerboard with deinterlacing enabled, for
                // example, uses the checkerboard shaders.
                if (MultiviewModes.Even == myMultiviewMode)
                {
                    vtxSrc = GetRezText("CalsaVel.Monitor3D.LineAlternateVertexShader.glsl");
                    pixSrc = GetRezText("CalsaVel.Monitor3D.LineAlternateFragmentShader.glsl");
                }
                else if (MultiviewModes.Checkerboard == myMultiviewMode)
                {
                    vtxSrc = GetRezText("CalsaVel.Monitor3D.CheckerboardVertexShader.glsl");
                    pixSrc = GetRezText("CalsaVel.Monitor3D.CheckerboardFragmentShader.glsl");
                }
                else if (enableDeinterlace)
                {
                    vtxSrc = GetRezText("CalsaVel.Monitor3D.DeinterlaceVertexShader.glsl");
                    pixSrc = GetRezText("CalsaVel.Monitor3D.DeinterlaceFragmentShader.glsl");
                }
                else if (mySettings.AdjustLevels)
                {
                    vtxSrc = GetRezText("CalsaVel.Monitor3D.AdjustLevelsVertexShader.glsl");
                    pixSrc = GetRezText("CalsaVel.Monitor3D.AdjustLevelsFragmentShader.glsl");
                }
                myMonitor.SetShaderSources(vtxSrc, pixSrc);

                // Open window
                replyCB = new EventSignaler(myShowEvent);
                // Show replies asynchronously through replyCB, whose constructor has just reset
                // the shared event.
                myMonitor.Show(initMsg, replyCB);

                pDeviceVideoInfo.InitFromVideoInfo(videoInfo);

                // The mode is marked Preview before the window confirms; the failure paths below
                // reset it through Unload.
                myDeviceMode = DeviceMode.Preview;
            }

            // Waits outside the lock for at most 5000 ms for PostMessage to signal. On timeout the
            // monitor is torn down.
            if (myShowEvent.WaitOne(5000) == false)
            {
                Unload();
                throw new ApplicationException("Operation timed out.");
            }

            // A reply carrying a non-null message counts as failure; LoadPreview returns normally
            // only when the signal arrives with a null message.
            if (replyCB != null && replyCB.ResultMessage != null)
            {
                Unload();
                throw new ApplicationException("Failed to load device.");
            }
        }

        public void GetPreviewCapabilities(out PreviewCapabilities pCaps)
        {
            pCaps = PreviewCapabilities.Playback | PreviewCapabilities.PreviewFrame;
        }

        /// <summary>
        /// Converts the bias from frames to 100-ns ticks and counts one extra frame: bias 2 at 25
        /// fps gives (2+1) * 400000 = 1200000 ticks. With no video info, a non-positive frame rate
        /// or a zero bias, it reports 0.
        /// </summary>
        public void GetLatencyStats(out long bias, out uint safePreroll)
        {
            long ticks = 0;
            if (myVideoInfo != null && 0 < myVideoInfo.FrameRate() && 0 < myBias)
            {
                ticks = (long)(( myBias+1 ) * (10.0E6 / myVideoInfo.FrameRate()));
            }
            bias = ticks;
            safePreroll = 0;
        }

        public void PreviewFrame(IMediaBuffer mediaBuffer, OutputFrameFlags flags)
        {
            // After Unload there is no monitor and the frame is dropped.
            if (myMonitor != null)
            {
                myMonitor.PushFrame(mediaBuffer, flags);
            }
            // Buffers that arrive as COM objects are released here whether or not they were
            // pushed; managed buffers are left alone.
            if (Marshal.IsComObject(mediaBuffer))
            {
                Marshal.ReleaseComObject(mediaBuffer);
            }
        }

        public void SetDiscontinuity()
        {
            return;
        }

        //
        // IVideoDeviceProperties
        //
        public void GetProperties(DeviceModeFlags modeMask, out ISettings settings)
        {
            // A request is served only when its mask includes Preview; any other bits in the mask
            // are ignored.
            if (((int)modeMask & (int)DeviceModeFlags.Preview) != (int)DeviceModeFlags.Preview)
            {
                throw new ApplicationException("Device mode not supported.");
            }
            settings = mySettings.Clone();
        }

        public void SetProperties(DeviceModeFlags modeMask, ISettings settings)
        {
            if (((int)modeMask & (int)DeviceModeFlags.Preview) != (int)DeviceModeFlags.Preview)
            {
                throw new ApplicationException("Device mode not supported.");
            }

            Monitor3DSettings oldSettings = mySettings;

            // Anything that is not a Monitor3DSettings, null included, resets the settings to
            // their defaults.
            mySettings = settings as Monitor3DSettings;
            if (mySettings == null)
            {
                mySettings = new Monitor3DSettings();
            }

            // A changed DisplayID clears the chosen display, so the next capability query or load
            // searches again. mySettings is never null, so oldSettings can always be read.
            if (oldSettings.DisplayID != mySettings.DisplayID)
            {
                myDisplayInfo = null;
            }
        }

        public int GetPropertyPages(DeviceMode mode, IObjectList pageList)
        {
            if(mode != DeviceMode.Preview)
            {
                // Non-preview modes add no page and return 1; preview adds one page and returns 0.
                return 1;
            }
            pageList.AddObject(new PropertyPage(myCallback));
            return 0;
        }


		//
        // Private members
        //
        private DeviceMode              myDeviceMode = DeviceMode.Unloaded;
        /// <summary>
        /// This event is shared by every load, and each EventSignaler resets it before Show.
        /// </summary>
        private ManualResetEvent        myShowEvent    = new ManualResetEvent(false);
        private Monitor3DSettings       mySettings     = new Monitor3DSettings();
        private IVideoDeviceCallback    myCallback;
        private IHostApplication        myHostApp;
        private IMonitor3D              myMonitor;
        private uint                    myBias;

        private MultiviewModes          myMultiviewCapabilities;
        private MultiviewModes          myMultiviewMode;
        private IVideoInfo              myVideoInfo;
        private DisplayDeviceInfo       myDisplayInfo;
        /// <summary>
        /// Starts as true and is recomputed by every FindDisplay call.
        /// </summary>
        private bool                    IsSingleDisplay = true;
        // A RenderTargetBitmap, held as object so the class loads where WPF is absent.
        private object                  myOverlayBitmap;

        //
        //  Private methods
        //
        private bool FindDisplay()
        {
            // Picks the preview display: the attached, non-mirroring device whose name matches
            // DisplayID; failing that, the first non-primary such device; failing that, the first
            // primary one. It returns false only when no attached, non-mirroring device exists,
            // and in that case myDisplayInfo stays null, because it is cleared here first.
            string displayName = mySettings.DisplayID;
            myDisplayInfo = null;

            DisplayDeviceInfo primaryDisplay = null;
            DisplayDeviceInfo secondaryDisplay = null;

            DisplayDevices displayDevices = new DisplayDevices();
            foreach (DisplayDeviceInfo currentDevice in displayDevices)
            {
                if( false == currentDevice.AttachedToDesktop )
                {
                    continue;
                }
                if( currentDevice.MirroringDriver)
                {
                    continue;
                }
                // The first match wins. An empty DisplayID never matches and goes straight to the
                // fallbacks.
                if ( myDisplayInfo == null &&
                    !String.IsNullOrEmpty(displayName) && 
                    displayName == currentDevice.DeviceName )
                {
                    myDisplayInfo = currentDevice;
                }

                if( currentDevice.PrimaryDevice)
                {
                    if( primaryDisplay == null )
                    {
                        primaryDisplay = currentDevice;
                    }
                }
                else 
                {
                    if( secondaryDisplay == null )
                    {
                        secondaryDisplay = currentDevice;
                    }   
                }
            }

            // This is decided over every qualifying device, regardless of which display ends up
            // chosen.
            IsSingleDisplay = (secondaryDisplay == null);

            if (myDisplayInfo == null)
            {
                myDisplayInfo = secondaryDisplay;
                if (myDisplayInfo == null)
                {
                    myDisplayInfo = primaryDisplay;
                    if( myDisplayInfo == null )
                    {
                        return  false;
                    }
                }                
            }
            if( displayName != myDisplayInfo.DeviceName )
            {
                // Writing the chosen name back makes later loads and capability queries pick the
                // same device directly.
                mySettings.DisplayID = myDisplayInfo.DeviceName;
            }

            return true;
        }

        //------------------------------------------------------------------------------
        // RenderOverlay
        //
        // WPF freeform rendering into bitmap.
        //------------------------------------------------------------------------------
        private void RenderOverlay()
        {
            // Builds centered, bold white text over a rounded, semi-transparent black bar, and
            // captures it in a frozen Pbgra32 bitmap at 96 DPI. Any failure leaves no overlay.
            try
            {
                // Compose overlay visual tree into a grid canvas.
                Grid grd = new Grid();
                TextBlock txt = new TextBlock()
                {
                    Text = DeviceModule.LRZ("ExitMessage"),
                    FontSize = 25,
                    FontWeight = FontWeights.Bold,
                    Foreground = Brushes.White,
                    Margin = new Thickness(24, 0, 24, 0),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    TextAlignment = System.Windows.TextAlignment.Center,
                };
                Line ln = new Line()
                {
                    Stroke = Brushes.Black,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Opacity = 0.75,
                };
                grd.Children.Add(ln);
                grd.Children.Add(txt);

                // Render to size.
                grd.Measure(new Size(720,720));
                // The desired size, which is at most 720 by 720, is rounded up to whole pixels;
                // 312.4 by 33.3, for example, becomes 313 by 34.
                int width = (int)Math.Ceiling(grd.DesiredSize.Width);
                int height = (int)Math.Ceiling(grd.DesiredSize.Height);

                // Size overlay line behind text.
                int thickness = height - 4; int radius = thickness/2 + 2;
                // The bar is 4 pixels shorter than the bitmap, and its round caps extend half the
                // thickness past each end, so the ends are inset to keep the caps inside the
                // bitmap. Height 34 gives thickness 30 and radius 17, so the line runs from x 17
                // to width minus 17 at y 17.
                ln.StrokeThickness = thickness;
                ln.X1 = radius;
                ln.X2 = width - radius;
                ln.Y1 = height/2;
                ln.Y2 = height/2;

                // Update and render overlay content.
                grd.Arrange(new Rect(new Size(width, height)));
                grd.UpdateLayout();

                RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(grd);

                myOverlayBitmap = bitmap;
                // Freezing makes the bitmap read-only and lets threads other than the one that
                // rendered it access it.
                bitmap.Freeze();
            }
            catch (Exception)
            {
                myOverlayBitmap = null;
            }
        }

        //------------------------------------------------------------------------------
        // CreateOverlayBuffer
        //
        // Create an ARGB video buffer holding the overlay bitmap.
        //------------------------------------------------------------------------------
        private IVideoBuffer CreateOverlayBuffer()
        {
            // Copies the overlay pixels into a new host ARGB buffer of the bitmap's size. It
            // returns null when there is no overlay or when any step fails.
            try
            {
                if (myOverlayBitmap == null )
                {
                    return null;
                }
                RenderTargetBitmap overlayBitmap = (RenderTargetBitmap)myOverlayBitmap;

                IVideoInfo srcVI;
                ((ICreateVideoInfo)myCallback).CreateReadOnlyFromSettings((uint)FourCC.ARGB, overlayBitmap.PixelWidth, overlayBitmap.PixelHeight, 1.0, 1.0, InterlaceType.Progressive, out srcVI);

                IVideoBuffer videoBuffer;
                ((ICreateVideoBuffer)myCallback).CreateFromVideoInfo(srcVI, out videoBuffer);

                uint cb;
                // CopyPixels needs a positive stride and a size that covers every row;
                // Int32Rect.Empty copies the whole bitmap. For example, a buffer with 1252-byte
                // rows and 34 rows gives cb 42568.
                int stride = Math.Abs(videoBuffer.RowBytes().ToInt32());
                cb = (uint)Math.Abs(stride * videoBuffer.RowCount());
                overlayBitmap.CopyPixels(Int32Rect.Empty, videoBuffer.WritePointer(), (int)cb, stride);

                videoBuffer.SetDataSize(new UIntPtr(cb));
                videoBuffer.SetSampleCount(1);
                return videoBuffer;
            }
            catch (Exception)
            {
                return null;
            }
        }

	    //-------------------------------------------------------------------
        // Win32 interop
        //-------------------------------------------------------------------
        [DllImport("Monitor3D.dll")]
        private static extern int Monitor3D_Create(
            [In]MultiviewModes                          mvMode, 
            [In][MarshalAs(UnmanagedType.LPStr)]string  displayName,
            [In]IHostApplication                        hostApp,
            out IMonitor3D                              monitor);

        /// <summary>
        /// Binds RtlMoveMemory under the name CopyMemory for the row copies in GetRezImageBuffer.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "RtlMoveMemory")]
        public static extern int CopyMemory(IntPtr dest, IntPtr src,UIntPtr length);

        /// <summary>
        /// Asks the native library which multiview modes the named display supports; the name is
        /// marshalled as an ANSI string.
        /// </summary>
        [DllImport("Monitor3D.dll")]
        private static extern int Monitor3D_GetMVCaps(
            [In][MarshalAs(UnmanagedType.LPStr)]string  displayName,
            out MultiviewModes                          caps);
    }
}
