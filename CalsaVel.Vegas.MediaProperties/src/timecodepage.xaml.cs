/*
 * Edits a stream's tape name and timecode settings: mode flag, format and offset. The offset is
 * stored as a long but exposed as text formatted with the current format, and typed text is parsed
 * back with that format. A StreamInfo change loads values from IMediaProperties or merges the
 * child pages. Afterwards, edits on a parent page are copied into each child by reflection, while
 * edits on a child page rebuild the parent's merged view; ForbidPropagation on each page keeps
 * these two directions from feeding back into each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas.MediaProperties.ValueConverters;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class TimecodePage : MediaStreamPage
    {
        private static readonly List<char> timecodeChars = new List<char> { ':', '+', ';', ',', '.' };

        private string _tapeName;
        private bool? _timecodeMode;
        private object _timecodeFormat;
        private object _timecodeOffset;

        private ObservableCollection<object> _timecodeFormats;

        /// <summary>
        /// Static, so shared by all pages; each constructed page rebuilds it, mapping a format id
        /// to its name.
        /// </summary>
        public static Dictionary<int, string> TimecodeFormatLabels;

        public string TapeName
        {
            get => _tapeName;
            set => SetAndNotifyProperty(ref _tapeName, value);
        }

        public bool? TimecodeMode
        {
            get => _timecodeMode;
            set => SetAndNotifyProperty(ref _timecodeMode, value);
        }

        public object TimecodeFormat
        {
            get => _timecodeFormat;
            set
            {
                SetAndNotifyProperty(ref _timecodeFormat, value);
                // The offset's displayed text depends on the format, so TimecodeOffset listeners
                // are notified as well.
                NotifyPropertyChanged(nameof(TimecodeOffset));
            }
        }

        public object TimecodeOffset
        {
            get
            {
                // "###" stands for an offset that cannot be shown: none stored, a mixed offset, or
                // a mixed format leaving no format id to format with.
                if (_timecodeOffset == null
                    || IsMultiSelect(_timecodeOffset)
                    || (IsMultiSelect(TimecodeFormat)))
                    return "###";
               
                _properties.TimecodeToString((long)_timecodeOffset, (int)TimecodeFormat, out string tcOffsetString);
                return tcOffsetString;
            }

            set
            {
                if (value == null)
                    return;
                
                // A long is stored directly and skips the string branches below.
                if (value is long)
                    SetAndNotifyProperty(ref _timecodeOffset, value);

                // The marker string is stored as is, so the offset is shown as mixed.
                if (value is string && (string)value == "multiselect")
                {
                    SetAndNotifyProperty(ref _timecodeOffset, value);
                    return;
                }

                if (value is string)
                {
                    // TimecodeFormat must hold an int id here; the field changes and is notified
                    // only when no long was stored yet or the parsed value differs, so re-entering
                    // the same timecode raises nothing.
                    _properties.StringToTimecode((string)value, (int)TimecodeFormat, out long tcOffset);
                
                    if (_timecodeOffset == null || IsMultiSelect(_timecodeOffset) || tcOffset != (long)_timecodeOffset)
                    {
                        _timecodeOffset = tcOffset;
                        NotifyPropertyChanged(nameof(TimecodeOffset));
                    }
                }
            }
        }

        public ObservableCollection<object> TimecodeFormats
        {
            get => _timecodeFormats;
            set => SetAndNotifyProperty(ref _timecodeFormats, value);
        }

        public TimecodePage(IMediaProperties properties)
        {
            _properties = properties;
            DataContext = this;
            PropertyChanged += OnPropertyChanged;
            // The format list and label map exist before InitializeComponent creates the controls.
            InitializeTimecodeControl();
            InitializeComponent();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Per property initialization
                case "StreamInfo":
                    ForbidPropagation = true;
                    if (StreamInfo.ChildTabs != null && StreamInfo.ChildTabs.Count > 0)
                    {
                        InitializeMultiSelectControls();
                    }
                    else
                    {
                        InitializeControls();
                    }
                    ForbidPropagation = false;
                    break;
            }

            // Only the four editable properties propagate; a parent skips a newly mixed offset so
            // each child keeps its own.
            switch(args.PropertyName)
            {
                case "TapeName":
                case "TimecodeMode":
                case "TimecodeFormat":
                case "TimecodeOffset":
                    {
                        // Set all the children to have the same values as the current page; a
                        // mixed offset is not copied, so each child keeps its own.
                        if (StreamInfo != null 
                            && StreamInfo.ChildTabs != null 
                            && StreamInfo.ChildTabs.Count > 0 
                            && !ForbidPropagation
                            && !(args.PropertyName == nameof(TimecodeOffset) && IsMultiSelect(_timecodeOffset)))
                        {
                            foreach (IStreamInfo child in StreamInfo.ChildTabs)
                            {
                                TimecodePage p = child as TimecodePage;
                                // Raising the child's flag stops its handler from re-merging this
                                // parent mid-write; the offset travels as the getter's formatted
                                // text and is parsed again with the child's own format.
                                p.ForbidPropagation = true;
                                p?.GetType().GetProperty(args.PropertyName).SetValue(p, GetType().GetProperty(args.PropertyName).GetValue(this));
                                p.ForbidPropagation = false;
                            }
                        }
                        // If it's a subpage, update the parents info
                        else if(StreamInfo !=null && StreamInfo.ParentTab != null && ! ForbidPropagation )
                        {
                            var parent = StreamInfo.ParentTab as TimecodePage;

                            // With the parent's flag raised, values the merge assigns, mixed
                            // markers included, are not pushed back down to the children.
                            parent.ForbidPropagation = true;
                            parent.InitializeMultiSelectControls();
                            parent.ForbidPropagation = false;

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// The first child seeds every field; later children only turn differing fields mixed:
        /// MultiSelection text for the tape name, null for the mode, the "multiselect" marker for
        /// format and offset.
        /// </summary>
        private void InitializeMultiSelectControls()
        {
            bool initialized = true;

            foreach (TimecodePage child
                in StreamInfo.ChildTabs)
            {
                if (initialized)
                {
                    TapeName = child.TapeName;
                    TimecodeMode = child.TimecodeMode;
                    TimecodeFormat = child.TimecodeFormat;
                    TimecodeOffset = child.TimecodeOffset;

                    initialized = false;
                }
                else
                {
                    if (TapeName != child.TapeName)
                        TapeName = Localization.MediaProperties.MultiSelection;

                    // Once the mode is null it stays null for the remaining children.
                    if (TimecodeMode != null && TimecodeMode != child.TimecodeMode)
                        TimecodeMode = null;

                    if (!IsMultiSelect(TimecodeFormat)
                        && (int)TimecodeFormat != (int)child.TimecodeFormat)
                        TimecodeFormat = "multiselect";

                    // Offsets are compared as the getters' formatted strings, so children match
                    // only when they display identical text.
                    if (!IsMultiSelect(TimecodeOffset)
                        && (string)TimecodeOffset != child.TimecodeOffset as string)
                        TimecodeOffset = "multiselect";
                }
            }
        }

        private void InitializeControls()
        {
            // The getters below take no file argument, so PrepareTimecode selects the file first.
            _properties.PrepareTimecode(StreamInfo.FileName);
            _properties.GetTapeName(out string tapeName);
            TapeName = tapeName;

            _properties.GetTimecodeMode(out bool val);
            TimecodeMode = val;

            // Assigned before the offset because, once an offset is stored, the TimecodeOffset
            // getter casts TimecodeFormat to int.
            _properties.GetTimecodeFormat(out int current);
            TimecodeFormat = current;

            _properties.GetTimecodeOffset(out long offset);
            TimecodeOffset = offset;
        }


        private void InitializeTimecodeControl()
        {
            // names[i] labels formats[i], so names must be at least as long as formats; a repeated
            // id keeps the last name, and null formats leaves the map empty.
            _properties.GetTimecodeFormats(out string[] names, out int[] formats);

            TimecodeFormats = GetListWithMultiSelect(formats);
            TimecodeFormatLabels = new Dictionary<int, string>();
            if (formats != null)
            {
                for (int i = 0; i < formats.Length; i++)
                {
                    TimecodeFormatLabels[formats[i]] = names[i];
                }
            }
        }

        private bool IsValidTimecodeChar(char chr)
        {
            return char.IsDigit(chr) || timecodeChars.Contains(chr);
        }

        /// <summary>
        /// Blocks the whole input if any character is neither a digit nor a listed separator, e.g.
        /// "01:02" passes and "1a" is rejected via Handled.
        /// </summary>
        private void TimeCodeTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            var dataToCheck = e.Text;
            foreach (char chr in dataToCheck)
            {
                if (!IsValidTimecodeChar(chr))
                {
                    e.Handled = true;
                    return;
                }
            }
            e.Handled = false;
        }

        public override void Apply()
        {
            _properties.SetTapeName(TapeName);
            // Sends the stored long, not the formatted getter text; TimecodeMode must be non-null
            // and TimecodeFormat an int id, or the casts throw.
            _properties.SetTimecode((bool)TimecodeMode, (int)TimecodeFormat, (long)_timecodeOffset);
        }

        public override string CopyToClipboard()
        {
            var timecodeFormatLabelConverter = new TimecodeFormatLabelConverter();

            string clipboard = base.CopyToClipboard();
            clipboard += Localization.TimecodePage.Band + " " + TapeName + System.Environment.NewLine;
            // A mixed (null) mode is written as "###"; the offset line carries the formatted
            // offset followed by the format's label.
            clipboard += Localization.TimecodePage.ModeUser + " = " + ((TimecodeMode == null) ? "###" : TimecodeMode.ToString()) + System.Environment.NewLine;
            clipboard += Localization.TimecodePage.Mode + " " + (TimecodeOffset == null ? "###" : TimecodeOffset) + " ";
            clipboard += timecodeFormatLabelConverter.Convert(TimecodeFormat, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)?.ToString() + System.Environment.NewLine;

            clipboard += System.Environment.NewLine;

            return clipboard;
        }
    }
}
