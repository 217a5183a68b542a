/*
 * Exercises the render-format check-box combo box and the render options against renderers
 * supplied by a HostEngine. xUnit builds a new instance per test, so each test gets its own
 * engine, Vegas object, form and combo from the constructor, and Dispose closes the form. Formats
 * turns the engine's renderers into RenderItems for the combo. List reaches the combo's inner
 * CheckedListBox so the tests can check its visibility, parent and height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.Vegas.RenderAs;
using CalsaVel.Vegas.RenderAs.Controls;
using Host.Engine;
using Xunit;

namespace CalsaVel.Vegas.RenderAs.Tests
{
    /// <summary>The render-as controls over the renderers of the host stand-in, shown under Xvfb.</summary>
    public class RenderAsControlsTests : IDisposable
    {
        private readonly HostEngine engine = new HostEngine();
        private readonly Vegas vegas;
        private readonly Form form = new Form();
        private readonly CheckBoxComboBox combo = new CheckBoxComboBox();

        public RenderAsControlsTests()
        {
            // vegas is built over engine.COM first and then handed back to the engine, so each
            // refers to the other before any renderer is read.
            vegas = new Vegas(engine.COM);
            engine.Vegas = vegas;
            form.Controls.Add(combo);
            form.Show();
            // Processes the window messages queued by Show so the form and combo are on screen
            // before a test clicks or measures them.
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
        }

        /// <summary>
        /// Builds one RenderItem per renderer, in the engine's order, each holding a PlateItem with
        /// the name and GUID of every template of that renderer.
        /// </summary>
        private List<RenderItem> Formats()
        {
            List<RenderItem> items = new List<RenderItem>();
            foreach (Renderer renderer in vegas.Renderers)
            {
                RenderItem item = new RenderItem(renderer);
                foreach (RenderTemplate template in renderer.Templates)
                    item.Templates.Add(new PlateItem(template.Name, template.TemplateGuid));
                items.Add(item);
            }
            return items;
        }

        private CheckedListBox List()
        {
            // Reads the private field m_checkListBox by reflection. If that field is renamed,
            // GetField returns null and this line throws NullReferenceException instead of failing
            // an assertion.
            return (CheckedListBox)typeof(CheckBoxComboBox).GetField("m_checkListBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(combo);
        }

        [Fact]
        public void FormatsOfTheHostAreListedCheckedAndReported()
        {
            List<RenderItem> formats = Formats();
            Assert.Equal(new[] { "MP4 (AVC/AAC)", "MP4 (HEVC/AAC)", "MXF" }, formats.Select(f => f.Name));
            Assert.True(formats[0].SupportsVideo && formats[0].SupportsAudio && !formats[0].CanEditTemplates);
            Guid p720 = formats[0].Templates.First(t => t.Name == "Internet 720p").Guid;
            // Assert.Same shows that FindPlate returns the PlateItem already in Templates, not a
            // new one. The next line shows that another renderer's FindPlate returns null for the
            // same GUID.
            Assert.Same(formats[0].Templates.First(t => t.Name == "Internet 720p"), formats[0].FindPlate(p720));
            Assert.Null(formats[1].FindPlate(p720));
            Assert.Equal(formats[0].Templates.Select(t => t.Guid), formats[0].GetTemplateGuidList());

            combo.SetTitle("Formats");
            combo.AddItem(formats[0], CheckState.Checked);
            combo.AddItem(formats[1], CheckState.Unchecked);
            Assert.Equal(new object[] { formats[0] }, combo.GetSelectedItemsList().Cast<object>());

            // the list opens below the button in the form, and reports checks once it has been opened
            Button expand = combo.Controls.OfType<Button>().Single();
            expand.PerformClick();
            Assert.True(List().Visible);
            Assert.Same(form, List().Parent);
            List<ItemCheckEventArgs> changes = new List<ItemCheckEventArgs>();
            // The handler is attached only after the list is open and the first checks are in, so
            // the one event recorded is the check of index 1.
            combo.SelectionChanged += (s, e) => changes.Add(e);
            combo.SetItemCheckState(1, CheckState.Checked);
            Assert.Equal(1, changes.Single().Index);
            Assert.Equal(formats.Take(2), combo.GetSelectedItemsList().Cast<RenderItem>());

            // Collapsing hides the list and shrinks the combo back to the height of its expand
            // button.
            combo.SetExpandStatus(false);
            Assert.False(List().Visible);
            Assert.Equal(expand.Height, combo.Height);
        }

        [Fact]
        public void ADisabledItemCannotBeCheckedButCanBeUnchecked()
        {
            List<RenderItem> formats = Formats();
            combo.AddItem(formats[0], CheckState.Checked);
            combo.AddItem(formats[1], CheckState.Unchecked);
            combo.DisableItem(0);
            combo.DisableItem(1);

            // With both items disabled, checking item 1 is ignored while unchecking item 0 goes
            // through, leaving nothing selected. Re-checking item 0 is then ignored too.
            combo.SetItemCheckState(1, CheckState.Checked);
            combo.SetItemCheckState(0, CheckState.Unchecked);
            Assert.Empty(combo.GetSelectedItemsList().Cast<object>());
            combo.SetItemCheckState(0, CheckState.Checked);
            Assert.Empty(combo.GetSelectedItemsList().Cast<object>());

            combo.EnableItem(1);
            combo.SetItemCheckState(1, CheckState.Checked);
            Assert.Equal(new[] { 1 }, combo.GetSelectedIndexList().Cast<int>());

            combo.ClearAllItems();
            Assert.Empty(combo.Items);
            // After ClearAllItems the inner list keeps a height of 23 rather than zero.
            Assert.Equal(23, List().Height);
        }

        [Fact]
        public void OptionsTakeTheDialogsStrings()
        {
            RenderOption option = new RenderOption(RenderAsOption.RAO_SAVE_PROJECT_MARKERS);
            Assert.Equal("Save project markers in media file", option.ToString());
            option.SetCheckState(true);
            Assert.True(option.IsChecked());
            // Building an option from RAO_NUM_OF_OPTIONS throws IndexOutOfRangeException from the
            // constructor.
            Assert.Throws<IndexOutOfRangeException>(() => new RenderOption(RenderAsOption.RAO_NUM_OF_OPTIONS));
        }
    }
}
