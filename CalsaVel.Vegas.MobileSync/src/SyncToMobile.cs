using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CalsaVel.Vegas.VegasUtilities;

namespace CalsaVel.Vegas.MobileSync
{
    /// <summary>
    /// Tool command that renders the project or a region to MP4 in the sync folder, then writes a
    /// thumbnail and an XML sidecar for the companion app.
    /// </summary>
    internal class SyncToMobile : CustomCommand
    {
        static string defaultSyncFolderName = "VEGAS Pro Connect";

        protected string defaultSyncPath;

        /// <summary>
        /// Store a reference to the Vegas app-object.
        /// </summary>
        protected readonly Vegas m_Vegas = null;
        private Renderer m_Renderer = null;

        /// <summary>
        /// Dialog to prepare a clip for mobile sync.
        /// </summary>
        protected MobileSyncDialog MainDialog = null;

        private string m_lastRenderedFileName = "";

        internal int VideoQuality;

        /// <summary>
        /// Starts as true but is not read by the rendering path, which asks MainDialog instead.
        /// </summary>
        internal bool LoopRegionOnly = true;

        /////////////////////////////////////////
        // Help infrastructure

        /// <summary>
        /// Help Identifier.
        /// The value here must match the IDH value in the resource (.rc) file.
        /// </summary>
        const uint IDH_IDD_VEGAS_PRO_CONNECT = 90080;


        /////////////////////////////////////////
        // Constructors


        /// <summary>
        /// Constructor and initializer.
        /// </summary>
        public SyncToMobile(Vegas vegas)
            : base(CommandCategory.Tool, "SyncToMobile")
        {
            m_Vegas = vegas;

            // Make up a string shown to the end user in the Command inspector.
            DisplayName = LocalizedStrings.CommandName_MobileSync;

            //////////////////////////////////////////////////////////////////
            // Configure under which conditions we should be shown.
            //////////////////////////////////////////////////////////////////

            // No toolbars
            CanAddToToolbar = false;

            // Disable default menu entry
            CanAddToMenu = false;

            // Disable default keyboard bindings
            CanAddToKeybindings = false;


            //////////////////////////////////////////////////////////////////
            // Configure memory allocation management.
            //////////////////////////////////////////////////////////////////

            // We need to unblock the dll unload event because Vegas never calls AppDomain.Unload.
            System.AppDomain.CurrentDomain.DomainUnload += new
                    EventHandler(HandleDomainUnload);

            defaultSyncPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            defaultSyncPath = Path.Combine(defaultSyncPath, defaultSyncFolderName);
        } // Constructor


        public void HandleDomainUnload(object sender, EventArgs args)
        {

        }


        /// <summary>
        /// Helper to trigger state check.
        /// </summary>
        protected void NextCommandState()
        {
            m_Vegas.InvokeCommand(this);
        }



        /////////////////////////////////////////
        // Custom command implementation

