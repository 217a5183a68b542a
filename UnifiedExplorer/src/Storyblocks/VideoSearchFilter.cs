/*
 * Holds the video search filter choices: model release, property release, usage rights and
 * quality. Changes are reported through INotifyPropertyChanged. Each setter notifies only when the
 * value actually changes. The object subscribes to its own PropertyChanged, so a change to any of
 * the four filters also raises a notification for the computed IsDefault flag.
 */
using CalsaVel.Vegas.UnifiedExplorer.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public class VideoSearchFilter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        /// <summary>
        /// Assigning a value equal to the current one leaves the field unchanged and raises no
        /// event.
        /// </summary>
        private void SetAndNotifyProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
        {
            if (!EqualityComparer<T>.Default.Equals(prop, value))
            {
                prop = value;
                NotifyPropertyChanged(propertyName);
            }
        }
        public VideoSearchFilter()
        {
            // IsDefault has no setter, so listening to its own event is how a change to it gets
            // announced.
            PropertyChanged += ForwardPropertyChanged;
        }

        private void ForwardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Raising IsDefault re-enters this handler, but that name matches no case, so the
                // notification does not loop.
                case "ModelReleased":
                case "PropertyReleased":
                case "UsageRights":
                case "Quality":
                    NotifyPropertyChanged("IsDefault");
                    break;
            }
        }

        /// <summary>
        /// True only when no release checkbox is set, UsageRights is All and Quality is All.
        /// </summary>
        public bool IsDefault => !ModelReleased && !PropertyReleased && UsageRights == UsageRights.All && Quality == Quality.All;

        bool _modelReleased;
        public bool ModelReleased { get => _modelReleased; set => SetAndNotifyProperty(ref _modelReleased, value); }

        bool _propertyReleased;
        public bool PropertyReleased { get => _propertyReleased; set => SetAndNotifyProperty(ref _propertyReleased, value); }

        private UsageRights _usageRights;
        public UsageRights UsageRights { get => _usageRights; set => SetAndNotifyProperty(ref _usageRights, value); }

        private Quality _quality;
        public Quality Quality { get => _quality; set => SetAndNotifyProperty(ref _quality, value); }
    }

}
