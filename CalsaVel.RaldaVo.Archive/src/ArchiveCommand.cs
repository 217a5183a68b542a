/*
 * Runs an archive as a host command. OnInvoked resolves the current project file and archive type,
 * shows the options dialog and, if the user confirms, opens a log file and a modal progress
 * dialog. The archive type's Invoke runs only after the progress dialog becomes visible, queued on
 * its dispatcher, and reports back through ProgressDelegate, which marshals every update onto that
 * dispatcher. Missing-media prompts are suppressed only while the progress dialog is open. The log
 * is closed and the host UI refreshed whether or not archiving succeeds.
 */
using System;
using System.Windows;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive
{
	public class ArchiveCommand: CustomCommand
	{
		protected readonly Vegas.Vegas m_Vegas;
		protected readonly IArchiveType m_archiveType;

		public ArchiveCommand(Vegas.Vegas vegas, string commandName, IArchiveType archiveType) :
				base((CommandCategory)2, commandName)
		{
			// These flags keep the command off the toolbar, out of menus and away from key
			// bindings.
			CanAddToToolbar = false;
			CanAddToMenu = false;
			CanAddToKeybindings = false;

			m_Vegas = vegas;
			m_archiveType = archiveType;

			// A null archive type gives the generic archive title; otherwise the type's localized
			// title is used.
			DisplayName = (archiveType == null ? LocalizedStrings.CommandName_Archive : archiveType.LocalizedTitle);

			AppDomain.CurrentDomain.DomainUnload += HandleDomainUnload;
		}

		public void HandleDomainUnload(object sender, EventArgs args)
		{
		}

		/// <summary>
		/// Adapts ProgressDialog to IProgressDisplay. Every update goes through BeginInvoke, so
		/// callers return at once without waiting for the dialog to apply it.
		/// </summary>
		class ProgressDelegate : IProgressDisplay
		{
			private ProgressDialog dialog;

			public ProgressDelegate(ProgressDialog dialog)
			{
				this.dialog = dialog;

				// A cancel from the dialog is passed on to whoever subscribed to Cancelled.
				dialog.Cancel += () =>
				{
					if (Cancelled != null)
					{
						Cancelled();
					}
				};
			}

			public event CancelledHandler Cancelled;

			public void Dispatch(Action action)
			{
				dialog.Dispatcher.BeginInvoke(action);
			}

			public void SetProgress(int overallPercent, int currentPercent, string currentLabel)
			{
				dialog.Dispatcher.BeginInvoke(new Action(() =>
				{
					dialog.CurrentLabel = currentLabel;
					dialog.CurrentProgress = currentPercent;
					dialog.OverallProgress = overallPercent;
				}));
			}

			public void Finish()
			{
				dialog.Dispatcher.BeginInvoke(new Action(() =>
				{
					dialog.MarkFinished(true);
				}));
			}

			public void Abort()
			{
				dialog.Dispatcher.BeginInvoke(new Action(() =>
				{
					dialog.MarkFinished(false);
				}));
			}
		};

		protected override void OnInvoked(System.EventArgs eventArgs)
		{
			// get name of input file
			string fullPath = m_Vegas.Project.FilePath;
			// An empty or non-existent path is turned into null, so the dialog receives null
			// rather than a path that cannot be read.
			if (fullPath != null)
			{
				if ("".Equals(fullPath) || !System.IO.File.Exists(fullPath))
				{
					fullPath = null;
				}
			}

			IArchiveType type = m_archiveType;
			ArchiveCommandEventArgs args = eventArgs as ArchiveCommandEventArgs;
			// Event args of this type that carry an archive type override the command's own; other
			// event args are ignored.
			if (args != null)
			{
				if (args.ArchiveType != null)
				{
					type = args.ArchiveType;
				}
			}

			AppColors.Initialize();

			// show dialog
			ArchiveDialog dialog = new ArchiveDialog(fullPath, m_Vegas.Project, type);
			bool? result = dialog.ShowDialog();
			if (result.Value)
			{
				// get options
				ArchiveChoices choices = dialog.Choices;
				// The dialog may have changed the type, so the one in the choices is used; a null
				// type skips archiving entirely.
				IArchiveType ttype = choices.ArchiveType;

				if (ttype != null)
				{
					// create logger
					LogFile logger = new LogFile(m_Vegas, GetLogOutputFile(choices));
					ProgressDialog progress = new ProgressDialog(choices);
					IProgressDisplay progressDelegate = new ProgressDelegate(progress);

					try
					{
						logger.AddLogEntry("Archiving " + fullPath);
						logger.AddLogEntry("\tto " + choices.ProjectFile);

						progress.Finish += delegate
						{
							logger.AddLogEntry("Archiving complete.");
						};

						progress.ShowLog += delegate
						{
							logger.Close();
							ArchiveLogDialog logDialog = new ArchiveLogDialog(
									LocalizedStrings.Title_Archive_Log,
									string.Format(LocalizedStrings.Label_LogFile, logger.FilePath),
									logger.ReadLogText(),
									LocalizedStrings.Button_Close);
							logDialog.Owner = progress;
							logDialog.ShowDialog();
						};

						// declare action before assigning it so it can unregister itself
						DependencyPropertyChangedEventHandler action = null;
						// The work starts on the first visibility change, and the handler removes
						// itself, so Invoke runs once; BeginInvoke queues it behind the dialog's
						// pending work.
						action = delegate(object sender, DependencyPropertyChangedEventArgs e)
						{
							// start the actual work when the dialog is visible
							progress.IsVisibleChanged -= action;
							progress.Dispatcher.BeginInvoke(new Action(() =>
							{
								try
								{
									ttype.Invoke(choices, new ArchiveLogger(logger), progressDelegate);
								}
								catch (Exception e2)
								{
									// Failures inside Invoke are logged and end the dialog as
									// aborted instead of escaping on the dispatcher.
									logger.AddLogEntry(e2.ToString());
									progressDelegate.Abort();
								}
							}));
						};
						progress.IsVisibleChanged += action;

						// Answers each missing-media event with ignore, so archiving is not held
						// up by prompts.
						MissingMediaEventHandler missingMediaHandler = delegate(object sender, MissingMediaEventArgs mediaArgs)
						{
							mediaArgs.IgnoreMissingMedia = true;
						};
						m_Vegas.MissingMedia += missingMediaHandler;
						try
						{
							progress.ShowDialog();
						}
						finally
						{
							m_Vegas.MissingMedia -= missingMediaHandler;
						}
					}
					catch (Exception e)
					{
						logger.AddLogEntry(e.ToString());
						progressDelegate.Abort();
					}
					finally
					{
						logger.Close();
						m_Vegas.UpdateUI();
					}
					return;
				}
			}
		}

		private string GetLogOutputFile(ArchiveChoices choices)
		{
			DateTime now = DateTime.Now;

			// The name is the project path plus ",day-month-year,hour-minute-second.log" with no
			// zero padding, so the log lands beside the archive target.
			return choices.ProjectFile + "," + now.Day + "-" + now.Month + "-" + now.Year + "," + now.Hour + "-" + now.Minute + "-" + now.Second + ".log";
		}
	}
}
