/*
 * Implements one note card as a WPF UserControl, with a colored header holding an editable label,
 * a timecode box, a note text box, and resolve, color and delete controls, styled from the host
 * skin and localized strings. User edits set dirty flags in TextChanged handlers, and the matching
 * focus-loss handlers then raise ValueChanged, LabelChanged or TimecodeChanged with the note's id,
 * so listeners hear about committed edits rather than each keystroke. Resolve, color, delete and
 * selection actions are reported through their own events; the card does not store or remove
 * anything itself. The Vegas object and project captured in the constructor are read later for the
 * ruler format, the transport cursor and the track colors.
 */
using CalsaVel.Vegas;
using CalsaVel.RaldaVo.Skins;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;

namespace CalsaVel.Vegas.ProjectNotes
{
    public partial class ProjectNote : UserControl
    {
        //Members for communicating with Vegas
        Vegas myVegas;
        /// <summary>
        /// Project captured once in the constructor; every timecode parse and format in this
        /// control uses its Ruler.Format.
        /// </summary>
        Project proj;
        /// <summary>
        /// Backing value for the Label property, kept apart from m_labelText, which LabelText uses
        /// and which is what the header text box shows.
        /// </summary>
        string m_Label = "";
        /// <summary>
        /// Id given by the owner and passed back in ResolvedChanged, ValueChanged, TimecodeChanged,
        /// LabelChanged, ColorIDChanged and DeleteRequested.
        /// </summary>
        int m_noteId;
        string m_timestampText;
        string m_labelText;
        bool m_selected;
        bool m_resolved;
        /// <summary>
        /// These three dirty flags are set by TextChanged handlers and cleared once the matching
        /// Do...Change method has run, so a focus change without an edit raises no change event.
        /// </summary>
        bool m_textHasChanged;
        bool m_LabelHasChanged;
        bool m_timecodeHasChanged;
        /// <summary>
        /// Non-null only while a focus timer started by SetTimer is pending; the Tick handler
        /// treats null as nothing left to do.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Index passed to the host's track color lookup; it selects the header fill.
        /// </summary>
        int m_ColorID;


        //Constructor
        ////We need to pass the Vegas object because UserControls don't have an implicit
        ////variable pointing to it.
        ////Also need to pass the ID, since this is tracked by the parent dockview
        public ProjectNote(Vegas vegas, int id)
        {
            myVegas = vegas;
            proj = vegas.Project;
            // Must run before SetupSkins and SetupStrings, because both write to named elements
            // that InitializeComponent creates from the XAML.
            this.InitializeComponent();
            // A NaN height lets the card size itself to its content instead of to a fixed height.
            this.Height = double.NaN;
            SetupSkins();
            SetupStrings();

            m_noteId = id;

            // Binding to itself is what lets the XAML reach the icon paths, brushes and menu texts
            // declared in this class.
            this.DataContext = this;
        }

        // Media Icon accessors
        public string UnresolvedIcon
        {
            get
            {
                // The getter is evaluated afresh on each read, so it reflects the theme and scale
                // current at that moment. The initial value is always replaced by one of the two
                // branches below.
                string path = "Resources/collab_unresolved_dark.png";
                if (myVegas.UIIsLiteInterface())
                {
                    // A scale above 2 picks the 4x file, above 1 the 2x file, otherwise the base
                    // file. For example, a scale of 1.5 on the lite interface yields
                    // collab_unresolved_2x_lite.png.
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_unresolved_4x_lite.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_unresolved_2x_lite.png" : "Resources/collab_unresolved_lite.png";
                }
                else
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_unresolved_4x_dark.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_unresolved_2x_dark.png" : "Resources/collab_unresolved_dark.png";
                }
                return path;
            }
        }

