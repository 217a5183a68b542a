/*
 * Hosts the plugin manager as a dockable WPF panel. The constructor loads settings and favorites
 * from the local application data folder and wraps the host in a Wrapper.Vegas. It then builds the
 * model from that config and binds the model as the view's DataContext. If any of these steps
 * throws, the failure is logged and the panel is left without content. On disposal the wrapper is
 * released and both settings and favorites are saved, so changes made during the session persist.
 */
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Model;
using CalsaVel.Vegas.PluginManager.View;
using CalsaVel.Vegas.PluginManager.Wrapper;
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Drawing.Design;
using System.IO;

namespace CalsaVel.Vegas.PluginManager
{
    [DesignerCategory("Code")]
    public class PluginManagerDockableView : VegasControls.DockableControlWPF
    {
        private PluginManagerConfig _config;
        private PluginManagerView _pluginManagerView;
        private PluginManagerModel _pluginManagerModel;

        private bool _disposedValue;

        public PluginManagerDockableView(Vegas vegas)
            : base(Localization.PluginManager.Title)
        {
            try
            {
                _config = new PluginManagerConfig(new Wrapper.Vegas(vegas), LoadSettings(vegas), LoadFavorites(vegas));
                _pluginManagerModel = new PluginManagerModel(_config);
                _pluginManagerView = new PluginManagerView() { DataContext = _pluginManagerModel };
            }
            catch (Exception e)
            {
                vegas.LogEvent("PluginManager Init Failed: " + e.Message);
                // Returning here skips sizing and SetWPFChild. It also leaves _config null, so
                // Dispose neither disposes the wrapper nor saves anything.
                return;
            }

            DefaultFloatingSize = new Size(vegas.UIScale(800), vegas.UIScale(400));
            SetWPFChild(_pluginManagerView);
        }

        private DialogSettings LoadSettings(Vegas vegas)
        {
            string appDataPath = vegas.GetApplicationDataPath(Environment.SpecialFolder.LocalApplicationData);

            string filePath = Path.Combine(appDataPath, "PluginManager.settings");

            // When the host is resetting preferences, the stored settings are not loaded; a new
            // DialogSettings for the same path is built instead.
            if (!vegas.IsResetPrefs)
            {
                return DialogSettings.Load(filePath);
            }

            return new DialogSettings(filePath);
        }

        private Favorites LoadFavorites(Vegas vegas)
        {
            string appDataPath = vegas.GetApplicationDataPath(Environment.SpecialFolder.LocalApplicationData);
            string filePath = Path.Combine(appDataPath, "PluginManager.favorites");
            return CalsaVel.Vegas.PluginManager.Details.Favorites.Load(filePath);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // _config is null when construction failed, so this block runs only for a fully
                // built panel. The wrapper is disposed first, which unhooks its host event
                // subscriptions, and then settings and favorites are saved.
                if (disposing && _config != null)
                {
                    _config.Vegas.Dispose();
                    _config.DialogSettings.Save();
                    _config.Favorites.Save();
                    _config = null;
                }

                _disposedValue = true;
            }

            base.Dispose(disposing);
        }

        protected const uint IDW_PluginManager = 10;

        public override uint DockWindowID
        {
            get
            {
                return IDW_PluginManager;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
