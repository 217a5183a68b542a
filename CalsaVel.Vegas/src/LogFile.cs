using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// Writable text log file.
	/// </summary>
	/// <remarks>
	/// <p>Log files can be created either in memory or on disk.</p>
	/// </remarks>
	public class LogFile : IDisposable {
		/// <summary>
		/// A null path marks an in-memory log; Close and the readers branch on it.
		/// </summary>
		string path;
		TextWriter txtWriter;

		/// <summary>
		/// Gets or sets a value indicating whether to auto flush.
		/// </summary>
		/// <value>
		/// <c>true</c> to automatically flush the log file after every write;
		/// <c>false</c> to allow the host application to decide when to flush
		/// the log file. The default value for AutoFlush for a new instance is <c>true</c>.
		/// </value>
		public bool AutoFlush { get; set; }

		/// <summary>
		/// Gets the path of the log file on disk, <c>null</c> for in-memory log files
		/// </summary>
		/// <value>The log file path, <c>null</c> for in-memory log files</value>
		public string FilePath
		{
			get { return path; }
		}

		/// <summary>
		/// Initializes a new instance of an in-memory log file
		/// </summary>
		public LogFile()
		{
			txtWriter = new StringWriter();
			AutoFlush = true;
		}

		/// <summary>
		/// Initializes a new instance of an log file saved on disk
		/// </summary>
		/// <param name="vegas">
		/// The <see cref="CalsaVel.Vegas.Vegas"/> object to host this new log file.
		/// </param>
		/// <param name="logFilePath">
		/// The path of the log file. If the path is just a filename with no directory,
		/// the path will be relative to the host application's local settings path,
		/// using the following command: 
		/// <code>vegas.GetApplicationDataPath(Environment.SpecialFolder.LocalApplicationData)</code> <br />
		/// To save the log file elsewhere on disk, provide the full path to the file.
		/// </param>
		public LogFile(Vegas vegas, string logFilePath)
		{
			path = logFilePath;
			// A relative path is resolved against the application's local settings folder; a
			// rooted path is used unchanged.
			if (!System.IO.Path.IsPathRooted(path)) // provided relative path
			{
				String appDataPath = vegas.GetApplicationDataPath(
					System.Environment.SpecialFolder.LocalApplicationData);
				path = System.IO.Path.Combine(appDataPath, path);
			}
			// Opens in append mode, so entries from earlier sessions are kept.
			txtWriter = new StreamWriter(path, true);
			AutoFlush = true;
		}

		/// <summary>
		/// Destructor for log file.
		/// </summary>
		~LogFile()
		{
			// The finalizer closes the writer as well; Close sets txtWriter to null, so a second
			// call does nothing.
			Dispose();
		}

		/// <summary>
		/// Reads the log text from the log file.
		/// </summary>
		public string ReadLogText()
		{
			// Flushes before reading so that unflushed entries are included.
			if (txtWriter != null) txtWriter.Flush(); // guarantee cache is current

			if (path == null) // in memory log, grab text from the txtWriter StringWriter
				return (txtWriter == null) ? string.Empty : txtWriter.ToString();

			// The writer may still hold the file open, so the reader shares it for writing.
			using (TextReader txtReader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				return txtReader.ReadToEnd();
			}
		}

		/// <summary>
		/// Adds a new log entry.
		/// </summary>
		/// <param name="entry">Text to be written to the log file</param>
		public void AddLogEntry(string entry)
		{
			// Throws a NullReferenceException after Close on a file log, because the writer has
			// been set to null.
			txtWriter.WriteLine(entry);
			if (AutoFlush) txtWriter.Flush();
		}

		/// <summary>
		/// Closes and disposes the log file.
		/// </summary>
		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// Closes the log file.
		/// </summary>
		public void Close()
		{
			// in-memory log files do not need to be closed.
			if (path != null && txtWriter != null)
			{
				// Only file logs are closed; the StringWriter is kept so that in-memory text stays
				// readable after Close.
				txtWriter.Close();
				txtWriter = null;
			}
		}

		/// <summary>
		/// Shows as dialog.
		/// </summary>
		/// <param name="title">The title.</param>
		public void ShowLogAsDialog(string title)
		{
			if (txtWriter != null) txtWriter.Flush(); // guarantee cache is current

			string text;
			if (path == null) // in-memory log, so grab the text from the txtWriter StringWriter object
				text = txtWriter.ToString();
			else
				using (TextReader txtReader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					text = txtReader.ReadToEnd();
				}

			Form dialog = new Form();
			dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
			dialog.StartPosition = FormStartPosition.CenterParent;
			dialog.MaximizeBox = false;
			dialog.MinimizeBox = false;
			dialog.HelpButton = false;
			dialog.ShowInTaskbar = false;
			dialog.Text = title;
			dialog.AutoSizeMode = AutoSizeMode.GrowOnly;
			dialog.AutoSize = true;

			TableLayoutPanel table = new TableLayoutPanel();
			table.AutoSize = true;
			table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			table.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
			table.ColumnCount = 1;
			dialog.Controls.Add(table);

			Label label = new Label();
			// For an in-memory log the path is null, so the label shows only the prefix.
			label.Text = "Log file: " + path;
			label.AutoSize = true;
			label.Margin=new Padding(8,8,8,8);
			label.Anchor=AnchorStyles.Left|AnchorStyles.Right;
			table.Controls.Add(label);

			TextBox textbox = new TextBox();
			textbox.Text = text;
			textbox.ReadOnly = true;
			textbox.Anchor=AnchorStyles.Left|AnchorStyles.Right;
			textbox.Margin=new Padding(8,0,8,8);
			textbox.Multiline = true;
			textbox.ScrollBars = ScrollBars.Both;
			textbox.Size = new Size(800,400);
			table.Controls.Add(textbox);

			// ShowDialog blocks until the user closes the dialog.
			dialog.ShowDialog();
		}
	}
}
