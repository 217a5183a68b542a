/*
 * Code-behind for the find-and-replace panel, bound to itself so its label and option properties
 * feed the XAML. Every change to the find text, case sensitivity or whole-words option resets the
 * shared FindAndReplace state and searches again. That search runs over the script event list of
 * the current ArrangersUserControl instance. Replace buttons edit words inside an UndoBlock and
 * then save script events back. The focus and text handlers switch between placeholder text with a
 * search icon and a reset button.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    /// <summary>
    /// Interaction logic for FindAndReplace.xaml
    /// </summary>
    public partial class FindAndReplaceControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged so bindings to CaseSensitive and WholeWords update.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region public properties

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backing field for WholeWords, off by default; writing it directly skips the notification
        /// and the new search that the property setter runs.
        /// </summary>
        public bool wholeWords = false;

        /// <summary>
        /// Labels and tooltips are resolved once when the control is built and are not refreshed
        /// afterwards.
        /// </summary>
        public string CaseSensitiveText { get; } = ArrangersUserControl.LRZ("FindAndReplace.CaseSensitive");
        public string WholeWordsText { get; } = ArrangersUserControl.LRZ("FindAndReplace.WholeWords");
        public string Title { get; } = ArrangersUserControl.LRZ("FindAndReplace.Title");
        public string TextBoxFindText { get; } = ArrangersUserControl.LRZ("FindAndReplace.TextBox.Find.Text");
        public string TextBoxReplaceText { get; } = ArrangersUserControl.LRZ("FindAndReplace.TextBox.Replace.Text");

        public string TooltipReplaceOneTitle { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Title.ReplaceOne");
        public string TooltipReplaceOneText { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Text.ReplaceOne");

        public string TooltipReplaceAllTitle { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Title.ReplaceAll");
        public string TooltipReplaceAllText { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Text.ReplaceAll");

        public string TooltipResetReplaceTitle { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Title.ResetReplace");
        public string TooltipResetReplaceText { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Text.ResetReplace");

        public string TooltipReplacePrevTitle { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Title.ReplacePrev");
        public string TooltipReplacePrevText { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Text.ReplacePrev");

        public string TooltipReplaceNextTitle { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Title.ReplaceNext");
        public string TooltipReplaceNextText { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Text.ReplaceNext");

        public string TooltipResetFindTitle { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Title.ResetFind");
        public string TooltipResetFindText { get; } = ArrangersUserControl.LRZ("FindAndReplace.Tooltip.Text.ResetFind");

        /// <summary>
        /// Backing field for CaseSensitive, on by default; direct writes skip the setter's
        /// notification and search.
        /// </summary>
        public bool caseSensitive = true;

        #endregion

        #region constructor

        /// <summary>
        /// The data context is set before InitializeComponent so the XAML bindings resolve against
        /// this instance from the start.
        /// </summary>
        public FindAndReplaceControl()
        {
            DataContext = this;

            InitializeComponent();
        }

        /// <summary>
        /// Clearing a non-empty find box raises its text handler, which already resets the search;
        /// the explicit reset also covers an already empty box, where no change event fires.
        /// </summary>
        public void ResetAll()
        {
            FindTextBox.Clear();
            ReplaceTextBox.Clear();
            FindAndReplace.ResetAllFoundWords(ScriptEventControl.ScriptEventList);
        }

        #endregion

        /// <summary>
        /// Reached through the static ArrangersUserControl instance, which must exist before any
        /// handler or option setter runs.
        /// </summary>
        private ScriptEventControl ScriptEventControl
        {
            get { return ArrangersUserControl.ArrangersUserControlInstance.ScriptEventControl; }
        }

        /// <summary>
        /// Handles the find box. Empty and unfocused, it restores placeholder and icon and drops
        /// all matches. Otherwise it resets and then searches, since FindAllWords appends. When the
        /// box is empty but focused, the search returns at once, so the net effect is a cleared
        /// search.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((sender as TextBox).Text.Length <= 0 && (sender as TextBox).IsKeyboardFocused == false)
            {
                FindTextDefault.Visibility = Visibility.Visible;
                ResetFindTextButton.Visibility = Visibility.Hidden;
                FindIcon.Visibility = Visibility.Visible;

                FindAndReplace.ResetAllFoundWords(ScriptEventControl.ScriptEventList);

            }
            else
            {

                FindAndReplace.ResetAllFoundWords(ScriptEventControl.ScriptEventList);
                FindAndReplace.FindAllWords((sender as TextBox).Text, ScriptEventControl.ScriptEventList, this.WholeWords, this.CaseSensitive);
            }
        }

        #region Properties

        /// <summary>
        /// Setting either option notifies bindings and reruns the search with the current find
        /// text.
        /// </summary>
        public bool CaseSensitive
        {
            get { return caseSensitive; }
            set
            {
                caseSensitive = value;
                OnPropertyChanged("CaseSensitive");
                FindAndReplace.ResetAllFoundWords(ScriptEventControl.ScriptEventList);
                FindAndReplace.FindAllWords(FindTextBox.Text, ScriptEventControl.ScriptEventList, this.WholeWords, this.CaseSensitive);
            }
        }
        public bool WholeWords
        {
            get { return wholeWords; }
            set
            {
                wholeWords = value;
                OnPropertyChanged("WholeWords");
                FindAndReplace.ResetAllFoundWords(ScriptEventControl.ScriptEventList);
                FindAndReplace.FindAllWords(FindTextBox.Text, ScriptEventControl.ScriptEventList, this.WholeWords, this.CaseSensitive);
            }
        }
        #endregion

        #region FindAndReplace

        /// <summary>
        /// Only moves the current match; no word text changes and nothing is saved.
        /// </summary>
        private void SelectPrev_Clicked(object sender, RoutedEventArgs e)
        {
            FindAndReplace.SelectPrevFound();
        }

        private void SelectNext_Clicked(object sender, RoutedEventArgs e)
        {
            FindAndReplace.SelectNextFound();
        }

        /// <summary>
        /// Inside one undo block, replaces the current match, finds its owning script event and
        /// saves it. With no current match the word is null, and SaveScriptEventItem's null guard
        /// skips saving when no owner is found.
        /// </summary>
        private void ReplaceOne_Clicked(object sender, RoutedEventArgs e)
        {
            using (new UndoBlock(ArrangersUserControl.LRZ("Undo.ReplaceOne")))
            {
                ScriptEvent.WordItem word = FindAndReplace.ReplaceOne(ReplaceTextBox.Text);
                ScriptEvent.ScriptEventItem scriptEvent = FindAndReplace.FindScriptEventItemFromWord(word, ScriptEventControl.ScriptEventList);
                FindAndReplace.SaveScriptEventItem(scriptEvent);
            }
        }

        /// <summary>
        /// Every script event in the list is saved, not only those holding a replaced word.
        /// </summary>
        private void ReplaceAll_Clicked(object sender, RoutedEventArgs e)
        {
            using (new UndoBlock(ArrangersUserControl.LRZ("Undo.ReplaceAll")))
            {
                FindAndReplace.ReplaceAll(ReplaceTextBox.Text);
                foreach (ScriptEvent.ScriptEventItem scriptEvent in ScriptEventControl.ScriptEventList)
                {
                    FindAndReplace.SaveScriptEventItem(scriptEvent);
                }
            }
        }

        /// <summary>
        /// Focus hides the placeholder and icon and shows the reset button.
        /// </summary>
        private void FindTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            FindTextDefault.Visibility = Visibility.Hidden;
            ResetFindTextButton.Visibility = Visibility.Visible;
            FindIcon.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Placeholder and icon come back only if the box is left empty.
        /// </summary>
        private void FindTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox).Text.Length <= 0)
            {
                FindTextDefault.Visibility = Visibility.Visible;
                ResetFindTextButton.Visibility = Visibility.Hidden;
                FindIcon.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Restores the replace placeholder only when the box becomes empty without focus, such as
        /// after ResetAll; no search runs for replace text.
        /// </summary>
        private void ReplaceTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((sender as TextBox).Text.Length <= 0 && (sender as TextBox).IsKeyboardFocused == false)
            {
                ReplaceTextDefault.Visibility = Visibility.Visible;
                ResetReplaceTextButton.Visibility = Visibility.Hidden;
            }
        }

        private void ReplaceTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ReplaceTextDefault.Visibility = Visibility.Hidden;
            ResetReplaceTextButton.Visibility = Visibility.Visible;
        }

        private void ReplaceTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox).Text.Length <= 0)
            {
                ReplaceTextDefault.Visibility = Visibility.Visible;
                ResetReplaceTextButton.Visibility = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Clearing raises the find box's text handler, which drops the current matches.
        /// </summary>
        private void ResetFindTextButton_Clicked(object sender, RoutedEventArgs e)
        {
            FindTextBox.Clear();
        }

        private void ResetReplaceTextButton_Clicked(object sender, RoutedEventArgs e)
        {
            ReplaceTextBox.Clear();
        }
        #endregion
    }
}
