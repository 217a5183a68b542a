/*
 * Registers a custom command that opens the media properties dialog, and runs the dialog when that
 * command is invoked. InitializeModule sets the culture, hooks the settings file into
 * Persistence's load and save events, and then configures the command, which GetCustomCommands
 * hands to the host. Each invocation loads settings, builds a controller and window, fills the
 * tabs through PageFactory, shows the window modally, and saves settings once it closes. On
 * Windows the static constructor also sets the WPF default language from the current culture.
 */
using CalsaVel.Vegas.MediaProperties.Localization;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;

namespace CalsaVel.Vegas.MediaProperties
{
    public class MediaPropertiesModule : ICustomCommandModule
    {       
        #region Attributes
        
        internal Vegas _vegas;

        /// <summary>
        /// Kept across invocations: an invocation whose arguments carry no IMediaProperties reuses
        /// the one stored by an earlier invocation.
        /// </summary>
        private IMediaProperties _properties;

        private CustomCommand _openMediaPropertiesGuiCommand = new CustomCommand(CommandCategory.EditController, "MediaProperties");
        #endregion

        #region Methods

        public void InitializeModule(Vegas vegas)
        {
            _vegas = vegas;

            CultureInfo.CurrentCulture = _vegas.AppCultureInfo;

            InitializePersistence();
            InitializeCommands();
        }
        
        private void InitializePersistence()
        {
            PersistenceLoadSave persistenceLoadSave = new PersistenceLoadSave(_vegas);
            Persistence.LoadTriggered += persistenceLoadSave.Load;
            Persistence.SaveTriggered += persistenceLoadSave.Save;
        }                
        
        private void InitializeCommands()
        {
            _openMediaPropertiesGuiCommand.DisplayName = Localization.MediaProperties.Title;
            _openMediaPropertiesGuiCommand.Invoked += CreateCommandCallback();
            _openMediaPropertiesGuiCommand.CanAddToMenu = false;
        }

        public System.Collections.ICollection GetCustomCommands()
        {
            return new CustomCommand[] { _openMediaPropertiesGuiCommand };
        }

        static MediaPropertiesModule()
        {
            // There is no WPF off Windows (Mono): the module still registers its command there.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                OverrideLanguage();
        }

        private static void OverrideLanguage()
        {
            // A static constructor runs once per type, which fits OverrideMetadata accepting only
            // one override for FrameworkElement.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        private void HandleInvoked(object sender, EventArgs args)
        {
            try
            {
                Persistence.Load();

                VegasWrapper.IVegas VegasWrapper = new VegasWrapper.Vegas(_vegas);
                
                if (args is CustomCommand.CustomScriptArgs scriptArgs && scriptArgs.ArgsObj is IMediaProperties properties)
                {
                    _properties = properties;
                }
                
                MediaPropertiesController controller = new MediaPropertiesController(VegasWrapper, Persistence.Settings, _properties);

                MediaProperties mediaProperties = new MediaProperties(controller);

                // create the tabs
                PageFactory pageFactory = new PageFactory(_properties);
                pageFactory.InitializeTabPages(mediaProperties);

                mediaProperties.InitializePersistence();

                WindowInteropHelper wih = new WindowInteropHelper(mediaProperties);
                // Setting the owner to the main window's handle makes the WPF window owned by the
                // host window, so the dialog stays in front of it.
                wih.Owner = _vegas.MainWindow.Handle;

                mediaProperties.ShowDialog();
            
                // Reached only after ShowDialog returns; if any earlier step throws, the catch
                // logs the message and the settings are not saved.
                Persistence.Save();
            }
            catch (Exception e)
            {
                _vegas.LogEvent("OpenMediaPropertiesCmd Init Failed: " + e.Message);
            }
        }
        #endregion

        #region CreateCommandCallbackd
        private EventHandler CreateCommandCallback()
        {
            return delegate(object sender, EventArgs args) { HandleInvoked(sender, args); };
        }
        #endregion
    }
}
