/*
 * Fires one change event per menu closing instead of one per edit: filter property changes set a
 * dirty flag, and closing the menu consumes it.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
  public partial class AudioSearchFilterMenu : Menu {
    bool _isDirty;

    public event Action FilterChanged;

    public AudioSearchFilter Filter { get; } = new AudioSearchFilter();

    public AudioSearchFilterMenu() {
      DataContext = this;
      InitializeComponent();
      Filter.PropertyChanged += (sender, e) => _isDirty = true;
    }

    void FilterMenu_Closed(object sender, RoutedEventArgs e) {
      // Several edits made while the menu is open still produce a single FilterChanged call.
      if (_isDirty) {
        FilterChanged?.Invoke();
        _isDirty = false;
      }
    }
  }
}
