/*
 * Checks that display strings come from the resources and that user presets are loaded from the
 * collection folder. The second test points XDG_CONFIG_HOME at a fresh temporary folder before
 * PersistencePath and Instance are read, so the preset folder lands under it. It writes two
 * presets and one malformed file, then expects only the two valid files as custom items and no
 * built-in items.
 */
using System;
using System.IO;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using CalsaVel.RaldaVo.TextGen.OFXInterop;
using Xunit;

namespace OFXInteropTests
{
    public class PresetTests
    {
        [Fact]
        public void DisplayStringsComeFromTheResource()
        {
            Assert.Equal("Text effects", ResManager.GetDisplayString(typeof(LocalMetaTextCollection), "_Collection"));
            Assert.Equal("Prelower basic", ResManager.GetDisplayString(typeof(LocalMetaTextCollection), "_Title01"));
        }

        [Fact]
        public void UserPresetsLoadFromTheCollectionFolder()
        {
            string home = Path.Combine(Path.GetTempPath(), "ofxinterop-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            string folder = Path.Combine(LocalMetaTextCollection.PersistencePath, "Text effects");
            Directory.CreateDirectory(folder);
            // b.xml is written before a.xml, so the order checked below does not follow write
            // order.
            File.WriteAllText(Path.Combine(folder, "b.xml"), "<MetaTextCollectionItem description=\"Zoom\" />");
            File.WriteAllText(Path.Combine(folder, "a.xml"), "<MetaTextCollectionItem description=\"Intro\" />");
            // A file that is not XML must be skipped rather than fail the whole load.
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "not a preset");
            try
            {
                LocalMetaTextCollection c = LocalMetaTextCollection.Instance;
                Assert.Equal("Text effects", c.Description);
                Assert.Empty(c.Items);
                Assert.Equal(2, c.CustomItems.Count);
                // "Intro" from a.xml comes first although its file was written second.
                Assert.Equal("Intro", c.CustomItems[0].Description);
                Assert.Equal(Path.Combine(folder, "a.xml"), c.CustomItems[0].FileSource);
            }
            finally
            {
                // The temporary home is removed even when an assertion fails; the environment
                // variable stays set.
                Directory.Delete(home, true);
            }
        }
    }
}
