/*
 * Base page for a stream tab that shows a format and a duration string and can stand for several
 * streams at once. Properties change through SetAndNotifyProperty, which raises PropertyChanged
 * only when the value differs. A page for one stream fills its fields from IMediaProperties; a
 * summary page whose StreamInfo lists ChildTabs merges its children's values, showing the
 * localized multi-selection text where they disagree. Derived pages can use the "multiselect"
 * sentinel in choice lists and override Apply and CopyToClipboard.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using CalsaVel.Vegas.MediaProperties.Localization;

namespace CalsaVel.Vegas.MediaProperties
{
    public class MediaStreamPage : UserControl, INotifyPropertyChanged, IStreamInfo
    {
        #region Attributes

        protected IMediaProperties _properties;
        protected StreamInfo _streamInfo;
        public bool ForbidPropagation;

        #region Videoproperties
        protected string _format;
        protected string _duration;

        public StreamInfo StreamInfo
        {
            get
            {
                return _streamInfo;
            }

            set
            {
                SetAndNotifyProperty(ref _streamInfo, value);
            }
        }

        public string Format
        {
            get
            {
                return _format;
            }

            set
            {
                SetAndNotifyProperty(ref _format, value);
            }
        }

        public string Duration
        {
            get
            {
                return _duration;
            }

            set
            {
                SetAndNotifyProperty(ref _duration, value);
            }
        }
        #endregion
       
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Equality uses EqualityComparer&lt;T&gt;.Default, so for a reference type without an
        /// Equals override a new instance always counts as a change and notifies.
        /// </summary>
        protected void SetAndNotifyProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
        {
            if (!EqualityComparer<T>.Default.Equals(prop, value))
            {
                prop = value;
                NotifyPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Requires _properties to be set; both values come back as out strings and go through the
        /// setters, so PropertyChanged fires for each one that differs.
        /// </summary>
        protected void InitializeStreamControls()
        {            
            _properties.GetVideoFormat(out string format);
            Format = format;

            _properties.GetVideoDuration(out string duration);
            Duration = duration;
        }
        
        /// <summary>
        /// Reads each child's Format and Duration as they stand, so the children must be filled
        /// first; StreamInfo.ChildTabs must be non-null and hold MediaStreamPage instances.
        /// Example: child formats "A", "A", "B" leave "A" after two children and the
        /// multi-selection text after the third, which then stays since no child equals it.
        /// </summary>
        protected void InitializeStreamMultiSelectControls()
        {
            bool init = true;

            foreach (IStreamInfo stream in StreamInfo.ChildTabs)
            {
                MediaStreamPage mediaStream = stream as MediaStreamPage;

                // MultiSelection Init
                if (init)
                {
                    Format = mediaStream.Format;
                    Duration = mediaStream.Duration;

                    init = false;
                }
                else
                {

                    if (Format != mediaStream.Format)
                    {
                        Format = Localization.MediaProperties.MultiSelection;                        
                    }

                    if (Duration != mediaStream.Duration)
                    {
                        Duration = Localization.MediaProperties.MultiSelection;
                    }
                }                               
            }
        }
        
        /// <summary>
        /// Copies the array in order and appends the "multiselect" sentinel; a null array gives a
        /// list holding only the sentinel.
        /// </summary>
        protected ObservableCollection<object> GetListWithMultiSelect(Array values)
        {
            ObservableCollection<object> list = new ObservableCollection<object>();
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    list.Add(values.GetValue(i));
                }
            }
            list.Add("multiselect");
            return list;
        }

        protected bool IsMultiSelect(object value)
        {
            return value is string && (string)value == "multiselect";
        }

        public virtual void Apply()
        {
        }

        /// <summary>
        /// Writes one "label value" line each for format and duration, and ends with an empty line.
        /// </summary>
        public virtual string CopyToClipboard()
        {
            string clipboard = string.Empty;

            clipboard += Localization.MediaStreamPage.Format + " " + Format + Environment.NewLine;
            clipboard += Localization.MediaStreamPage.Duration + " " + Duration + Environment.NewLine;

            clipboard += Environment.NewLine;
            return clipboard;
        }        
        #endregion
    }
}
