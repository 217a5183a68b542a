/*
 * Builds the plugin manager's category tree from the plugins collected from Vegas. The roots are a
 * search page, a favorites page, then one page per vendor that has plugins. Each vendor page holds
 * a tab per plugin type and, when a type spans several groups, a tab per group. Every page shares
 * one Plugins view and, when selected, sets that view's DataContext to its own list model.
 * Selection changes in the view and add requests from any model are passed outward through this
 * class's two events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Localization;
using CalsaVel.Vegas.PluginManager.View;
using CalsaVel.Vegas.VegasControls;

namespace CalsaVel.Vegas.PluginManager.Model
{
    public class PluginCategoriesTree
    {
        private PluginManagerConfig _config;
        /// <summary>
        /// The single view reused as ContentPage by every tab; only its DataContext changes between
        /// tabs.
        /// </summary>
        private View.Plugins _pluginsView;
        
        public PluginCategoriesTree(PluginManagerConfig config)
        {
            _config = config;
            _pluginsView = new View.Plugins(_config);
            // Passes the view's selection outward, so owners subscribe only here.
            _pluginsView.SelectedPluginChanged += plugin => SelectedPluginChanged?.Invoke(plugin);
            InitializePlugins();
        }

        public ObservableCollection<TabTreePage> RootNodes { get; } = new ObservableCollection<TabTreePage>();

        public event Action<PluginInfo> SelectedPluginChanged;
        public event Action<PluginInfo> AddPluginTriggered;
        

        private void InitializePlugins()
        {
            var pluginInfos = PluginCollector.CollectPluginInfos(_config.Vegas);
            // Favorites tracking starts on the collected list before any page is built.
            _config.Favorites.InitializeTracking(pluginInfos);
            
            // RootNodes order is fixed: search, favorites, then vendor pages.
            RootNodes.Add(CreateSearchTabPage(pluginInfos));
            RootNodes.Add(CreateFavoritesTabPage(pluginInfos));
                
            foreach (TabTreePage vendorTabPage in CreateVendorTabPages(pluginInfos))
            {
                RootNodes.Add(vendorTabPage);
            }
        }
        
        private TabTreePage CreateSearchTabPage(IEnumerable<PluginInfo> pluginInfos)
        {
            var textContent = new TabTreePageContent.TextBoxContent{ Placeholder = Localization.PluginManager.SearchTabPlaceholder};
            TabTreePage tabPage = new TabTreePage(nodeID: "SEARCH")
            {
                Content = textContent,
                Icon = Icons.Search,
                ContentPage = _pluginsView,
            };

            // Built once, so the same filtered model is reused on every selection and the filter
            // survives switching tabs.
            var pluginsModel = new TextFilteredPlugins(pluginInfos);
            
            // Each edit is stored in the dialog settings and applied to the filter.
            textContent.TextChanged += text =>
            {
                _config.DialogSettings.SearchText = text;
                pluginsModel.SetFilterText(text);
            } ;

            // The handler is attached first so that, if assigning the restored text raises
            // TextChanged, the saved search is also applied to the filter.
            textContent.Text = _config.DialogSettings.SearchText;
            
            pluginsModel.AddPluginTriggered += plugin => AddPluginTriggered?.Invoke(plugin);
            
            tabPage.Selected += () =>
            {
                _pluginsView.DataContext = pluginsModel;
            };
            
            return tabPage;
        }
        
        private TabTreePage CreateFavoritesTabPage(IEnumerable<PluginInfo> pluginInfos)
        {
            var titleContent = new TabTreePageContent.TitleContent{ Title = Localization.PluginManager.FavoritesTabTitle};
            TabTreePage tabPage = new TabTreePage(nodeID: "FAVORITES")
            {
                Content = titleContent,
                Icon = Icons.Favorites,
                ContentPage = _pluginsView,
            };
            
            // Unlike the other pages, the favorites list is rebuilt on every selection, so plugins
            // marked or unmarked since the last visit are reflected. Each selection creates a
            // fresh model and subscription.
            tabPage.Selected += () =>
            {
                var favoritePlugins = pluginInfos.Where(p => p.IsFavorite).ToList();
                var pluginsModel = new Plugins(favoritePlugins);
                pluginsModel.AddPluginTriggered += plugin => AddPluginTriggered?.Invoke(plugin);
                _pluginsView.DataContext = pluginsModel;
            };
            
            return tabPage;
        }

        private IEnumerable<TabTreePage> CreateVendorTabPages(IEnumerable<PluginInfo> pluginInfos)
        {
            // GroupJoin keeps the order of Vendors.All and pairs each vendor with its plugins.
            // Vendors without plugins are skipped below, so no empty vendor tabs appear.
            var vendorInfoGroups = Vendors.All.GroupJoin(pluginInfos, 
                vendor => vendor, 
                pluginInfo => pluginInfo.Vendor, 
                (vendor, vendorPluginInfos) => (vendorInfo: vendor, pluginInfos: vendorPluginInfos));

            foreach (var vendorInfoGroup in vendorInfoGroups)
            {
                if (vendorInfoGroup.pluginInfos.Any())
                {
                    yield return CreateTabPage(
                        vendorInfoGroup.vendorInfo,
                        vendorInfoGroup.pluginInfos);
                }
            }
        }

        private TabTreePage CreateTabPage(
            VendorInfo vendorInfo,
            IEnumerable<PluginInfo> pluginInfos)
        {
            string nodeId = vendorInfo.Name;
            
            // The vendor page lists all of that vendor's plugins. Type sub-pages follow the order
            // of PluginTypes.All, and only types that have plugins get a tab.
            TabTreePage tabPage = CreateTabPage(nodeId, vendorInfo.Name, vendorInfo.Icon, pluginInfos);

            var pluginTypeInfoGroups = PluginTypes.All.GroupJoin(pluginInfos, 
                pluginTypeInfo => pluginTypeInfo,
                pluginInfo => pluginInfo.Type, 
                (pluginTypeInfo, pluginTypeInfoPlugins) => (pluginTypeInfo, pluginInfos: pluginTypeInfoPlugins));

            foreach (var pluginTypeInfoGroup in pluginTypeInfoGroups)
            {
                if (pluginTypeInfoGroup.pluginInfos.Any())
                {
                    tabPage.Tabs.Add(CreateTabPage(
                        vendorInfo,
                        pluginTypeInfoGroup.pluginTypeInfo,
                        pluginTypeInfoGroup.pluginInfos));
                }
            }

            return tabPage;
        }

        private TabTreePage CreateTabPage(
            VendorInfo vendorInfo,
            PluginTypeInfo pluginTypeInfo,
            IEnumerable<PluginInfo> pluginInfos)
        {
            string nodeId = pluginTypeInfo.Name;

            TabTreePage tabPage = CreateTabPage(nodeId, pluginTypeInfo.Name, pluginTypeInfo.Icon, pluginInfos);
                
            // Groups by the vendor-adjusted group name, so names the vendor maps to the same value
            // share one tab.
            var groupedPlugins = pluginInfos.GroupBy(info => vendorInfo.AdjustGroupName(info.Group))
                .Select(group => (group: group.Key, pluginInfos: group));

            // A single group adds no sub-tabs; the type page alone already lists those plugins.
            if (groupedPlugins.Count() > 1)
            {
                foreach (var groupedPluginInfos in groupedPlugins)
                {
                    if (groupedPluginInfos.pluginInfos.Any())
                    {
                        tabPage.Tabs.Add(CreateTabPage(
                            pluginTypeInfo,
                            groupedPluginInfos.group,
                            groupedPluginInfos.pluginInfos));
                    }
                }
            }

            return tabPage;
        }

        private TabTreePage CreateTabPage(
            PluginTypeInfo pluginTypeInfo,
            string groupName,
            IEnumerable<PluginInfo> pluginInfos)
        {
            // The node ID replaces each backslash with a space while the title keeps the raw name,
            // e.g. "Blur\Fast" gets the ID "Blur Fast".
            return CreateTabPage(
                nodeID: groupName.Replace("\\", " "),
                title: groupName,
                pluginTypeInfo.Icon,
                pluginInfos);
        }

        /// <summary>
        /// Shared builder for vendor, type and group pages. It materializes the list once with
        /// ToList, wires the model's add requests to AddPluginTriggered, and points the shared view
        /// at the model when the page is selected.
        /// </summary>
        private TabTreePage CreateTabPage(
            string nodeID,
            string title, 
            System.Windows.DataTemplate icon, 
            IEnumerable<PluginInfo> pluginInfos)
        {
            TabTreePage tabPage = new TabTreePage(nodeID)
            {
                Content = new TabTreePageContent.TitleContent { Title = title},
                Icon = icon,
                ContentPage = _pluginsView,
            };
            
            var pluginsModel = new Plugins(pluginInfos.ToList());
            pluginsModel.AddPluginTriggered += plugin => AddPluginTriggered?.Invoke(plugin);
            
            tabPage.Selected += () =>
            {
                _pluginsView.DataContext = pluginsModel;
            };
            
            return tabPage;
        }
    }
}
