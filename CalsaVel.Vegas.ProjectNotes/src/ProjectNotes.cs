/*
 * Shows a list of project notes as a WPF user control and relays the edits made in them to the
 * code that owns it. InsertNote builds each ProjectNote and subscribes to its events. The matching
 * handlers re-raise those events with this control as the sender and the note's id. The control
 * also keeps three defaults (label, color id, hide-resolved) and raises a change event for each.
 * Skin brushes come from Skins.Colors, while the eight track brushes are read from the host and
 * stored in Resources under "Track0" to "Track7" for the markup and GetBrushFromID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

// WPF Usings
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using CalsaVel.Vegas;
using CalsaVel.RaldaVo.Skins;
using System.Windows.Input;

namespace CalsaVel.Vegas.ProjectNotes
{
	/// <summary>
	/// Values 0 to 7 line up with the Track0 to Track7 resource keys, but the code in this class
	/// passes color ids as plain ints.
	/// </summary>
	public enum ProjectNoteColorID
    {
        PNCI_Track0 = 0,
        PNCI_Track1 = 1,
        PNCI_Track2 = 2,
        PNCI_Track3 = 3,
        PNCI_Track4 = 4,
        PNCI_Track5 = 5,
        PNCI_Track6 = 6,
        PNCI_Track7 = 7
    }

    public enum ProjectNoteStatus
    {
        PNS_ACTIVE = 0,
        PNS_RESOLVED = 1
    }
	
	
	public partial class ProjectNotes : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Host object used for theme, scale factor and track colors; it is also handed to every
		/// ProjectNote.
		/// </summary>
		private Vegas myVegas = null;
		string m_DefaultLabel = "";
		private bool m_hideResolvedNotes = false;
		/// <summary>
		/// Backing value for DefaultColorID; it changes only through that setter, mostly from
		/// ColorIDMenuItem_Click.
		/// </summary>
		int m_DefaultColorID = 0;
		
		/// <summary>
		/// InitializeComponent has to come first because SetupSkins and SetupStrings write to named
		/// elements it creates. Checking m_ColorOption_0 at the end gives RefreshColorCombo a
		/// checked item to reapply on later calls.
		/// </summary>
		public ProjectNotes(Vegas vegas)
		{
			myVegas = vegas;
			
			InitializeComponent();
			
			SetupSkins();
			SetupStrings();
			m_ColorOption_0.IsChecked = true;
		}
		/// <summary>
		/// Copies the ARGB channels one by one, alpha included, so a half-transparent skin color
		/// stays half-transparent in WPF.
		/// </summary>
		System.Windows.Media.Color GetWPFColor(System.Drawing.Color c)
		{
			System.Windows.Media.Color wpfColor = new System.Windows.Media.Color();
			wpfColor.A = c.A;
			wpfColor.R = c.R;
			wpfColor.G = c.G;
			wpfColor.B = c.B;
			return wpfColor;
		}
		/// <summary>
		/// Skin shades from darkest (BG) to lightest (L); ColorL marks highlighted notes and
		/// ColorBG is the reset background.
		/// </summary>
		public System.Windows.Media.Brush ColorBG { get; set; }
		public System.Windows.Media.Brush ColorD { get; set; }
		public System.Windows.Media.Brush ColorM { get; set; }
		public System.Windows.Media.Brush ColorL { get; set; }
		
		public System.Windows.Media.Brush TextColor { get; set; }
		public System.Windows.Media.Brush HighlightTextColor { get; set; }
		public System.Windows.Media.Brush GrayTextColor { get; set; }
		public System.Windows.Media.Brush TransparentColor { get; set; }
		
		/// <summary>
		/// Rebuilt from the host's track colors on every RefreshColorCombo call.
		/// </summary>
		public System.Windows.Media.Brush Track0 { get; set; }
		public System.Windows.Media.Brush Track1 { get; set; }
		public System.Windows.Media.Brush Track2 { get; set; }
		public System.Windows.Media.Brush Track3 { get; set; }
		public System.Windows.Media.Brush Track4 { get; set; }
		public System.Windows.Media.Brush Track5 { get; set; }
		public System.Windows.Media.Brush Track6 { get; set; }
		public System.Windows.Media.Brush Track7 { get; set; }
		
		/// <summary>
		/// Fills the skin brushes, then calls RefreshColorCombo so the track brushes exist before
		/// the Resources assignments that follow.
		/// </summary>
		private void SetupSkins()
		{
			ColorBG = new System.Windows.Media.SolidColorBrush(GetWPFColor(Skins.Colors.ControlDarkDark));
			ColorD = new System.Windows.Media.SolidColorBrush(GetWPFColor(Skins.Colors.ControlDark));
			ColorM = new System.Windows.Media.SolidColorBrush(GetWPFColor(Skins.Colors.ControlLight));
			ColorL = new System.Windows.Media.SolidColorBrush(GetWPFColor(Skins.Colors.ControlLightLight));
			
			TransparentColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
			TextColor = new System.Windows.Media.SolidColorBrush(GetWPFColor(Skins.Colors.WindowText));
			HighlightTextColor = new System.Windows.Media.SolidColorBrush(GetWPFColor(Skins.Colors.HighlightText));
			GrayTextColor = new System.Windows.Media.SolidColorBrush(GetWPFColor(Skins.Colors.GrayText));
			
			Background = ColorD;
			m_scrollViewer.Background = ColorD;
			
			m_topLine.Fill = ColorBG;
			// The height of 1 turns both rectangles into one-pixel separator lines.
			m_topLine.Height = 1;
			m_bottomLine.Fill = ColorBG;
			m_bottomLine.Height = 1;
			
			m_addNoteLabel.Foreground = TextColor;
			RefreshColorCombo();
			
			this.Resources["Track0"] = Track0;
			this.Resources["Track1"] = Track1;
			this.Resources["Track2"] = Track2;
			this.Resources["Track3"] = Track3;
			this.Resources["Track4"] = Track4;
			this.Resources["Track5"] = Track5;
			this.Resources["Track6"] = Track6;
			this.Resources["Track7"] = Track7;
		}
		
		/// <summary>
		/// Re-reads all eight track colors from the host and swaps them into Resources; this must
		/// happen before the click handler runs, because GetBrushFromID reads Resources. Re-running
		/// the handler on the checked item repaints the button swatch and raises
		/// DefaultColorIDChanged, even when the id has not changed. During the first call from
		/// SetupSkins, no item may be checked yet unless the markup checks one. In that case the
		/// loop ends without touching the swatch.
		/// </summary>
		public void RefreshColorCombo()
		{
			Track0 = ColorIDToBrush(0);
			Track1 = ColorIDToBrush(1);
			Track2 = ColorIDToBrush(2);
			Track3 = ColorIDToBrush(3);
			Track4 = ColorIDToBrush(4);
			Track5 = ColorIDToBrush(5);
			Track6 = ColorIDToBrush(6);
			Track7 = ColorIDToBrush(7);
			this.Resources["Track0"] = Track0;
			this.Resources["Track1"] = Track1;
			this.Resources["Track2"] = Track2;
			this.Resources["Track3"] = Track3;
			this.Resources["Track4"] = Track4;
			this.Resources["Track5"] = Track5;
			this.Resources["Track6"] = Track6;
			this.Resources["Track7"] = Track7;
			
			foreach(MenuItem item in m_defaultColorButton.Items)
			{
				if(item.IsChecked == true)
				{
					ColorIDMenuItem_Click(item, new RoutedEventArgs());
					return;
				}
			}
		}
		
		/// <summary>
		/// Picks the icon by theme and scale: a factor above 2 gives the 4x file, above 1 gives the
		/// 2x file, and anything else the base file. For example, a factor of exactly 2 gives the
		/// 2x file.
		/// </summary>
		public string AddNoteIcon
		{
			get
			{
				string icon = "Resources/collab_add_note_dark.png";
				if(myVegas.UIIsLiteInterface())
				{
					icon = myVegas.UIScaleFactor() > 2 ? "Resources/collab_add_note_4x_lite.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_add_note_2x_lite.png" : "Resources/collab_add_note_lite.png";
				}
				else{
					icon = myVegas.UIScaleFactor() > 2 ? "Resources/collab_add_note_4x_dark.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_add_note_2x_dark.png" : "Resources/collab_add_note_dark.png";
				}
				return icon;
			}
		}

        /// <summary>
        /// Adds the "ProjectNotes." prefix to the id, so "Add" is looked up as "ProjectNotes.Add",
        /// with null as the second argument.
        /// </summary>
        public static string LRZ(string id)
        {
            return Vegas.LRZ(string.Format("{0}.{1}", "ProjectNotes", id), null);
        }
		private void SetupStrings()
		{
			m_HideResolvedCheckBox.Content = LRZ("HideResolved");
			m_addNoteLabel.Content = LRZ("Add");
			
			m_LabelContent_Default.Text = LRZ("ContentLabelDefault");
			m_LabelColor_ComboBox_ToolTip.Text = LRZ("NoteDefaultColor");
			m_LabelColor_ComboBox_Desc_ToolTip.Text = LRZ("NoteDefaultColorDesc");
			
			m_addButton_ToolTip.Text = LRZ("AddNoteButton");
			m_addButton_Desc_ToolTip.Text = LRZ("AddNoteButtonDesc");
		}
		
		/// <summary>
		/// Removes every note control without raising DeleteItemRequest or any other event.
		/// </summary>
		public void ResetNotes()
		{
			m_noteList.Children.Clear();
		}

		/// <summary>
		/// Starts the timer on every note whose id matches; an id with no match does nothing. The
		/// cast in the loop relies on every child being a ProjectNote, as InsertNote adds them.
		/// </summary>
		public void SelectNote(int id)
		{
			foreach(ProjectNote note in m_noteList.Children)
			{
				if(note.NoteID == id)
				{
					note.SetTimer();
				}
			}
		}
		
		/// <summary>
		/// Notes whose ids are in the list get the light brush and all others become transparent,
		/// so an empty list clears every highlight.
		/// </summary>
		public void HighlightNote(List<int> ID)
		{
			foreach(ProjectNote note in m_noteList.Children)
			{
				if(ID.Contains(note.NoteID))
				{
					note.m_grid.Background = ColorL;
				}
				else{
					note.m_grid.Background = TransparentColor;
				}
			}
		}
		
		/// <summary>
		/// The handlers are attached before the note joins the list, and the note is always
		/// appended at the end. That is why a focused insert scrolls to the bottom. Resolved is set
		/// last, after the note is already in the list.
		/// </summary>
		public void InsertNote(int id, string timestampStr, string timecode, string noteStr, bool focus, bool resolved, int colorID, string overrideLabel)
		{
			ProjectNote pNote = new ProjectNote(myVegas, id);
			pNote.m_note.Text = noteStr;
			pNote.ColorID = colorID;
			pNote.m_timecodeText.Text = timecode;
			pNote.LabelText = overrideLabel;
			pNote.Timestamp = timestampStr;
			
			pNote.ValueChanged += new ProjectNote.ValueChangedDelegate(projectNote_TextChanged);
			pNote.TimecodeChanged += new ProjectNote.TimecodeChangedDelegate(projectNote_TimecodeChanged);
			pNote.SelectedChanged += new ProjectNote.SelectedChangedDelegate(projectNote_SelectedChanged);
			pNote.DeleteRequested += new ProjectNote.DeleteDelegate(DeleteRequest);
			pNote.ResolvedChanged += new ProjectNote.ResolvedChangedDelegate(projectNote_ResolvedChanged);
			pNote.LabelChanged += new ProjectNote.LabelChangedDelegate(projectNotes_LabelChanged);
			pNote.ColorIDChanged += new ProjectNote.ColorIDChangedDelegate(projectNotes_ColorIDChanged);
			m_noteList.Children.Add(pNote);
			if(focus)
			{
				// The search is by id rather than by reference, so an earlier note with the same
				// id is also selected.
				foreach(ProjectNote note in m_noteList.Children)
				{
					if(note.NoteID == pNote.NoteID)
					{
						note.SetTimer(); // select the new note for editing
					}
				}
			    m_scrollViewer.ScrollToBottom();
			}
			pNote.Resolved = resolved;
		}
		
		#region - Events -
		
		public delegate void NewNoteDelegate(object from);
		public event NewNoteDelegate NewNote = null;
		
		public delegate void ValueChangedDelegate(object from, int ID, string newString);
		public event ValueChangedDelegate ValueChanged = null;
		
		public delegate void TimecodeChangedDelegate(object from, int ID, string newTimecode);
		public event TimecodeChangedDelegate TimecodeChanged = null;

		public delegate void LabelChangedDelegate(object from, int ID, string newString);
		public event LabelChangedDelegate LabelChanged = null;
		
		public delegate void ColorIDChangedDelegate(object from, int ID, int ColorID);
		public event ColorIDChangedDelegate ColorIDChanged = null;
		
		/// <summary>
		/// Only asks the subscriber for a new note; nothing appears in the list until InsertNote is
		/// called.
		/// </summary>
		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if(NewNote != null)
			{
				NewNote(this);
			}
		}

		/// <summary>
		/// This handler and the ones after it drop the note as sender and pass this control
		/// instead, keeping the note's id so listeners can find it.
		/// </summary>
		private void projectNote_TextChanged(object from, int ID, string newString)
		{
			if(ValueChanged != null)
			{
				ValueChanged(this, ID, newString);
			}
		}
		
		private void projectNote_TimecodeChanged(object from, int ID, string newTimecode)
		{
			if(TimecodeChanged != null)
			{
				TimecodeChanged(this, ID, newTimecode);
			}
		}
		
		private void projectNotes_LabelChanged(object sender, int ID, string newLabel)
		{
			if(LabelChanged != null)
			{
				LabelChanged(this, ID, newLabel);
			}
		}
		
		private void projectNotes_ColorIDChanged(object sender, int ID, int newColorID)
		{
			if(ColorIDChanged != null)
			{
				ColorIDChanged(this, ID, newColorID);
			}
		}
		
		public delegate void NoteResolvedChangedDelegate(object from, int ID, bool resolved);
		public event NoteResolvedChangedDelegate NoteResolvedChanged = null;
		
		private void projectNote_ResolvedChanged(object from, int ID, bool resolved)
		{
			if(NoteResolvedChanged != null)
			{
				NoteResolvedChanged(this, ID, resolved);
			}
		}
		private void projectNote_SelectedChanged(object from, bool selected)
		{

		}
		/// <summary>
		/// A mouse press anywhere in the control sets every note to ColorBG, a different brush from
		/// the transparent one HighlightNote uses.
		/// </summary>
		private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			foreach(ProjectNote note in m_noteList.Children)
			{
				note.m_grid.Background = ColorBG;
			}
		}
		
		/// <summary>
		/// Passes the request on only; in this class the list shrinks only through ResetNotes.
		/// </summary>
		private void DeleteRequest(object from, int ID)
		{
			if(DeleteItemRequest != null)
			{
				DeleteItemRequest(this, ID);
			}
		}
		
		public delegate void DeleteItemRequestDelegate(object from, int ID);
		public event DeleteItemRequestDelegate DeleteItemRequest = null;
		
		public delegate void DeleteAllRequestDelegate(object from);
		public event DeleteAllRequestDelegate DeleteAllRequest = null;
		
		/// <summary>
		/// Raises the request without clearing m_noteList.
		/// </summary>
		private void DeleteAll_click(object sender, System.Windows.RoutedEventArgs e)
		{
			if(DeleteAllRequest != null)
			{
				DeleteAllRequest(this);
			}
		}

		private void m_HideResolvedCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
		{
			HideResolvedNotes = true;
		}

		private void m_hideResolvedCheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
		{
			HideResolvedNotes = false;
		}
		public delegate void HideResolvedChangedDelegate(object from, bool hideResolved);
		public event HideResolvedChangedDelegate HideResolvedChanged = null;
		/// <summary>
		/// The setter raises HideResolvedChanged on every assignment, even when the value is
		/// unchanged. Setting a new value from code changes the checkbox, whose Checked or
		/// Unchecked handler re-enters this setter. The inequality check keeps that re-entry from
		/// touching the checkbox again.
		/// </summary>
		public bool HideResolvedNotes
		{
			set
			{
				m_hideResolvedNotes = value;
				if(m_HideResolvedCheckBox.IsChecked != m_hideResolvedNotes)
				{
					m_HideResolvedCheckBox.IsChecked = m_hideResolvedNotes;
				}
				if(HideResolvedChanged != null)
				{
					HideResolvedChanged(this, m_hideResolvedNotes);
				}
			}
			get {return m_hideResolvedNotes;}
		}

		/// <summary>
		/// Runs on every keystroke, so DefaultLabelChanged fires once per character typed or
		/// deleted.
		/// </summary>
		private void LabelContent_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			DefaultLabel = m_LabelContent_TextBox.Text;
		}
		
		public delegate void DefaultLabelChangedDelegate(object from, string DefaultLabel);
		public event DefaultLabelChangedDelegate DefaultLabelChanged = null;
		/// <summary>
		/// No check for changes or empty text; each assignment is stored and announced.
		/// </summary>
		public string DefaultLabel
		{
			set
			{
				m_DefaultLabel = value;
				if(DefaultLabelChanged != null)
				{
					DefaultLabelChanged(this, m_DefaultLabel);
				}
			}
			get {return m_DefaultLabel;}
		}

		public delegate void DefaultColorIDChangedDelegate(object from, int DefaultColorID);
		public event DefaultColorIDChangedDelegate DefaultColorIDChanged = null;
		/// <summary>
		/// No range check is made: a value such as 9 is stored as given, and GetBrushFromID later
		/// shows it as Track0.
		/// </summary>
		public int DefaultColorID
		{
			set
			{
				m_DefaultColorID = value;
				if(DefaultColorIDChanged != null)
				{
					DefaultColorIDChanged(this, m_DefaultColorID);
				}
			}
			get { return m_DefaultColorID; }
		}
		
		/// <summary>
		/// Any id outside 1 to 7, including negatives, falls to Track0. The brush reflects the last
		/// RefreshColorCombo because it is read from Resources.
		/// </summary>
		System.Windows.Media.Brush GetBrushFromID(int id)
		{
		    switch(id)
		    {
				case(1):
				return (System.Windows.Media.Brush)this.Resources["Track1"];
				case(2):
				return (System.Windows.Media.Brush)this.Resources["Track2"];
				case(3):
				return (System.Windows.Media.Brush)this.Resources["Track3"];
				case(4):
				return (System.Windows.Media.Brush)this.Resources["Track4"];
				case(5):
				return (System.Windows.Media.Brush)this.Resources["Track5"];
				case(6):
				return (System.Windows.Media.Brush)this.Resources["Track6"];
				case(7):
				return (System.Windows.Media.Brush)this.Resources["Track7"];
				default:
				return (System.Windows.Media.Brush)this.Resources["Track0"];
			}
		}
		
		/// <summary>
		/// Unchecking every item before checking the sender leaves at most one item checked. For
		/// example, a Tag of "3" sets DefaultColorID to 3, which raises the event, and paints the
		/// template's m_CustomizeColorFill path with Track3.
		/// </summary>
		private void ColorIDMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			foreach(MenuItem item in m_defaultColorButton.Items)
			{
				item.IsChecked = false;
			}
			MenuItem menuItem = sender as MenuItem;
			if(menuItem != null)
			{
				menuItem.IsChecked = true;

				Path fill = (Path)m_defaultColorButton.Template.FindName("m_CustomizeColorFill", m_defaultColorButton);
				int colorId = 0;
				// A Tag that fails to parse leaves colorId at 0, which selects Track0.
				Int32.TryParse(menuItem.Tag.ToString(), out colorId);
				
				DefaultColorID = colorId;
				fill.Fill = GetBrushFromID(colorId);
			}
		}

		/// <summary>
		/// Color.FromArgb(int) reads the value as 0xAARRGGBB, so 0xFF102030 becomes A=255, R=16,
		/// G=32, B=48. A new brush is built on each call.
		/// </summary>
		public SolidColorBrush ColorIDToBrush(int colorID)
		{
			int col = (int)myVegas.GetTrackColor(colorID);
			System.Drawing.Color c = System.Drawing.Color.FromArgb(col);

			return new SolidColorBrush(GetWPFColor(c));
		}
		
		#endregion
	}
}
