/*
 * Registers a command that opens the text-based editing dock view and ties the view's lifetime to
 * hub login. InitializeModule stores the host, listens for AppInitialized and creates an asset
 * manager. The asset manager's change event closes an open view once the user is no longer logged
 * in. Invoking the command does nothing before the app has initialized. It activates an existing
 * view when ActivateDockView succeeds. Otherwise it checks hub access and only then creates and
 * loads a new view.
 */
using System.Collections;
using System;
using CalsaVel.Vegas;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using CalsaVel.Vegas.Ai.TextBasedEditing;
using System.Windows;
using Belrinor.Hub.Sdk.SdkInterface;
using CalsaVel.Vegas.VegasUtilities;
using Timer = System.Threading.Timer;            

namespace CalsaVel.Vegas.Ai
{
    public class TextBasedEditingHolder : ICustomCommandModule
    {
        internal Vegas _Vegas;
        internal TextBasedEditingView _textBasedEditingView;
        /// <summary>
        /// Set by AppInitialized. Until then HandleInvoked ignores the command.
        /// </summary>
        internal bool _isVegasAppInitialized = false;
        private MxAssetManager assetManager;

        public void InitializeModule(Vegas vegas)
        {
            _Vegas = vegas;
            _Vegas.AppInitialized += Handle_VegasAppInitialized;            
            SetupAssetManagerIfNeeded();
        }
        private void Handle_VegasAppInitialized(object sender, EventArgs e)
        {
            _isVegasAppInitialized = true;
        }

        ~TextBasedEditingHolder()
        {
            _textBasedEditingView?.Dispose();
        }

        /// <summary>
        /// Passed as name and folder to MxAssetManager. The folder resolves to VEGAS\HubDB under
        /// the user's roaming application data.
        /// </summary>
        internal string hubDBName = "VegasDMAM";
        internal string hubDBPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VEGAS", "HubDB");

        private readonly CustomCommand openTextBasedEditingGuiCommand = new CustomCommand(CommandCategory.Window, "TextbasedEditingPaneCommand");
        public ICollection GetCustomCommands()
        {
            // The command is offered to the host with menu, toolbar and keybinding placement all
            // switched off.
            openTextBasedEditingGuiCommand.DisplayName = "TextBasedEditingView";
            openTextBasedEditingGuiCommand.Invoked += HandleInvoked;
            openTextBasedEditingGuiCommand.CanAddToMenu = false;
            openTextBasedEditingGuiCommand.CanAddToToolbar = false;
            openTextBasedEditingGuiCommand.CanAddToKeybindings = false;

            return new CustomCommand[] { openTextBasedEditingGuiCommand };
        }

        private void HandleInvoked(object sender, EventArgs args)
        {
            if (_isVegasAppInitialized)
            {
                // A new view is built only when ActivateDockView returns false.
                if (!_Vegas.ActivateDockView("TextBasedEditingView") )
                {                    
                    // Queued on the WPF dispatcher so the login dialog and message boxes run on
                    // the UI thread (the calling thread's one in a host without a WPF application).
                    // The handler returns before the checks finish.
                    (System.Windows.Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher).InvokeAsync(async () =>
                    {
                        try
                        {
                            // A fresh HubServices is created for each invocation. When access is
                            // denied, _textBasedEditingView is left unchanged. Exceptions from the
                            // check or from building the view are logged rather than left to the
                            // dispatcher.
                            CalsaVel.Vegas.Ai.TextBasedEditing.HubServices hubServices = new CalsaVel.Vegas.Ai.TextBasedEditing.HubServices();
                            bool allowed = await hubServices.HubAccessAllowed(_Vegas);
                            if (allowed)
                            {
                                _textBasedEditingView = new TextBasedEditingView();
                                _Vegas.LoadDockView(_textBasedEditingView);
                            }                            
                        }
                        catch (Exception e)
                        {
                            _Vegas.LogEvent("TextBasedEditingView Init Failed: " + e.ToString());
                        }
                    });                    
                }
            }
        }
        private void HandleMenuPopup(object sender, EventArgs args)
        {
            // Marks the command checked while a dock view with that name is found.
            openTextBasedEditingGuiCommand.Checked = _Vegas.FindDockView("TextBasedEditingView");
        }


        /// <summary>
        /// The asset manager is created only once. Each change event sets the provider again and
        /// re-reads the login state. When the user is logged out, an open, undisposed view is
        /// closed. Exceptions are swallowed so the handler never throws back into the asset
        /// manager.
        /// </summary>
        private void SetupAssetManagerIfNeeded()
        {
            if (assetManager == null)
            {
                assetManager = new MxAssetManager(hubDBName, hubDBPath, false);
                assetManager.ChangeEvent += () => 
                { 
                    try
                    {
                        HubLoginState.Instance.SetAuthenticationProvider();
                        bool loggedIn = HubLoginState.Instance.IsLoggedIn();

                        if (!loggedIn && (_textBasedEditingView != null && !_textBasedEditingView.IsDisposed))
                        {
                            _textBasedEditingView.Close();
                        }
                    }
                    catch (Exception)
                    {}
                };
            }
        }
    }
}
