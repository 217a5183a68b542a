/*
 * Registers one Tools command with the host that opens the plugin manager panel. InitializeModule
 * must run before the command fires, because the handlers use the stored host reference. Invoking
 * the command activates an existing panel by name and creates and loads a new
 * PluginManagerDockableView only when none is found. The menu popup handler marks the command as
 * checked while the panel exists.
 */
using CalsaVel.Vegas;
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Localization;
using CalsaVel.Vegas.PluginManager.Model;
using CalsaVel.Vegas.PluginManager.View;
using CalsaVel.Vegas.PluginManager.Wrapper;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalsaVel.Vegas.PluginManager
{
    public class PluginManagerModule : ICustomCommandModule
    {
        private CustomCommand _openPluginManagerCommand = new CustomCommand(CommandCategory.Tools, "PluginManagerCommand");

        internal Vegas _vegas;
        // typed by its base so the module loads where WPF is missing (Mono): the view only fails when invoked
        internal DockableControl hdv;

        /// <summary>The dock view's instance name, which PluginManagerDockableView passes to its base.</summary>
        private static readonly string PluginManagerViewName = CalsaVel.Vegas.PluginManager.Localization.PluginManager.Title;

        public void InitializeModule(Vegas vegas)
        {
            _vegas = vegas;
        }

        ~PluginManagerModule()
        {
            if (hdv != null) hdv.Dispose();
        }

        public ICollection GetCustomCommands()
        {
            _openPluginManagerCommand.DisplayName = CalsaVel.Vegas.PluginManager.Localization.PluginManager.Title;
            // Wires the invoke and popup handlers to the single command instance that is created
            // along with the module.
            _openPluginManagerCommand.Invoked += HandleInvoked;
            _openPluginManagerCommand.MenuPopup += HandleMenuPopup;
            _openPluginManagerCommand.CanAddToMenu = false;
            return new CustomCommand[]
            {
                _openPluginManagerCommand
            };
        }

        private void HandleInvoked(object sender, EventArgs args)
        {
            // ActivateDockView returns false when no panel with this name is docked, and that is
            // the only case in which a new view is built. Creation errors are logged with the full
            // exception text instead of propagating to the host.
            if (_vegas.ActivateDockView(PluginManagerViewName) == false)
            {
                try
                {
                    hdv = new PluginManagerDockableView(_vegas);
                    _vegas.LoadDockView(hdv);
                }
                catch (Exception e)
                {
                    _vegas.LogEvent("PluginManager Init Failed: " + e.ToString());
                }
            }
        }

        private void HandleMenuPopup(object sender, EventArgs args)
        {
            _openPluginManagerCommand.Checked = _vegas.FindDockView(PluginManagerViewName);
        }
    }
}