        /// <summary>
        /// Handle (double) click.
        /// </summary>
        protected override void OnInvoked(EventArgs args)
        {
            try
            {
                Boolean goodToContinue = true;
                // verify the project is saved
                if (m_Vegas.Project.IsUntitled)
                {
                    // An untitled project only gets a warning; goodToContinue stays true, so the
                    // dialog still opens.
                    InformationDialog.ShowDialogOk(LocalizedStrings.String_Unsaved_Project, String.Format(LocalizedStrings.Warn_SaveProject_Untitled, LocalizedStrings.Warn_SaveProject_Base));
                }
                else if( m_Vegas.Project.IsModified)
                {
                    goodToContinue = InformationDialog.ShowDialogYesNo(LocalizedStrings.String_Save_Project, String.Format(LocalizedStrings.Warn_SaveProject_Modified, LocalizedStrings.Warn_SaveProject_Base));

                    if (goodToContinue)
                    {
                        // Saving first keeps the project file's timestamp current; DoRender
                        // compares that timestamp with the sidecar to decide whether a clip is
                        // stale.
                        m_Vegas.Project.SaveProject(m_Vegas.Project.FilePath);
                    }
                }
                else if( File.Exists(m_Vegas.Project.FilePath)==false)
                {
                    // A project whose file is gone is also only warned about, and processing
                    // continues.
                    InformationDialog.ShowDialogOk(LocalizedStrings.String_Missing_File, 
                            String.Format(LocalizedStrings.Err_MissingProjectFile, m_Vegas.Project.FilePath) + ". " + LocalizedStrings.Warn_SaveProject_Base);
                }

                // Final check - Are we good to continue?
                if (goodToContinue)
                {

                    MainDialog = new MobileSyncDialog(this);
                
                    // Trap the F1 Help event.
                    MainDialog.HelpRequested += new HelpEventHandler(
                                    HandleHelpRequested);

                    // Pre-provision the save-location with the default sync folder
                    MainDialog.setSyncLocation(defaultSyncPath);

                    String[] filenames = new String[] { };
                
                    try
                    {
                        filenames = Directory.GetFiles(defaultSyncPath, "*MobileSync*.xml", System.IO.SearchOption.TopDirectoryOnly);
                    }
                    catch (Exception)
                    {
                        // Swallow exception here
                    }

                    ListOfSyncFiles fileListBuilder = new ListOfSyncFiles(filenames);

                    // We only want to populate the box with info items associated with this project
                    List<MobileSyncSidecarFile> filteredList = new List<MobileSyncSidecarFile>();
                    foreach( MobileSyncSidecarFile s in fileListBuilder.GetUnderlyingList())
                    {

                        // Shows only region clips from this project; whole-project clips are left
                        // out, and the path comparison is exact and case-sensitive.
                        if( s.ParentProjectPath.Equals(m_Vegas.Project.FilePath) && (s.EntireProject==false)){
                            filteredList.Add(s);
                        }
                    }
                    MainDialog.setListOfSyncFiles(filteredList);

                    // Show the dialog.
                    DialogResult result = MainDialog.ShowDialog(m_Vegas.MainWindow);

                    // Any result other than Cancel starts the render, including closing the dialog
                    // by some other route.
                    if (result != DialogResult.Cancel)
                    {
                        DoRender();
                    }
                }
            }
            catch (Exception e)
            {
                m_Vegas.ShowError(LocalizedStrings.Err_Unexpected, e.ToString());
            }
            finally
            {
                base.OnInvoked(args);
            }
        } // OnInvoked