        public string ResolvedIcon
        {
            get
            {
                // Same theme and scale selection as UnresolvedIcon, applied to the resolved image.
                string path = "Resources/collab_resolved_dark.png";
                if (myVegas.UIIsLiteInterface())
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_resolved_4x_lite.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_resolved_2x_lite.png" : "Resources/collab_resolved_lite.png";
                }
                else
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_resolved_4x_dark.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_resolved_2x_dark.png" : "Resources/collab_resolved_dark.png";
                }
                return path;
            }
        }

        public string DeleteIcon
        {
            get
            {
                // Same theme and scale selection as UnresolvedIcon, applied to the delete image.
                string path = "Resources/collab_delete_dark.png";
                if (myVegas.UIIsLiteInterface())
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_delete_4x_lite.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_delete_2x_lite.png" : "Resources/collab_delete_lite.png";
                }
                else
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_delete_4x_dark.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_delete_2x_dark.png" : "Resources/collab_delete_dark.png";
                }
                return path;
            }
        }

        public string AddTimeIcon
        {
            get
            {
                // Same theme and scale selection as UnresolvedIcon, applied to the add-time image.
                string path = "Resources/collab_add_time_dark.png";
                if (myVegas.UIIsLiteInterface())
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_add_time_4x_lite.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_add_time_2x_lite.png" : "Resources/collab_add_time_lite.png";
                }
                else
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_add_time_4x_dark.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_add_time_2x_dark.png" : "Resources/collab_add_time_dark.png";
                }
                return path;
            }
        }
        public string TimecodeIcon
        {
            get
            {
                // Same theme and scale selection as UnresolvedIcon, applied to the timecode image.
                string path = "Resources/collab_time_dark.png";
                if (myVegas.UIIsLiteInterface())
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_time_4x_lite.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_time_2x_lite.png" : "Resources/collab_time_lite.png";
                }
                else
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_time_4x_dark.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_time_2x_dark.png" : "Resources/collab_time_dark.png";
                }
                return path;
            }
        }
        public string ImportIcon
        {
            get
            {
                // Same theme and scale selection as UnresolvedIcon, applied to the import image.
                string path = "Resources/collab_import_dark.png";
                if (myVegas.UIIsLiteInterface())
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_import_4x_lite.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_import_2x_lite.png" : "Resources/collab_import_lite.png";
                }
                else
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_import_4x_dark.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_import_2x_dark.png" : "Resources/collab_import_dark.png";
                }
                return path;
            }
        }
        public string BurgerMenuIcon
        {
            get
            {
                // Same theme and scale selection as UnresolvedIcon, applied to the menu image.
                string path = "Resources/collab_menu_dark.png";
                if (myVegas.UIIsLiteInterface())
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_menu_4x_lite.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_menu_2x_lite.png" : "Resources/collab_menu_lite.png";
                }
                else
                {
                    path = myVegas.UIScaleFactor() > 2 ? "Resources/collab_menu_4x_dark.png" : myVegas.UIScaleFactor() > 1 ? "Resources/collab_menu_2x_dark.png" : "Resources/collab_menu_dark.png";
                }
                return path;
            }
        }


        /// <summary>
        /// Copies alpha, red, green and blue one by one, because System.Drawing and WPF use
        /// different Color types.
        /// </summary>
        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color c)
        {
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// These brushes are filled once by SetupSkins from the host skin colors. Elements that
        /// SetupSkins painted directly keep the brush they received at that time.
        /// </summary>
        public System.Windows.Media.Brush ColorBG { get; set; }
        public System.Windows.Media.Brush ColorD { get; set; }
        public System.Windows.Media.Brush ColorM { get; set; }
        public System.Windows.Media.Brush ColorL { get; set; }
        public System.Windows.Media.Brush TextColor { get; set; }
        public System.Windows.Media.Brush HighlightTextColor { get; set; }
        public System.Windows.Media.Brush GrayTextColor { get; set; }
        public System.Windows.Media.Brush TransparentColor { get; set; }

        private void SetupSkins()
        {
            ColorBG = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDarkDark));
            ColorD = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDark));
            ColorM = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLight));
            ColorL = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLightLight));
            TextColor = new SolidColorBrush(GetWPFColor(Skins.Colors.WindowText));
            HighlightTextColor = new SolidColorBrush(GetWPFColor(Skins.Colors.HighlightText));
            GrayTextColor = new SolidColorBrush(GetWPFColor(Skins.Colors.GrayText));

            // The card's resting background is ColorD; the focus handlers below switch it to
            // ColorL or ColorBG and then back to ColorD.
            m_grid.Background = ColorD;
            m_note.Foreground = TextColor;
            m_timecodeText.Foreground = TextColor;
            m_resolvedLabel.Foreground = TextColor;
            m_hint.Foreground = GrayTextColor;

            // The placeholder shown for an empty label uses the mid tone, so it reads as a hint
            // rather than as real text.
            m_noHeaderTextLabel.Foreground = ColorM;

            // Swatches 0 to 7 in the color menu get the same track colors that ColorID later
            // paints onto the header, so each swatch matches the result it produces.
            m_ColorOption_0.Background = ColorIDToBrush(0);
            m_ColorOption_1.Background = ColorIDToBrush(1);
            m_ColorOption_2.Background = ColorIDToBrush(2);
            m_ColorOption_3.Background = ColorIDToBrush(3);
            m_ColorOption_4.Background = ColorIDToBrush(4);
            m_ColorOption_5.Background = ColorIDToBrush(5);
            m_ColorOption_6.Background = ColorIDToBrush(6);
            m_ColorOption_7.Background = ColorIDToBrush(7);

            // Text boxes fall back to this brush when they lose focus, so they blend into the card
            // background.
            TransparentColor = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        }


        /// <summary>
        /// Prefixes every key with "ProjectNotes.". For example, LRZ("Resolved") looks up
        /// "ProjectNotes.Resolved" through Vegas.LRZ.
        /// </summary>
        public static string LRZ(string id)
        {
            return Vegas.LRZ("ProjectNotes." + id);
        }
        private void SetupStrings()
        {
            m_resolvedLabel.Text = LRZ("Resolved");
            ResolveButton_ToolTip.Text = LRZ("ResolveButton_ToolTip");
            ResolveButton_ToolTipDesc.Text = LRZ("ResolveButton_ToolTipDesc");
            DeleteButton_ToolTip.Text = LRZ("DeleteButton_ToolTip");
            DeleteButton_ToolTipDesc.Text = LRZ("DeleteButton_ToolTipDesc");
            BurgerMenu_ToolTip.Text = LRZ("BurgerMenu_ToolTip");
            BurgerMenu_ToolTipDesc.Text = LRZ("BurgerMenu_ToolTipDesc");
            m_hint.Text = LRZ("WriteNote");
            
            m_updateTimecodeButton_ToolTip.Text = LRZ("UpdateTimecodeToolTip");
            m_updateTimecodeButtonDesc_ToolTip.Text = LRZ("UpdateTimecodeDescToolTip");
            m_jumpToTimecodeButton_ToolTip.Text = LRZ("JumpToTimecodeToolTip");
            m_jumpToTimecodeDesc_ToolTip.Text = LRZ("JumpToTimecodeDescToolTip");
            m_timecodeSelectButton_ToolTip.Text = LRZ("TimecodeSelectButtonToolTip");
            m_timecodeSelectButtonDesc_ToolTip.Text = LRZ("TimecodeSelectButtonDescToolTip");

            // Calls Vegas.LRZ without the ProjectNotes prefix, so the empty-label placeholder
            // reuses the host's untitled-project string.
            m_noHeaderTextLabel.Content = Vegas.LRZ("RenderAs.UntitledProjectName");
        }

        //Properties/Bindable Members
        public string ChangeColorText
        {
            // The lookup is repeated on each read; nothing is cached.
            get { return LRZ("ChangeLabelColor"); }
        }
        public string ChangeLabelText
        {
            get { return LRZ("ChangeLabel"); }
        }

        //Properties
        public int NoteID
        {
            get { return m_noteId; }
        }
        public string Timestamp
        {
            set { m_timestampText = value; }
            get { return m_timestampText; }
        }

        public string LabelText
        {
            set 
            { 
                m_labelText = value;
                // the label shows in the header; it is no edit of the user's to report
                m_LabelText.Text = value;
                // Writing the text box fires m_LabelText_TextChanged, which sets this flag.
                // Clearing it afterward keeps the next focus loss from echoing this value back as
                // LabelChanged.
                m_LabelHasChanged = false;
                SetNoLabelMessageVisibility();
            }
            get { return m_labelText; }
        }

        public bool Selected
        {
            // Raises SelectedChanged on every assignment, even when the value is unchanged.
            // Several focus handlers below therefore guard against setting it twice.
            set { m_selected = value;
                  if (null != SelectedChanged)
                  {
                      SelectedChanged(this, m_selected);
                  }
            }

            get { return m_selected; }
        }
        public bool Resolved
        {
            set 
            {
                // ResolvedChanged fires only on a real change. The checkbox and tooltip sync below
                // runs on every assignment.
                if (m_resolved != value)
                {
                    m_resolved = value;
                    if (null != ResolvedChanged)
                    {
                        ResolvedChanged(this, m_noteId, m_resolved);
                    }
                }
                // Setting IsChecked fires the Checked or Unchecked handler, which assigns Resolved
                // again. Because m_resolved already matches at that point, the re-entry raises no
                // second ResolvedChanged.
                if ((m_resolvedCheckBox.IsChecked != m_resolved))
                {
                    m_resolvedCheckBox.IsChecked = m_resolved;
                }

                // The tooltip describes what the button would do next: once the note is resolved
                // it offers to unresolve it.
                if (m_resolvedCheckBox.IsChecked == true)
                {
                    ResolveButton_ToolTip.Text = LRZ("UnresolveButton_ToolTip");
                    ResolveButton_ToolTipDesc.Text = LRZ("UnresolveButton_ToolTipDesc");
                }
                else
                {
                    ResolveButton_ToolTip.Text = LRZ("ResolveButton_ToolTip");
                    ResolveButton_ToolTipDesc.Text = LRZ("ResolveButton_ToolTipDesc");
                }
            }
            get { return m_resolved; }
        }

        //Events
        public delegate void ResolvedChangedDelegate(object from, int ID, bool resolved);
        public event ResolvedChangedDelegate ResolvedChanged;

        public delegate void SelectedChangedDelegate(object from, bool selected);
        public event SelectedChangedDelegate SelectedChanged;

        //Functions for events
        //User Control got/lost keyboard focus
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Lightens the card and marks it selected, which raises SelectedChanged(true). The
            // lost-focus handler below reverses both.
            m_grid.Background = ColorL;
            this.Selected = true;
        }
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            m_grid.Background = ColorD;
            this.Selected = false;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each mouse-down starts a 100 ms timer, and its tick gives focus to the whole
            // control.
            SetTimer();
        }

        //Editable TextBox dynamic background

        //Label TextBox
        private void m_LabelText_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetNoLabelMessageVisibility();
            // Also set when LabelText writes the box programmatically; the LabelText setter clears
            // it again right after.
            m_LabelHasChanged = true;
        }
        private void m_LabelText_GotFocus(object sender, RoutedEventArgs e)
        {
            // Hides the placeholder while editing, even when the box is empty, so the hint does
            // not overlap the caret.
            m_noHeaderTextLabel.Visibility = System.Windows.Visibility.Hidden;
            m_LabelText.Background = ColorBG;
        }
        private void m_LabelText_LostFocus(object sender, RoutedEventArgs e)
        {
            m_LabelText.Background = TransparentColor;
            SetNoLabelMessageVisibility(); 
            // Commits only if the text was edited. Because the placeholder visibility is updated
            // first, an emptied label shows the hint again at once.
            DoLabelChange();
        }

        private void SetNoLabelMessageVisibility()
        {
            // The placeholder depends only on the text box contents, not on m_labelText or
            // m_Label.
            if (string.IsNullOrEmpty(m_LabelText.Text))
            {
                m_noHeaderTextLabel.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            m_noHeaderTextLabel.Visibility = System.Windows.Visibility.Hidden;
        }

        private void ChangeLabel_Click(object sender, RoutedEventArgs e)
        {
            // Focusing the box runs m_LabelText_GotFocus, which applies the editing background.
            this.m_LabelText.Focus();
        }

        private void m_LabelText_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {

        }

        private void m_LabelText_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
        }

        //Note TextBox
        private void text_GotFocus(object sender, RoutedEventArgs e)
        {
            this.m_note.Background = ColorBG;
            this.Selected = true;
        }

        private void text_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // Acts only when the card is not already selected. If GotFocus has already set
            // Selected, SelectedChanged is not raised a second time.
            if (this.Selected == false)
            {
                this.m_note.Background = ColorBG;
                this.Selected = true;
            }
        }

        private void text_LostFocus(object sender, RoutedEventArgs e)
        {
            this.m_note.Background = TransparentColor;
            this.Selected = false;
            // The logical and keyboard focus-loss handlers both call DoTextChange. The first call
            // clears the dirty flag, so the second reports nothing.
            DoTextChange();
        }
        
        private void text_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            this.m_note.Background = TransparentColor;
            this.Selected = false;
            DoTextChange();
        }
        /// <summary>
        /// Sends the whole note text, not a diff. The flag is cleared even when no handler is
        /// attached, so an unheard edit is not reported later.
        /// </summary>
        private void DoTextChange()
        {
            if (m_textHasChanged)
            {
                if (null != ValueChanged)
                {
                    ValueChanged(this, m_noteId, m_note.Text);
                }
                m_textHasChanged = false;
            }
        }
        //Timecode TextBox
        private void Timecode_GotFocus(object sender, RoutedEventArgs e)
        {
            // Logical focus colors the whole card, while keyboard focus (below) colors only the
            // timecode box; each lost-focus handler undoes its own part.
            this.m_grid.Background = ColorBG;
        }
        private void Timecode_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            this.m_timecodeText.Background = ColorBG;
        }
        private void Timecode_LostFocus(object sender, RoutedEventArgs e)
        {
            this.m_grid.Background = ColorD;
            DoTimecodeChange(m_timecodeText.Text);
        }
        private void Timecode_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            this.m_timecodeText.Background = TransparentColor;
            DoTimecodeChange(m_timecodeText.Text);
        }

        private void DoTimecodeChange(string newTimecode)
        {
            // The typed text is parsed and reformatted with the project's ruler format, so
            // listeners receive Timecode's own rendering rather than the raw input. The text box
            // itself keeps what the user typed.
            Timecode timeToSet = Timecode.FromPositionString(newTimecode, proj.Ruler.Format);
            String newTimecodeString = timeToSet.ToString(proj.Ruler.Format, true);

            // The event is raised only after M_timecodeText_TimecodeChanged has set the flag. Like
            // the note text, it is sent once even though both focus-loss handlers call this
            // method.
            if (m_timecodeHasChanged)
            {
                if (null != TimecodeChanged)
                {
                    TimecodeChanged(this, m_noteId, newTimecodeString);
                }
                m_timecodeHasChanged = false;
            }
        }

        ////Note Change
        public delegate void ValueChangedDelegate(object from, int ID, string newString);
        public event ValueChangedDelegate ValueChanged;
        private void M_note_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only marks the note as edited; reporting waits for focus loss in DoTextChange.
            m_textHasChanged = true;
        }

        //Timecode Change 
        public delegate void TimecodeChangedDelegate(object from, int ID, string newTimecode);
        public event TimecodeChangedDelegate TimecodeChanged;
        private void M_timecodeText_TimecodeChanged(object sender, TextChangedEventArgs e)
        {
            m_timecodeHasChanged = true;
        }

        //Dispatcher Timer
        public void SetTimer()
        {
            // A new timer is created on every call. DispatcherTimer ticks on the UI thread, which
            // is what allows the tick to call Focus.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            dispatcherTimer.Start();
        }
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (null != dispatcherTimer)
            {
                // The timer is stopped and the field nulled before focusing, so this tick acts
                // only once.
                dispatcherTimer.Stop();
                dispatcherTimer = null;
                this.Focus();
            }
        }

        //Notes can exist only within a dockview, and DockViews can have multiple
        //instances. We also want each notes id to be unique, so if we delete one from
        //a dockview, we have to confirm this with the dockview so it's not reused.
        public delegate void DeleteDelegate(object from, int ID);
        public event DeleteDelegate DeleteRequested;


        //Copy Current Timestamp
        public string CurrTimeCodeToString()
        {
            // Uses the same ruler format as DoTimecodeChange, so the text this produces parses
            // back to the same position.
            return myVegas.Transport.CursorPosition.ToString(proj.Ruler.Format, true);
        }


        //Delete button
        private void m_deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Only asks for deletion; removing the card is up to whoever handles the event. With
            // no handler attached, the click does nothing.
            if (null != DeleteRequested)
            {
                DeleteRequested(this, m_noteId);
            }
        }

        private void DoLabelChange()
        {
            if (m_LabelHasChanged)
            {
                // Routing through LabelText rewrites the box and clears the flag. The event then
                // carries the stored value.
                LabelText = m_LabelText.Text;
                if (null != LabelChanged)
                {
                    LabelChanged(this, m_noteId, LabelText);
                }
                // Re-applies LabelText after the event, so if a handler changed LabelText the box
                // shows that value. Clearing the flag last discards any TextChanged these
                // assignments caused.
                m_LabelText.Text = LabelText;
                SetNoLabelMessageVisibility();
                m_LabelHasChanged = false;
            }
        }

        //Update Note Timecode
        private void m_updateTimecodeButton_Click(object sender, RoutedEventArgs e)
        {
            // Fills the box with the current cursor time and reports it immediately, without
            // waiting for focus loss.
            m_timecodeText.Text = CurrTimeCodeToString();
            DoTimecodeChange(m_timecodeText.Text);
        }

        //Jump To Note Timecode
        private void m_jumpToTimecodeButton_Click(object sender, RoutedEventArgs e)
        {
            bool transportRunning = false;
            // If playback is running it is stopped before the cursor moves, and it is restarted
            // afterward only when it had been running.
            if (myVegas.Transport.IsPlaying)
            {
                transportRunning = true;
                myVegas.Transport.Stop();
            }
            
            // The box text is parsed with the project ruler format, as DoTimecodeChange does, and
            // the cursor is set from its millisecond value.
            myVegas.Transport.CursorPosition = Timecode.FromMilliseconds( Timecode.FromPositionString(m_timecodeText.Text, proj.Ruler.Format).ToMilliseconds());

            IDockView dockView;
            // Finds the notes dock view by its localized title and, if found, hands focus to the
            // main track view. If it is not found, focus stays where it was.
            if (myVegas.FindDockView(LRZ("ProjectNotesTitle"), out dockView))
            {
                dockView.DockWindow.SetFocusToMainTrackView();
            }

            if (transportRunning)
            {
                myVegas.Transport.Play();
            }
        }


        //Select/Commit Note Timecode
        private void m_timecodeSelectButton_Click(object sender, RoutedEventArgs e)
        {
            // Selects all of the text before focusing, so typing replaces the whole timecode. The
            // click is marked handled so enclosing elements do not process it as well.
            m_timecodeText.Select(0, m_timecodeText.Text.Length);
            m_timecodeText.Focus();
            e.Handled = true;
        }

        //Check / Uncheck Resolve Button
        private void m_resolvedCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Resolved = true;
            // The "Resolved" text shows only while checked. Unchecking collapses it, which removes
            // its space from the layout.
            m_resolvedLabel.Visibility = System.Windows.Visibility.Visible;
        }

        private void m_resolvedCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Resolved = false;
            m_resolvedLabel.Visibility = System.Windows.Visibility.Collapsed;
        }

        //Methods to fix weird focus stuff in the main TextBox field
        private void text_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // This overload takes KeyboardFocusChangedEventArgs. It resets the foreground as well
            // as the background when the note box gains keyboard focus.
            this.m_note.Foreground = TextColor;
            this.m_note.Background = ColorBG;
        }

        private void text_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            this.m_note.Foreground = TextColor;
            this.m_note.Background= TransparentColor;
            // Commits the note the same way as the RoutedEventArgs overload; the dirty flag keeps
            // a repeated call from reporting twice.
            DoTextChange();
        }

        private void M_timecodeText_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //time text boxes get confused on this case, cut hem off at the pass
        }

        private void Header_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Gives the label box both logical and keyboard focus, so a double-click on the header
            // starts label editing.
            this.m_LabelText.Focus();
            Keyboard.Focus(this.m_LabelText);
        }


        public delegate void LabelChangedDelegate(object from, int ID, string Label);
        public event LabelChangedDelegate LabelChanged;

        /// <summary>
        /// Kept separate from LabelText. Setting Label raises LabelChanged on every assignment,
        /// even with the same value, and does not write the header text box.
        /// </summary>
        public string Label
        {
            get
            {
                return m_Label;
            }
            set
            {
                m_Label = value;
                SetNoLabelMessageVisibility(); 
                if (LabelChanged != null)
                {
                    LabelChanged(this, this.NoteID, m_Label);
                }
            }
        }

        public delegate void ColorIDChangedDelegate(object from, int ID, int ColorID);
        public event ColorIDChangedDelegate ColorIDChanged;

        public int ColorID
        {
            get
            {
                return m_ColorID;
            }
            set
            {
                m_ColorID = value;
                // Paints the header with the host track color for this index, then raises
                // ColorIDChanged on every assignment.
                m_header.Fill = this.ColorIDToBrush(value);

                if (ColorIDChanged != null)
                {
                    ColorIDChanged(this, m_noteId, m_ColorID);
                }
            }
        }

        private void LabelText_KeyDown(object sender, KeyEventArgs e)
        {
            // Return moves focus to the next element, so the box loses focus and its lost-focus
            // handler commits the label. Marking the key handled stops any other handler from
            // acting on it.
            if (e.Key == Key.Return)
            {
                // move to next.
                e.Handled = true;
                m_LabelText.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void TimecodeText_KeyDown(object sender, KeyEventArgs e)
        {
            // Same Return handling for the timecode box; leaving it triggers DoTimecodeChange
            // through the lost-focus handlers.
            if (e.Key == Key.Return)
            {
                // move to next.
                e.Handled = true;
                m_timecodeText.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void ColorIDMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Clears every check mark, so only the clicked item ends up checked. Each item in the
            // menu is cast to MenuItem.
            foreach (MenuItem colorCheck in m_NewColorButton.Items)
            {
                colorCheck.IsChecked = false;
            }
            var thisCheck = sender as MenuItem;
            if (thisCheck != null)
            {
                thisCheck.IsChecked = true;
                int index = 0;
                // If Tag does not parse as an integer, TryParse sets index to 0, so the first
                // color is applied.
                int.TryParse(thisCheck.Tag.ToString(), out index);
                this.ColorID = index;
                // Deselecting here raises SelectedChanged(false) after ColorIDChanged has already
                // been raised.
                this.Selected = false;
            }
        }

        public SolidColorBrush ColorIDToBrush(int colorID)
        {
            // The track color is cast to an int and read as packed ARGB. For example, 0xFF336699
            // gives A 255, R 0x33, G 0x66 and B 0x99, which GetWPFColor then copies into a WPF
            // brush.
            int drawingColorARGB = (int)myVegas.GetTrackColor(colorID);
            System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb(drawingColorARGB);
            return new SolidColorBrush(GetWPFColor(drawingColor));
        }
    }
}
