/*
 * Supplies a WPF control whose button analyzes every script event in turn and then has the shared
 * arranger instance refresh its controls, plus a class of localized tooltip strings for binding.
 * Event IDs are captured first, and each event is looked up again by ID before its analysis, so an
 * event that is gone by its turn is skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    public partial class ButtonList : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ButtonList()
        {
            // The DataContext is set before InitializeComponent, so bindings in the markup resolve
            // against this control's own properties, such as AnalyzeAllText.
            this.DataContext = this;
            InitializeComponent();
        }

        public string AnalyzeAllText { get; } = ArrangersUserControl.LRZ("Button.AnalyzeAll");

        private ScriptEventControl ScriptEventControl => ArrangersUserControl.ArrangersUserControlInstance.ScriptEventControl;

        /// <summary>
        /// The refresh runs only after every analysis has been awaited, so the controls show the
        /// finished results.
        /// </summary>
        private async void AnalyzeAll_OnClick(object sender, RoutedEventArgs e)
        {
            await PerformAnalyzeAllAsync();
            ArrangersUserControl.ArrangersUserControlInstance.UpdateFullUserControls();
        }

        async Task PerformAnalyzeAllAsync()
        {
            // The IDs are copied into a separate list, so the loop below does not enumerate
            // ScriptEventList itself while the awaited analyses run.
            var indexList = new List<long>();
            foreach (ScriptEvent.ScriptEventItem item in ScriptEventControl.ScriptEventList)
            {
                indexList.Add(item.EventID);
            }

            foreach (var id in indexList)
            {
                // Events that are null or no longer present are skipped. If two events share an
                // ID, the first match is analyzed each time that ID appears.
                var scriptEvent = ScriptEventControl.ScriptEventList.FirstOrDefault(candidate => candidate != null && candidate.EventID == id);
                if (scriptEvent != null)
                {
                    // Each analysis is awaited before the next starts, so analyses never overlap.
                    await ScriptEventControl.PerformAnalyzeAsync(scriptEvent);
                }
            }
        }
    }

    /// <summary>
    /// Each tooltip title and text is resolved through LRZ once, when an instance is created.
    /// </summary>
    public class LocalizedStrings
	{
		public string TooltipTitleShowPauses { get; } = ArrangersUserControl.LRZ("Tooltip.Title.ShowPauses");
		public string TooltipTextShowPauses { get; } = ArrangersUserControl.LRZ("Tooltip.Description.ShowPauses");
		public string TooltipTitleAutoRipple { get; } = ArrangersUserControl.LRZ("AutoRipple.ToolTip.Title");
        public string TooltipTextAutoRipple { get; } = ArrangersUserControl.LRZ("AutoRipple.ToolTip.Text");
		public string TooltipTitleReset { get; } = ArrangersUserControl.LRZ("Reset.ToolTip.Title");
        public string TooltipTextReset { get; } = ArrangersUserControl.LRZ("Reset.ToolTip.Text");
		public string TooltipTitleWarning { get; } = ArrangersUserControl.LRZ("Warning.ToolTip.Title");
        public string TooltipTextWarning { get; } = ArrangersUserControl.LRZ("Warning.ToolTip.Text");
        public string TooltipTitleShowSelectedEvents { get; } = ArrangersUserControl.LRZ("SelectedEvents.Show.ToolTip.Title");
        public string TooltipTextShowSelectedEvents { get; } = ArrangersUserControl.LRZ("SelectedEvents.Show.ToolTip.Text");
        public string TooltipTitleShowFindAndReplace { get; } = ArrangersUserControl.LRZ("FindAndReplace.Show.ToolTip.Title");
        public string TooltipTextShowFindAndReplace { get; } = ArrangersUserControl.LRZ("FindAndReplace.Show.ToolTip.Text");
    }

}