        /// <summary>
        /// Builds the render arguments, checks whether an up-to-date output already exists, then
        /// either starts an asynchronous render or goes straight to writing metadata.
        /// </summary>
        private void DoRender()
        {
            try
            {
                var args = new RenderArgs(m_Vegas.Project);

                // Configure render template.
                args.RenderTemplate = LocateRenderTemplate();
                // When UseSelection is true the host renders its current loop region, and Start
                // and Length are left unset.
                args.UseSelection = MainDialog.shouldOnlyRenderLoopRegion();
                if (!args.UseSelection) // is the loop region the only thing we render?
                {
                    if (MainDialog.shouldRenderPreviousLoopRegion()) // was a previous loop region selected?
                    {
                        args.Start = MainDialog.previousLoopRegionSelectedStartTime();
                        // Length is end minus start; for example a region from 100 to 250 frames
                        // renders 150 frames.
                        args.Length = MainDialog.previousLoopRegionSelectedEndTime() - MainDialog.previousLoopRegionSelectedStartTime();
                    }
                }

                // Checked only after the selection settings are set; a missing template still
                // aborts before any file is touched.
                if (args.RenderTemplate == null)
                {
                    throw new ApplicationException(LocalizedStrings.Err_NoTemplate);
                }

                // Configure output file.
                args.OutputFile = GetFullVideoFilenameFromCurrentProject();


                DialogResult userResponse = DialogResult.OK;

                // If the output files already exist, prompt
                if( File.Exists(args.OutputFile))
                {
                    // The sidecar shares the MP4's base name, so Clip-MobileSync-All.mp4 pairs
                    // with Clip-MobileSync-All.xml.
                    String sidecarFile = Path.ChangeExtension(args.OutputFile, ".xml");

                    // Still gotta account for scenario where Prep.mp4 exists but NOT XML
                    if (File.Exists(sidecarFile))
                    {
                        using (MobileSyncSidecarFile f = new MobileSyncSidecarFile(args.OutputFile))
                        {
                            f.initFromExistingXmlDocument();

                            FileInfo info = new FileInfo(m_Vegas.Project.FilePath);

                            // Both times are compared as UTC epoch milliseconds, so
                            // sub-millisecond differences or time-zone offsets cannot trigger the
                            // overwrite prompt.
                            Int64 vegasTimeStampMs = MobileSyncSidecarFile.ToEpochTimeInMilliseconds(info.LastWriteTime.ToUniversalTime());
                            Int64 cachedTimeStampMs = MobileSyncSidecarFile.ToEpochTimeInMilliseconds(f.LastModifiedDate.ToUniversalTime());

                            if (vegasTimeStampMs != cachedTimeStampMs)
                            {
                                userResponse = InformationDialog.ShowDialogYesNo(LocalizedStrings.Replace_File_String, LocalizedStrings.Warn_Overwrite_file) ? DialogResult.OK : DialogResult.Cancel;
                            }
                            else
                            {
                                InformationDialog.ShowDialogOk(LocalizedStrings.String_AlreadyPrepared, LocalizedStrings.String_NoActionNeeded);
                                // Matching timestamps mean the clip was prepared from this exact
                                // save, so nothing is rendered.
                                userResponse = DialogResult.Cancel;
                            }
                        }
                    }
                    else // We have a few file that exist, but missing a timestamp so we don't know if they are current or not
                    {
                        userResponse = InformationDialog.ShowDialogOkCancel(LocalizedStrings.String_Missing_File, String.Format(LocalizedStrings.Warn_NoSidecar,sidecarFile)) ? DialogResult.OK : DialogResult.Cancel;
                    }
                }



                if( userResponse == DialogResult.OK)
                {
                    m_lastRenderedFileName = args.OutputFile;

                    // hook the render to do the remaining post-rendering operations
                    m_Vegas.RenderFinished += new RenderStatusEventHandler(this.HandleRenderFinished);

                    // If we're not re-rendering, we want to simulate the renderfinished event so that we can still take advantage of the
                    // downstream processing of thumbnaildata. If we are rendering, we let the Vegas things to the renderfinished handling like usual
                    if (MainDialog.shouldOnlyUpdateMetadata())
                    {
                        RenderStatusEventArgs statusThatWouldNormallyBeSentFromEvent = new RenderStatusEventArgs(RenderStatus.Complete);
                        // Metadata-only mode calls the handler directly with a Complete status,
                        // reusing the thumbnail and sidecar steps without rendering.
                        HandleRenderFinished(this, statusThatWouldNormallyBeSentFromEvent);
                    }
                    else
                    {
                        var state = m_Vegas.BeginRender(args);

                        // Canceled, Rendering and Waiting all count as a successful start; any
                        // other state means the render never began, so the finished handler is
                        // unhooked before the error.
                        if (RenderStatus.Canceled != state &&  RenderStatus.Rendering != state && RenderStatus.Waiting != state)
                        {
                            m_Vegas.RenderFinished -= new RenderStatusEventHandler(this.HandleRenderFinished);
                            throw new ApplicationException(LocalizedStrings.Err_RenderStartFail);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                m_Vegas.ShowError(LocalizedStrings.Err_Unexpected, e.ToString());
            }

        }


        /// <summary>
        /// The render finished event handler that is used to write the sidecar xml file and wrap up the preparation process
        /// </summary>
        private void HandleRenderFinished(object sender, RenderStatusEventArgs args)
        {
            // Unsubscribes first, so a later render from another command does not run this handler
            // again.
            m_Vegas.RenderFinished -= new RenderStatusEventHandler(this.HandleRenderFinished);

            if (RenderStatus.Complete == args.Status)
            {
                try
                {
                    String thumbnail;
                    
                    int pixelThumbsWide = 640;
                    int pixelThumbsHigh = 360;
                    System.Drawing.Bitmap image = null;
                    System.Drawing.Imaging.PixelFormat pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;

                    // Fixed 640x360 (16:9) 32-bit buffer that the host fills through Scan0 while
                    // the bits are locked.
                    image = new System.Drawing.Bitmap(pixelThumbsWide, pixelThumbsHigh, pixelFormat);
                    System.Drawing.Rectangle dimension = new System.Drawing.Rectangle(0, 0, pixelThumbsWide, pixelThumbsHigh);
                    System.Drawing.Imaging.BitmapData bitmapData = image.LockBits(dimension, System.Drawing.Imaging.ImageLockMode.ReadWrite, pixelFormat);

                    long timecodeFrame;

                    m_Vegas.GetBestThumbForFile(this.m_lastRenderedFileName, bitmapData.Scan0, pixelThumbsWide, pixelThumbsHigh, out timecodeFrame);
                    
                    // Unlocked before the checks below; the bitmap must be unlocked before Save
                    // can use it.
                    image.UnlockBits(bitmapData);

                    // A negative frame means extraction failed, so no .bmp is written and the
                    // sidecar gets an empty thumbnail name.
                    if (timecodeFrame < 0) // treat negative frame as an unsuccessful thumb extraction
                        image = null;


                    if (image != null)
                    { 
                        // Save thumbnail bitmap
                        string thumbnailFileName = Path.ChangeExtension(this.m_lastRenderedFileName, "bmp");
                        thumbnail = Path.GetFileName(thumbnailFileName);
                        image.Save(thumbnailFileName);

                    }
                    else
                    {
                        thumbnail = "";
                    }

                    using (MobileSyncSidecarFile f = new MobileSyncSidecarFile(this.m_lastRenderedFileName))
                    {
                        // Reads the dialog's region choices again; they must match the ones used
                        // when DoRender set up the render.
                        f.initFromVegasInstance(m_Vegas,MainDialog.shouldOnlyRenderLoopRegion(),
                                                        MainDialog.shouldRenderPreviousLoopRegion(),
                                                        MainDialog.previousLoopRegionSelectedStartTime(), 
                                                        MainDialog.previousLoopRegionSelectedEndTime());
                        f.ThumbnailFilename = thumbnail;
                        f.VideoFilename = Path.GetFileName(this.m_lastRenderedFileName);
                        f.VideoFileFullPath = this.m_lastRenderedFileName;
                        f.WriteSidecarFile();
                    }

                    m_Vegas.SignalNewListOfSyncFiles();

                    InformationDialog.ShowDialogOk(
                        LocalizedStrings.Info_PrepareDoneTitle,
                        LocalizedStrings.Info_PrepareDone);
                }
                catch (Exception e)
                {
                    m_Vegas.ShowError(LocalizedStrings.Err_Sidecar_Write_Failed, e.ToString());
                    // A failure here removes the MP4, XML and BMP together, so no half-prepared
                    // clip is left for the mobile app.
                    DeleteLastRenderedFiles();
                }
            }
            else if (RenderStatus.Canceled == args.Status)
            {
                DeleteLastRenderedFiles();              
            }
            else
            {
                m_Vegas.ShowError(LocalizedStrings.Err_Render_Failed);
                DeleteLastRenderedFiles();
            }
        }

        /// <summary>
        /// Deletes the MP4 and any .xml or .bmp with the same base name; each file is skipped if
        /// absent.
        /// </summary>
        internal void DeleteLastRenderedFiles()
        {
            if (File.Exists(m_lastRenderedFileName))
                File.Delete(m_lastRenderedFileName);

            String tempXMLpath = Path.ChangeExtension(m_lastRenderedFileName, "xml");
            if (File.Exists(tempXMLpath))
                File.Delete(tempXMLpath);

            String tempBMPpath = Path.ChangeExtension(m_lastRenderedFileName, "bmp");
            if (File.Exists(tempBMPpath))
                File.Delete(tempBMPpath);
        }

        internal Boolean HasLoopRegion()
        {
            // A zero-length loop region counts as no region, so the name falls back to another
            // branch.
            return m_Vegas.Transport.LoopRegionLength.Nanos > 0;
        }


        internal String GetFullVideoFilenameFromCurrentProject()
        {
            // Sanity check target directory exists, abort early if not
            String tgtDir = MainDialog.syncLocation();

            // Fails before rendering, so no output is created in a folder that does not exist.
            if ( Directory.Exists(tgtDir) == false)
            {
                throw new ApplicationException(String.Format(LocalizedStrings.Err_MissingDirectory, tgtDir));
            }

            String projectName;
            
            if (m_Vegas.Project.IsUntitled)
            {
                projectName = LocalizedStrings.UntitledProjectName;
            }
            else
            {
                projectName = Path.GetFileNameWithoutExtension(m_Vegas.Project.FilePath);
            }

            String appendedFilename = projectName + "-MobileSync-";

            if (HasLoopRegion() && MainDialog.shouldOnlyRenderLoopRegion())
            {
                appendedFilename += m_Vegas.Transport.LoopRegionStart.FrameCount.ToString();
                appendedFilename += "_to_";
                // The end frame is start plus length; start 120 and length 300 give
                // "Clip-MobileSync-120_to_420".
                appendedFilename += (m_Vegas.Transport.LoopRegionLength.FrameCount + m_Vegas.Transport.LoopRegionStart.FrameCount).ToString();
            }
            else if (!MainDialog.shouldOnlyRenderLoopRegion() && MainDialog.shouldRenderPreviousLoopRegion())
            {
                appendedFilename += MainDialog.previousLoopRegionSelectedStartTime().FrameCount.ToString();
                appendedFilename += "_to_";
                appendedFilename += MainDialog.previousLoopRegionSelectedEndTime().FrameCount.ToString();
            }
            else
            {
                // Every whole-project render of a project maps to the same "-All" name, so a new
                // one replaces the previous file.
                appendedFilename += "All";
            }

            // Finalize name
            String returnString = Path.Combine(tgtDir, appendedFilename);
            // The name has no extension yet, so .mp4 is appended; a dot in the project name stays.
            returnString = returnString + ".mp4";

            return returnString;
        }


        /// <summary>
        /// Get the proper length of the operation, may be a loop-region
        /// </summary>
        /// <param name="loopRegionOnly">False gives project length</param>
        /// <returns>Appropriate length</returns>
        private Timecode GetRenderLength(Boolean loopRegionOnly)
        {
            if (loopRegionOnly)
            {
                return m_Vegas.Transport.LoopRegionLength;
            }
            else
            {
                return m_Vegas.Project.Length;
            }
            
        }



        /// <summary>
        /// Get the iPad/iPhone 4 video render template
        /// </summary>
        private RenderTemplate LocateRenderTemplate()
        {
            // Simple lookup, first time only
            if (m_Renderer == null)
            {
                // The renderer is looked up once and cached; a missing MP4 renderer is fatal on
                // every call.
                m_Renderer = m_Vegas.Renderers.FindByClassID(Renderer.CLSID_CSfMCMP4RenderFileClass_2);

                if (m_Renderer == null)
                {
                    throw new ApplicationException("Error, no suitable renderer found.");
                }
            }

            Guid presetToSeek = Guid.Empty;

            presetToSeek = CLSID_SfMP4RenderClass_Preset_iPad_iPhone_4_Video;

            // Returns null when the preset is missing; DoRender turns that into the no-template
            // error.
            RenderTemplate templateToReturn = m_Renderer.Templates.FindByGuid(presetToSeek);

            return templateToReturn;
        }



        private void CheckProjectState()
        {
            // Rejects an empty project, where the length is zero or less.
            if (0 >= m_Vegas.Project.Length.Nanos)
            {
                throw new ApplicationException(LocalizedStrings.Err_NoProjectMedia);
            }
        } // CheckProjectState



        /// <summary>
        /// Handle help requests.
        /// </summary>
        private void HandleHelpRequested(object sender, HelpEventArgs args)
        {
            int resultCode = ShowHelp();

            // Consume help event only if the help file took notice of it.
            args.Handled = (0 == resultCode);
        }


        /// <summary>
        /// Execute the help command.
        /// </summary>
        public int ShowHelp()
        {
            return Vegas.COM.ShowHelp(MainDialog.Handle, IDH_IDD_VEGAS_PRO_CONNECT);
        } // ShowHelp


        private static Guid CLSID_SfMP4RenderClass_Preset_iPad_iPhone_4_Video = new Guid("5ccd6cd8-58e8-4dc7-987b-e2bd4d6993c7");

    } // class SyncToMobile

} // namepace CalsaVel.Vegas.MobileSync
