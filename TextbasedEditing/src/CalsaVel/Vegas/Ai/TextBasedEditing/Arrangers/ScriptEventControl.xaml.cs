/*
 * Backs the transcript panel. It owns the observable list of script event items that
 * ScriptEventItems shows, sorted by track and then start time, and colours each entry by its
 * track. The analyze button runs PerformAnalyzeAsync on the item behind the clicked button and
 * then refreshes the whole panel; the reset button clears the item's stored words and refreshes
 * the same way. Becoming visible also triggers that refresh through the shared
 * ArrangersUserControl instance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Belrinor.Hub.Sdk.SdkInterface;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    /// <summary>
    /// Transcript view: one entry per audio event with its words, analyze and reset buttons, and
    /// the find and replace panel on the right.
    /// </summary>
    public partial class ScriptEventControl : UserControl
    {
        public ObservableCollection<ScriptEvent.ScriptEventItem> ScriptEventList { get; } = new ObservableCollection<ScriptEvent.ScriptEventItem>();

        public string AnalyzeText { get; } = ArrangersUserControl.LRZ("Button.Analyze");
        public string ResetText { get; } = ArrangersUserControl.LRZ("Button.Reset");

        private static readonly SolidColorBrush[] TrackColors =
        {
            Freeze(Color.FromRgb(0x4F, 0x8F, 0xD6)), Freeze(Color.FromRgb(0x5C, 0xB8, 0x5C)), Freeze(Color.FromRgb(0xE0, 0x9B, 0x3C)),
            Freeze(Color.FromRgb(0xC9, 0x4F, 0x4F)), Freeze(Color.FromRgb(0x9B, 0x6C, 0xC9)), Freeze(Color.FromRgb(0x3C, 0xB4, 0xB4))
        };

        /// <summary>Track index to its colour, for the border of each entry.</summary>
        public static IValueConverter TrackColorConverter { get; } = new TrackIndexToBrush();

        public ScriptEventControl()
        {
            InitializeComponent();
            // The sort goes on the collection's default view, which the items control displays
            // when bound to the collection itself. New items are therefore placed by TrackIndex
            // and SortableStart without reordering the list.
            CollectionView itemSourceList = (CollectionView)CollectionViewSource.GetDefaultView(ScriptEventList);
            itemSourceList.SortDescriptions.Add(new SortDescription("TrackIndex", ListSortDirection.Ascending));
            itemSourceList.SortDescriptions.Add(new SortDescription("SortableStart", ListSortDirection.Ascending));
            ScriptEventItems.ItemsSource = ScriptEventList;
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible)
                    ArrangersUserControl.ArrangersUserControlInstance?.UpdateFullUserControls();
            };
        }

        private static SolidColorBrush Freeze(Color color)
        {
            var brush = new SolidColorBrush(color);
            // A frozen brush cannot change and can be shared across threads and bindings, as these
            // static ones are.
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Colour of a track; any index, also a negative one, maps into the palette.
        /// </summary>
        public static SolidColorBrush GetTrackColor(int trackIndex)
        {
            int count = TrackColors.Length;
            // Adding count before the second modulo turns a negative remainder positive; e.g. with
            // 6 colours, -1 % 6 = -1 and (-1 + 6) % 6 = 5, the last colour.
            return TrackColors[((trackIndex % count) + count) % count];
        }

        /// <summary>
        /// The transcript shows words only: pauses are filtered out of the item's word view.
        /// </summary>
        public void FilterPause(ScriptEvent.ScriptEventItem scriptEvent)
        {
            if (scriptEvent?.WordList == null)
                return;
            // The filter goes on the word list's default view, so every control bound to that same
            // list hides pauses, not only this one.
            CollectionViewSource.GetDefaultView(scriptEvent.WordList).Filter = word => !((ScriptEvent.WordItem)word).IsPause;
        }

        /// <summary>
        /// Sends the event's audio to the speech hub and stores the recognised words; failures are
        /// logged and shown.
        /// </summary>
        public async Task PerformAnalyzeAsync(ScriptEvent.ScriptEventItem scriptEvent)
        {
            // An item already being analysed is ignored, so repeated clicks start no second
            // request.
            if (scriptEvent == null || scriptEvent.AnalyzationState == ScriptEvent.Analyzation.Analyzing)
                return;
            Vegas vegas = ArrangersUserControl.ArrangersUserControlInstance.vegas;
            ScriptEvent.Analyzation previousState = scriptEvent.AnalyzationState;
            // The state changes before the first await, which is what lets the check above catch a
            // second click.
            scriptEvent.AnalyzationState = ScriptEvent.Analyzation.Analyzing;
            scriptEvent.IsEnabled = false;
            try
            {
                string token = await MxHubUser.Instance.GetToken();
                await SpeechToText.AnalyzeAsync(vegas, scriptEvent, token, CancellationToken.None);
            }
            catch (Exception e)
            {
                // On failure the item returns to the state it had before this attempt.
                scriptEvent.AnalyzationState = previousState;
                ArrangersUserControl.Logger?.Error("TBE: analysis failed: " + e);
                new HubServices { vegas = vegas }.ShowErrorMessage(e.Message, ArrangersUserControl.LRZ("Message.Analyze.Title"));
            }
            finally
            {
                // The item is enabled again whether the analysis succeeded or failed.
                scriptEvent.IsEnabled = true;
            }
        }

        private async void Analyze_Click(object sender, RoutedEventArgs e)
        {
            // The item comes from the clicked element's DataContext; if that is not an item, the
            // analysis returns at once and the panel is still refreshed.
            await PerformAnalyzeAsync((sender as FrameworkElement)?.DataContext as ScriptEvent.ScriptEventItem);
            ArrangersUserControl.ArrangersUserControlInstance.UpdateFullUserControls();
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is ScriptEvent.ScriptEventItem scriptEvent)
            {
                ScriptEvent.Reset_WordListAsCustomData(ScriptEvent.GetAudioEventFromID(scriptEvent.EventID));
                ArrangersUserControl.ArrangersUserControlInstance.UpdateFullUserControls();
            }
        }

        private class TrackIndexToBrush : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A value that is not an int, such as an unset binding, gets a transparent border.
                return value is int index ? GetTrackColor(index) : Brushes.Transparent;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // One-way only: a brush is never mapped back to an index.
                throw new NotSupportedException();
            }
        }
    }
}
