using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.RaldaVo;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// This class overrides PrintWizard to bridge from the generic RaldaVo library to the Vegas-specific methods.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class PrintWizard : CalsaVel.Capture.PrintWizard
	{
		/// <summary>
		/// Reference to the VEGAS com object.
		/// </summary>
		protected Vegas myVegas;

		/// <summary>
		/// This "static" member allows us to keep track of the start time in-between
		/// successive invocations of the PrintWizard dialog box.
		/// </summary>
		protected static ISMPTETimecode ThePreferredStartTime = null;

		/// <summary>
		/// Constructor that initializes this object.
		/// </summary>
		public PrintWizard()
		{
			// The resource language must be set before any localized text is loaded by the base
			// wizard.
			CalsaVel.Capture.RC.SetLCID(Vegas.COM.GetLanguageID());
			myVegas = DomainManager.VegasDomainManager.GetVegas();
		}

		/// <summary>
		/// Multichannel mapping is always allowed.
		/// </summary>
		/// <returns>true</returns>
		protected override bool AllowMultichannelMapping()
		{
			return true;
		}


		/// <summary>
		/// Calls into Vegas to retrieve the selection duration.
		/// </summary>
		/// <returns>The current selection duration in nanoseconds.</returns>
		protected override long GetSelectionTime()
		{
			return myVegas.SelectionLength.Nanos;
		}


		/// <summary>
		/// Calls into Vegas to retrieve the project's duration
		/// </summary>
		/// <returns>The project's duration in nanoseconds</returns>
		protected override long GetProjectTime()
		{
			return myVegas.Project.Length.Nanos;
		}


		/// <summary>
		/// This method inserts test pattern entries specific to Vegas into the dialog's pattern selection combo box.
		/// </summary>
		protected override void InitTestPatternOptions()
		{
			myTestPatternCombo.Items.Clear();
			// When test patterns are disabled the combo stays empty and the pattern flags are left
			// as they are.
			if (!myAllowTestPattern)
			{
				return;
			}

			PlugInNode node = myVegas.Generators.GetChildByClassID(myPatternGeneratorID);
			// Without the pattern generator installed, test patterns and tone are switched off so
			// the wizard cannot ask for output it cannot produce.
			if (null == node)
			{
				myAllowTestPattern = false;
				myPatternCheckBox.Checked = false;
				myGenerateToneCheckBox.Checked = false;
				return;
			}
			myAllowTestPattern = true;
			int length = 0;
			int selection = 0;

			// The counter tracks each preset's position; the combo selects the one whose position
			// equals myPatternPresetID, falling back to the first when that ID is past the end.
			foreach (EffectPreset preset in node.Presets)
			{
				myTestPatternCombo.Items.Add(preset.Name);
				if (length == myPatternPresetID)
				{
					selection = length;
				}
				++length;
			}
			// Setting SelectedIndex on an empty combo would throw, so it is only set when at least
			// one preset was added.
			if (0 < myTestPatternCombo.Items.Count)
			{
				myTestPatternCombo.SelectedIndex = selection;
			}
		}


		/// <summary>
		/// Shows Vegas' "Surround panning mode" dialog box.
		/// </summary>
		/// <param name="parentWindow">The parent window</param>
		/// <returns>The result of the dialog box</returns>
		protected override DialogResult ShowMultichannelMappingDialog(IWin32Window parentWindow)
		{
			return myVegas.Project.ShowMultichannelMappingDialog(parentWindow);
		}


		/// <summary>
		/// Calls Vegas' file dialog to let the user select a directory for the output.
		/// </summary>
		/// <param name="hwndOwn">The handle of the owner window</param>
		/// <param name="title">The dialog box's title.</param>
		/// <param name="defaultDir">The directory to select by default.</param>
		/// <param name="useNet">True if to use the 'network' flag to scope the selectable directories.</param>
		/// <returns>The selected directory name.</returns>
		protected override string ShowSelectDirectoryDlg(System.IntPtr hwndOwn, string title, string defaultDir, bool useNet)
		{
			// Stays null when the dialog yields no directory, so callers must handle null.
			string selectedDir = null;
			myVegas.FileUtilities.SelectDirectoryDlg(hwndOwn, title, defaultDir, useNet, out selectedDir);
			return selectedDir;
		}

		/// <summary>
		/// This method overrides the method in the base class to supply the Vegas window
		/// handle to the modeless dialog box.
		/// </summary>
		/// <returns>Windows handle for the Vegas main window.</returns>
		protected override IWin32Window GetOwnerWindow()
		{
			return myVegas.MainWindow;
		}


		/// <summary>
		/// This function retrieves the application name Vegas.
		/// </summary>
		protected override string GetShortAppName()
		{
			return myVegas.ShortAppName;
		}


		/// <summary>
		/// Captures/returns the start time of the most recent render in the current Vegas project.
		/// </summary>
		protected override ISMPTETimecode PreferredStartTime
		{
			set
			{
				// Stored in a static field, so the value is shared by every wizard instance and
				// survives between invocations.
				ThePreferredStartTime = value;
			}
			get
			{
				return ThePreferredStartTime;
			}
		}


		/// <summary>
		/// This method retrieves the "SMPTE Type" to be used in the current Vegas project.
		/// </summary>
		protected override RaldaVo.SMPTEType GetCurrentAppSmpteType()
		{
			// Ruler formats without a SMPTE mapping, such as time or beats, give None.
			RaldaVo.SMPTEType result = RaldaVo.SMPTEType.None;
			switch (myVegas.Project.Ruler.Format)
			{
				// Drop-frame ruler maps to 30 drop; EBU maps to 25 fps, film sync to 24 fps.
				case RulerFormat.SmpteDrop: result = RaldaVo.SMPTEType.SMPTE30Drop; break;
				case RulerFormat.Smpte30: result = RaldaVo.SMPTEType.SMPTE30; break;
				case RulerFormat.SmpteEBU: result = RaldaVo.SMPTEType.SMPTE25; break;
				case RulerFormat.SmpteFilmSync: result = RaldaVo.SMPTEType.SMPTE24; break;
				case RulerFormat.SmpteNonDrop: result = RaldaVo.SMPTEType.SMPTE30NonDrop; break;
				case RulerFormat.SmpteFilmSyncIVTC: result = RaldaVo.SMPTEType.SMPTEFilm; break;
			}
			return result;
		}
	}
}
