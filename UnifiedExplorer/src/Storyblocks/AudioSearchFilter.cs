/*
 * Holds the media-type choice of an audio search filter and raises change notifications for data
 * binding. The class subscribes to its own PropertyChanged event, so a MediaType change also
 * raises a notification for IsDefault, which is computed on each read rather than stored.
 */
using System.Runtime.CompilerServices;
using CalsaVel.Vegas.Storyblocks.Request;
using System.Collections.Generic;
using System.ComponentModel;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
  public class AudioSearchFilter : INotifyPropertyChanged {
    AudioContentType _mediaType;
    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    void SetAndNotifyProptery<T>(ref T prop, T value, [CallerMemberName] string propertyName = "") {
      // Equal values raise nothing; assigning Default while MediaType is already Default notifies
      // neither MediaType nor IsDefault.
      if (!EqualityComparer<T>.Default.Equals(prop, value)) {
        prop = value;
        NotifyPropertyChanged(propertyName);
      }
    }

    public AudioSearchFilter() {
      PropertyChanged += ForwardPropertyChanged;  
    }

    void ForwardPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch(e.PropertyName) {
        case nameof(MediaType):
          NotifyPropertyChanged(nameof(IsDefault));
          break;
      }
    }

    public bool IsDefault => MediaType == AudioContentType.Default;
    public AudioContentType MediaType {
      get => _mediaType;
      set => SetAndNotifyProptery(ref _mediaType, value);
    }
  }
}
