/*
 * Supplies a plugin list that narrows and reorders as the user types a filter. Each plugin gets
 * its own incremental distance measure over its name. SetFilterText feeds the text to all of them,
 * derives a threshold from the best score, and publishes the matches sorted by distance. It raises
 * PropertyChanged so a bound view refreshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.View;
using CalsaVel.Vegas.VegasControls;

namespace CalsaVel.Vegas.PluginManager.Model {
	public class TextFilteredPlugins : IPlugins, INotifyPropertyChanged
	{
		private List<(PluginInfo pluginInfo, RelativeLevenshteinDistance distanceMeasure)> _completePluginInfos;
		private IEnumerable<PluginInfo> _pluginInfos;

		public TextFilteredPlugins(IEnumerable<PluginInfo> pluginInfos)
		{
			this._completePluginInfos = pluginInfos.Select(p => (p, new RelativeLevenshteinDistance(p.Name))).ToList();

			this.PluginInfos = _completePluginInfos.Select(t => t.pluginInfo);

			AddPluginCommand = new GenericCommand(OnAddPlugin);
		}

		public IEnumerable<PluginInfo> PluginInfos {
			get { return _pluginInfos; }
			private set
			{
				_pluginInfos = value;
				NotifyPropertyChanged(nameof(PluginInfos));
			}
		}

		public GenericCommand AddPluginCommand { get; } 

		public void SetFilterText(string filterText)
		{
			// Compute lowest LD to that candidate
			var threshold = int.MaxValue;
			foreach ((var pluginInfo, var distanceMeasure) in _completePluginInfos)
			{
				threshold = Math.Min(threshold, distanceMeasure.Calculate(filterText));
			}
			// This allows a quarter of the remaining raw text length on top of the best distance.
			// For example, filter blur (4 letters) with best 0 gives 0 + 1 = 1.
			threshold = threshold + (int)(0.25 * (filterText.Length-threshold));

			// CurrentDistance holds the value computed in the loop above. OrderBy is stable, so
			// equal distances keep the original plugin order.
			this.PluginInfos = _completePluginInfos
				.Where(e => e.distanceMeasure.CurrentDistance <= threshold)
				.OrderBy(e => e.distanceMeasure.CurrentDistance)
				.Select(e => e.pluginInfo)
				.ToList();
		}

		public event Action<PluginInfo> AddPluginTriggered;
		void OnAddPlugin(object parameter) {
			// Any parameter that is not a PluginInfo is passed on as null.
			var pluginInfo = parameter as PluginInfo;
			AddPluginTriggered?.Invoke(pluginInfo);
		}

		public event PropertyChangedEventHandler PropertyChanged;
		void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
