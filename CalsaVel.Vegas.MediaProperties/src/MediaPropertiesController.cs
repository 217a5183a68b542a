/*
 * Bundles the host wrapper, the dialog settings and the media properties source for the dialog,
 * and relays the dialog's actions as events. Code holding the controller calls a Trigger method,
 * which raises the matching CopyToClipboard, Apply or Finished event for whatever handlers are
 * subscribed; with none subscribed, nothing happens. NotifyPropertyChanged raises PropertyChanged
 * for the calling member's name unless another name is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;
using CalsaVel.Vegas.MediaProperties.VegasWrapper;

namespace CalsaVel.Vegas.MediaProperties
{
    public class MediaPropertiesController : INotifyPropertyChanged
    {
        #region Attributes
        public IVegas Vegas { get; }

        public MediaPropertiesSettings DialogSettings { get; }
        public IMediaProperties Properties { get; }

        /// <summary>Path of the selected tab, as kept in the dialog settings.</summary>
        public string SelectedTab => DialogSettings.SelectedTab;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        public MediaPropertiesController(IVegas vegas, MediaPropertiesSettings settings, IMediaProperties properties)
        {
            Vegas = vegas;
            DialogSettings = settings;
            Properties = properties;
        }
        #endregion

        #region Methods
        /// <summary>
        /// With no argument, CallerMemberName fills in the name of the property or method that made
        /// the call.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Events
        public event Action CopyToClipboard;
        public event Action Apply;
        public event Action Finished;
        #endregion

        #region Trigger
        public void TriggerCopyToClipboard()
        {
            CopyToClipboard?.Invoke();
        }
        public void TriggerApply()
        {
            Apply?.Invoke();
        }
        public void TriggerFinished()
        {
            Finished?.Invoke();
        }
        #endregion
    }
}
