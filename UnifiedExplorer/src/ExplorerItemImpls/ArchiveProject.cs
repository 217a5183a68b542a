/*
 * Archives a project file behind a dialog. Apply pauses playback, reads the project, and shows an
 * archive dialog owned by the host main window. If the user confirms, it passes the dialog to
 * WriteLogOutput. That method opens a timestamped log and shows a modal progress dialog. It runs
 * the chosen archive type only after the dialog first becomes visible, queued on the dialog's
 * dispatcher. While it runs, every missing-media event is ignored.
 */
using CalsaVel.RaldaVo.Archive;
using System;
using System.IO;
using System.Windows;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class ArchiveProject
    {
        /// <summary>
        /// Resolved from the domain manager on each access rather than cached.
        /// </summary>
        private Vegas Vegas => DomainManager.VegasDomainManager.GetVegas();
        private string ProjectFile { get; set; }
        /// <summary>
        /// For example, a path ending in "film.veg" gives "film".
        /// </summary>
        private string ProjectName => Path.GetFileNameWithoutExtension(ProjectFile);
        public ArchiveProject(string projectFile)
        {
            ProjectFile = projectFile;
        }

        private string GetLogOutputFile(ArchiveChoices choices)
        {
            var currentDateTime = DateTime.Now;
            // Built from the chosen target file, not the source project, and the time fields are
            // not zero-padded, so 14:07:09 ends in "_14_7_9.log".
            return $"{choices.ProjectFile}_{currentDateTime.Day}_{currentDateTime.Month}_{currentDateTime.Year}_{currentDateTime.Hour}_{currentDateTime.Minute}_{currentDateTime.Second}.log";
        }

        private void HandelMissingMedia(object delegateSender, MissingMediaEventArgs args)
        {
            // This handler is attached only for the span of WriteLogOutput.
            args.IgnoreMissingMedia=true;
        }

        private void WriteLogOutput(ArchiveDialog dialog)
        {
            var choices = dialog.Choices;
            var type = choices.ArchiveType;

            // With no archive type chosen, no log or progress dialog is created.
            if (type == null) return;

            var logger = new LogFile(Vegas, GetLogOutputFile(choices));
            var progress = CreateProgressDialog(choices);
            var progressDelegate = new ArchiveProgressDelegate(progress);

            // Subscribed before the try so the finally block can always detach it.
            Vegas.MissingMedia += HandelMissingMedia;

            try
            {
                logger.AddLogEntry("Archiving " + ProjectName);
                logger.AddLogEntry("\tto " + choices.ProjectFile);

                progress.Finish+=() =>
                {
                  logger.AddLogEntry("Archiving complete.");
                };
                // The log is closed before it is shown as a dialog.
                progress.ShowLog+=() =>{
                    logger.Close();
                    logger.ShowLogAsDialog(LocalizedStrings.Title_Archive_Log);
                };
              // add update ui callback for archive
              DependencyPropertyChangedEventHandler action = null;
              // The handler detaches itself so the archive starts only once. BeginInvoke queues
              // the run on the dialog's dispatcher, after the visibility change. Failures inside
              // the archive are logged and abort the progress delegate.
              action = (delegateSender, evt) =>
              {
                progress.IsVisibleChanged-=action;
                progress.Dispatcher.BeginInvoke(new Action(()=>{
                    try
                    {
                        type.Invoke(choices, new ArchiveLogger(logger), progressDelegate);
                    }catch (Exception e)
                    {
                        logger.AddLogEntry(e.ToString());
                        progressDelegate.Abort();
                    }
                }),new object[0]);
              };


              // Must be attached before ShowDialog, or the first visibility change would be
              // missed.
              progress.IsVisibleChanged += action;
              
                // This blocks until the progress dialog closes, and the queued archive work runs
                // inside its message loop.
                progress.ShowDialog();
            }
            catch (Exception e)
            {
                logger.AddLogEntry(e.ToString());
                progressDelegate.Abort();
            }
            finally
            {
                // This runs on success and on failure, restoring normal missing-media handling and
                // refreshing the host UI.
                Vegas.MissingMedia -= HandelMissingMedia;
                logger.Close();
                Vegas.UpdateUI();
            }
        }


        private ArchiveDialog CreateDialog(Project projectToArchive)
        {
            // The archive type is looked up by the fixed key "vegas".
            var type = ArchiveTypeRegistry.Instance["vegas"];
            var dialog = new ArchiveDialog(ProjectName, projectToArchive, type);
            var wndHelper = new System.Windows.Interop.WindowInteropHelper(dialog);

            if (Vegas.MainWindow != null)
            {
                // ReSharper disable once AssignNullToNotNullAttribute - disable for now, as IarHandle is marked [NotNull] - don't know why (seems to be a bug in the R# version we are using)
                wndHelper.Owner = Vegas.MainWindow.Handle;
            }

            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            return dialog;
        }

        /// <summary>
        /// This builds the progress dialog the same way CreateDialog builds the archive dialog.
        /// </summary>
        private ProgressDialog CreateProgressDialog(ArchiveChoices choices)
        {
            var progress = new ProgressDialog(choices);
            var wndHelper = new System.Windows.Interop.WindowInteropHelper(progress);

            if (Vegas.MainWindow != null)
            {
                // ReSharper disable once AssignNullToNotNullAttribute - disable for now, as IarHandle is marked [NotNull] - don't know why (seems to be a bug in the R# version we are using)
                wndHelper.Owner = Vegas.MainWindow.Handle;
            }

            progress.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            return progress;
        }

        public void Apply()
        {
            // Any exception thrown here is caught and discarded, so Apply returns silently.
            try
            {
                if (Vegas.Transport.IsPlaying)
                {
                    Vegas.Transport.Pause();
                }

                // A missing or empty path returns before anything is read.
                if (string.IsNullOrEmpty(ProjectFile) || !File.Exists(ProjectFile)) { return; }
                // The project is disposed only after the dialog and any archiving have finished.
                using (var projectToArchive = Vegas.ReadProject(ProjectFile))
                {
                    var win = CreateDialog(projectToArchive);
                    var result = win.ShowDialog();
                    // ShowDialog returns a nullable bool, and only an explicit true proceeds.
                    if (result == true)
                    {
                        WriteLogOutput(win);
                    }
                }
            }
            catch (Exception )
            {
            }
        }
    }
}
