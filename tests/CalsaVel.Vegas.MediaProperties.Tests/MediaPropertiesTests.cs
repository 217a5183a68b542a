/*
 * Runs the media properties module's registration and its settings persistence against a
 * HostEngine. The constructor points XDG_DATA_HOME at a new temporary folder before it builds the
 * engine, so the settings file lands inside that folder. Dispose resets the static Persistence
 * state, restores the old variable and deletes the folder, so no settings carry over into the next
 * fact. The host collection keeps these facts from running in parallel with the other classes in
 * that collection.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using CalsaVel.Vegas;
using CalsaVel.Vegas.MediaProperties;
using Host.Engine;
using Xunit;

namespace MediaPropertiesTests
{
    /// <summary>
    /// The media properties module as the host joins it. Its dialog and pages are WPF, which Mono
    /// lacks: what runs here is the module's registration and its settings.
    /// </summary>
    [Collection("host")]
    public class MediaPropertiesTests : IDisposable
    {
        private readonly string dataHome;
        private readonly string oldDataHome;
        private readonly HostEngine engine;
        private readonly Vegas vegas;

        public MediaPropertiesTests()
        {
            // Saved before overwriting, possibly as null, so Dispose can put it back; setting null
            // removes the variable again.
            oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            dataHome = Path.Combine(Path.GetTempPath(), "036data-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            engine = new HostEngine();
            vegas = new Vegas(engine.COM);
            engine.Vegas = vegas;
        }

        public void Dispose()
        {
            Persistence.Reset();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            if (Directory.Exists(dataHome))
                Directory.Delete(dataHome, true);
        }

        /// <summary>
        /// Evaluated on each read from the application data path, which the assertion on StartsWith
        /// ties to the temporary XDG_DATA_HOME.
        /// </summary>
        private string SettingsPath => Path.Combine(vegas.GetApplicationDataPath(Environment.SpecialFolder.LocalApplicationData), "MediaProperties.settings");

        [Fact]
        public void ModuleRegistersItsCommandAndPersistsTheDialogSettings()
        {
            var loader = new Host.ModuleLoader(vegas);
            loader.LoadModules(typeof(MediaPropertiesModule).Assembly);
            CustomCommand command = loader.Find("MediaProperties");
            Assert.NotNull(command);
            Assert.Equal(CommandCategory.EditController, command.Category);

            Persistence.Settings.SelectedTab = @"\Video\clip.mp4";
            Persistence.Settings.DialogWidth = 800;
            Persistence.Save();
            Assert.StartsWith(dataHome, SettingsPath);
            Assert.True(File.Exists(SettingsPath));

            // Reset brings back the defaults, whose tab is \Media, so the Load that follows is
            // what restores the saved tab and width.
            Persistence.Reset();
            Assert.Equal(@"\Media", Persistence.Settings.SelectedTab);
            Persistence.Load();
            Assert.Equal(@"\Video\clip.mp4", Persistence.Settings.SelectedTab);
            Assert.Equal(800, Persistence.Settings.DialogWidth);
        }

        [Fact]
        public void ResetPreferencesIgnoreTheSavedSettingsButSaveOverwritesThem()
        {
            Persistence.Settings.DialogHeight = 500;
            new PersistenceLoadSave(vegas).Save();
            Persistence.Reset();

            // With IsResetPrefs set, Load ignores the file saved above and keeps the default
            // height of 720.
            vegas.IsResetPrefs = true;
            var loadSave = new PersistenceLoadSave(vegas);
            loadSave.Load();
            Assert.Equal(720, Persistence.Settings.DialogHeight);

            // This Save runs while the flag is still set, so it writes the defaults over the file;
            // the final Load with the flag cleared reads 720 back.
            loadSave.Save();
            vegas.IsResetPrefs = false;
            // A non-default value set just before Load shows that Load replaces it.
            Persistence.Settings.DialogHeight = 1;
            new PersistenceLoadSave(vegas).Load();
            Assert.Equal(720, Persistence.Settings.DialogHeight);
        }

        [Fact]
        public void UnreadableSettingsKeepTheDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            // Truncated XML: Load does not throw and leaves the default width of 1024.
            File.WriteAllText(SettingsPath, "<MediaPropertiesSettings><DialogWidth>wide");
            new PersistenceLoadSave(vegas).Load();
            Assert.Equal(1024, Persistence.Settings.DialogWidth);
        }
    }
}
