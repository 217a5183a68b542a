/*
 * Drives the welcome dialog's controllers through the wrapper and checks what they leave behind in
 * the host: project video settings, preferences, the recent-projects list and the opened project.
 * The constructor builds the engine and the Vegas object and points each at the other before the
 * wrapper is made. It also creates a temp folder for project files, which Dispose deletes with
 * everything in it. xUnit makes a new instance for each test, so each test gets fresh host state
 * and its own folder. The "host" collection keeps this class from running in parallel with other
 * classes in that collection.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using CalsaVel.Vegas;
using CalsaVel.Vegas.WelcomeDialog;
using Host.Engine;
using Xunit;

namespace WelcomeDialogTests
{
    /// <summary>
    /// The welcome dialog's controllers over the host stand-in, as the module wires them. The dialog
    /// and its pages are WPF, which Mono lacks.
    /// </summary>
    [Collection("host")]
    public class WelcomeDialogTests : IDisposable
    {
        private readonly HostEngine engine;
        private readonly Vegas vegas;
        private readonly VegasWrapper wrapper;
        private readonly string folder;

        public WelcomeDialogTests()
        {
            engine = new HostEngine();
            vegas = new Vegas(engine.COM);
            // The engine and the Vegas object refer to each other. The controllers reach this pair
            // only through the wrapper built on it.
            engine.Vegas = vegas;
            wrapper = new VegasWrapper(vegas);
            // The "N" format gives 32 hex digits with no dashes, so each instance gets its own
            // folder under the temp path.
            folder = Path.Combine(Path.GetTempPath(), "029-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Deleting recursively also removes the .veg files that the recent-projects test saves
            // here.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ModuleRegistersItsCommand()
        {
            var loader = new Host.ModuleLoader(vegas);
            loader.LoadModules(typeof(WelcomeDialogModule).Assembly);
            CustomCommand command = loader.Find("WelcomeDialog");
            Assert.NotNull(command);
            // The command is found under "WelcomeDialog" but is not offered for menus.
            Assert.False(command.CanAddToMenu);
        }

        [Fact]
        public void NewProjectGetsTheChosenResolutionAndFrameRate()
        {
            var controller = new NewProjectController(wrapper);
            ProjectProperties created = null;
            // The handler captures the argument so that Assert.Same can prove the very object
            // given to TriggerCreateNewProject is passed on.
            controller.ProjectCreated += properties => created = properties;
            var chosen = new ProjectProperties { Resolution = ProjectPresets.UseCases.Portrait.FullHD, FrameRate = ProjectPresets.FrameRateTypes.Drop.FPS30p };

            controller.TriggerCreateNewProject(chosen);

            Assert.Same(chosen, created);
            Assert.Equal(1080, vegas.Project.Video.Width);
            Assert.Equal(1920, vegas.Project.Video.Height);
            // The portrait Full HD preset swaps width and height to 1080 by 1920. The FPS30p rate
            // of the Drop family is 30000/1001, about 29.970030, compared here to 6 decimal
            // places.
            Assert.Equal(30000.0 / 1001, vegas.Project.Video.FrameRate, 6);
            Assert.Equal(false, engine.Values["SuppressUndoBlockCheck"]);
        }

        [Fact]
        public void NewProjectChoicesArePreferencesReadBack()
        {
            var controller = new NewProjectController(wrapper);
            controller.SaveProjectSettings(new NewProjectSettings { UseCaseIndex = 2, ResolutionIndex = 1, FrameRateTypeIndex = 1, FrameRateIndex = 4 });

            // A second controller on a new wrapper reads the same four indexes back. This shows
            // they live in Vegas preferences, not in the controller; the frame rate index 4 is
            // stored under WelcomeDialogNewProjectFrameRateIndex.
            NewProjectSettings read = new NewProjectController(new VegasWrapper(vegas)).LoadProjectSettings();
            Assert.Equal(new[] { 2, 1, 1, 4 }, new[] { read.UseCaseIndex, read.ResolutionIndex, read.FrameRateTypeIndex, read.FrameRateIndex });
            Assert.Equal(4, vegas.GetPreference(TPreferenceIntType.WelcomeDialogNewProjectFrameRateIndex));
        }

        [Fact]
        public void ShowOnStartUpIsSavedAndReportedOnceWhenChanged()
        {
            vegas.SetPreference(TPreferenceBOOLType.DialogControlsDisplayShowOnStartup, true);
            var controller = new WelcomeDialogController(wrapper);
            int changes = 0;
            // The handler itself asserts false, so a report of true would fail the test as well as
            // raise the count.
            controller.ShowOnStartUpChanged += value => { changes++; Assert.False(value); };

            controller.ShowOnStartUp = false;
            controller.TriggerFinished();
            Assert.False(vegas.GetPreference(TPreferenceBOOLType.DialogControlsDisplayShowOnStartup));
            Assert.Equal(1, changes);

            // toggled back and forth: no change to report
            var again = new WelcomeDialogController(wrapper);
            again.ShowOnStartUpChanged += value => changes++;
            again.ShowOnStartUp = true;
            again.ShowOnStartUp = false;
            // This controller starts with the preference already false. Setting true and then
            // false ends where it began, so finishing reports nothing and the count stays 1.
            again.TriggerFinished();
            Assert.Equal(1, changes);
        }

        [Fact]
        public void RecentProjectsListTheExistingFilesAndOpenOne()
        {
            string first = Path.Combine(folder, "first.veg");
            string second = Path.Combine(folder, "second.veg");
            Assert.True(vegas.Project.SaveProject(first));
            Assert.True(vegas.Project.SaveProject(second));
            engine.RecentProjects.Clear();
            // the host's list holds four files
            engine.RecentProjects.AddRange(new[] { second, Path.Combine(folder, "gone.veg"), first, Path.Combine(folder, "moved.veg"), Path.Combine(folder, "beyond.veg") });
            // beyond.veg is made to exist, yet the expected list holds only second.veg and
            // first.veg, in the host's order. gone.veg and moved.veg never exist on disk and are
            // left out.
            File.WriteAllText(Path.Combine(folder, "beyond.veg"), "");

            var controller = new OpenProjectController(wrapper);
            Assert.Equal(new[] { "second.veg", "first.veg" }, controller.RecentProjects.Select(p => p.Name));

            int opened = 0;
            controller.RecentProjectOpened += () => opened++;
            // Index 1 is first.veg. Opening it raises RecentProjectOpened once and makes it the
            // project's file path.
            controller.TriggerOpenProject(controller.RecentProjects[1]);
            Assert.Equal(1, opened);
            Assert.Equal(first, vegas.Project.FilePath);
        }

        [Fact]
        public void ResolutionAndFrameRateFormats()
        {
            // en-US fixes the decimal point, so "23.976" does not depend on the machine's culture.
            CultureInfo us = new CultureInfo("en-US");
            Assert.Equal("3840 x 2160", string.Format(us, "{0}", ProjectPresets.UseCases.Widescreen.UltraHD));
            Assert.Equal("23.976", string.Format(us, "{0:G}", ProjectPresets.FrameRateTypes.Drop.FPS24p));
            Assert.Equal("1001", string.Format(us, "{0:D}", ProjectPresets.FrameRateTypes.Drop.FPS24p));
            // X is not a format these presets accept, so string.Format throws FormatException.
            Assert.Throws<FormatException>(() => string.Format(us, "{0:X}", ProjectPresets.UseCases.Square.HD));
        }
    }
}
