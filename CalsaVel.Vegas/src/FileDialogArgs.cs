using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// Filedialog arguments received in the <see cref="CalsaVel.Vegas.Vegas.ShowOpenFileDialog"/> <br />
	/// and <see cref="CalsaVel.Vegas.Vegas.ShowSaveFileDialog"/> events.
	/// </summary>
	/// <remarks>
	/// These event arguments are sent from the host application when it is
	/// attempting to solicit a filename from the user.
	/// </remarks>
	/// <seealso cref="CalsaVel.Vegas.Vegas.ShowOpenFileDialog"/>
	/// <seealso cref="CalsaVel.Vegas.Vegas.ShowSaveFileDialog"/>
	/// <seealso cref="CalsaVel.Vegas.OpenFileDialogArgs"/>
	/// <seealso cref="CalsaVel.Vegas.SaveFileDialogArgs"/>
	[Serializable()]
	public class FileDialogArgs : IFileDialogArgs {
		// External events receiver constructor.
		public FileDialogArgs() {
		}

		/// <returns>
		/// The title field.
		/// </returns>
		/// <value>
		/// The title field.  This is suggested to assign as a custom plugin
		/// name, an importer name, etc.
		/// </value>
		public string Title {
			get { return m_title; }
			set { m_title = value; }
		}
		/// <returns>
		/// The filter field.
		/// </returns>
		/// <value>
		/// The filter field.  This is suggested to assign file filters such as:
		/// "Codec module files (*.vcl)|*.vcl|All Files (*.*)|*.*"
		/// </value>
		public string Filter {
			get { return m_filter; }
			set { m_filter = value; }
		}
		/// <returns>
		/// The filterindex integer.  A 1-based installed filter index.
		/// </returns>
		/// <value>
		/// The filterindex integer.  A 1-based installed filter index.  It is
		/// suggested not to touch this field, as it has an affect on the host
		/// application like selecting a specific entry in a drop down list.
		/// </value>
		public int FilterIndex {
			get { return m_filterIndex; }
			set { m_filterIndex = value; }
		}
		/// <returns>
		/// The filepath.
		/// </returns>
		/// <value>
		/// The filepath.
		/// </value>
		public string FilePath {
			get { return m_filePath; }
			set { m_filePath = value; }
		}
		/// <returns>
		/// A value indicating whether the user performed an OK or Cancel action on the file
		/// dialog that is being processed.
		/// </returns>
		/// <value>
		/// A value indicating whether the user performed an OK or Cancel action on the file
		/// dialog that is being processed.
		/// </value>
		/// <remarks>
		/// <p>If the user has cancelled or otherwise cast the dialog away without choosing OK, this
		/// will be false.  If the user chose OK and a filepath, it will be true.</p>
		/// </remarks>
		public bool IsOK {
			get { return m_isOk; }
			set { m_isOk = value; }
		}
		/// <returns>
		/// The default filename to be placed into the file dialog the user sees.
		/// </returns>
		/// <value>
		/// The default filename to be placed into the file dialog the user sees.
		/// </value>
		public string DefaultName {
			get { return m_defaultName; }
			set { m_defaultName = value; }
		}
		/// <returns>
		/// A value indicating whether or not an: OpenFileDialog will prompt the user for a missing
		/// file that does not actually exist on disk.
		/// </returns>
		/// <value>
		/// A value indicating whether or not an OpenFileDialog will prompt the user for a missing
		/// file that does not actually exist on disk.  This value is ignored for SaveFileDialogs.
		/// </value>
		public bool FileExists {
			get { return m_fileExists; }
			set { m_fileExists = value; }
		}

		/// <summary>
		/// Strings start empty instead of null so that readers need no null checks before the host
		/// fills them in.
		/// </summary>
		protected string m_title = "";
		protected string m_filter = "";
		protected bool m_isOk;
		protected string m_filePath = "";
		/// <summary>
		/// FilterIndex is 1-based, yet it starts at 0 until a caller sets it.
		/// </summary>
		protected int m_filterIndex;
		protected string m_defaultName = "";
		protected bool m_fileExists;
	}
}
