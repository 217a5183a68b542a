// 040: the render-as list: the host's renderers as render items in a check box combo box (the named ones
// checked), each with its templates, then the render options with the dialog's strings.
using System;
using System.Linq;
using System.Windows.Forms;
using CalsaVel.Vegas;
using CalsaVel.Vegas.RenderAs;
using CalsaVel.Vegas.RenderAs.Controls;
using Host.Engine;

namespace Examples
{
    static class RenderAsExample
    {
        public static void Run(string[] checkedNames)
        {
            HostEngine engine = new HostEngine();
            Vegas vegas = new Vegas(engine.COM);
            // The engine and the Vegas object refer to each other: Vegas is built over engine.COM
            // and is set back as engine.Vegas before Renderers is read.
            engine.Vegas = vegas;
            using (Form form = new Form())
            {
                CheckBoxComboBox formats = new CheckBoxComboBox();
                formats.SetTitle("Formats");
                form.Controls.Add(formats);
                form.Show();
                foreach (Renderer renderer in vegas.Renderers)
                {
                    RenderItem item = new RenderItem(renderer);
                    foreach (RenderTemplate template in renderer.Templates)
                        item.Templates.Add(new PlateItem(template.Name, template.TemplateGuid));
                    // An item starts checked only when its Name exactly equals one of the
                    // arguments; names are compared case-sensitively.
                    formats.AddItem(item, checkedNames.Contains(item.Name) ? CheckState.Checked : CheckState.Unchecked);
                }
                // The check mark comes from GetSelectedItemsList, so it shows the state the combo
                // box holds, not the argument list.
                foreach (RenderItem item in formats.Items)
                    Console.WriteLine("[{0}] {1} ({2}): {3}", formats.GetSelectedItemsList().Contains(item) ? "x" : " ", item,
                        string.Join(" ", item.FileExtensions), string.Join(", ", item.Templates));
                Console.WriteLine("Checked: " + string.Join(", ", formats.GetSelectedItemsList().Cast<RenderItem>()));
            }
            Console.WriteLine("Options:");
            // Walks every option value from 0 up to RAO_NUM_OF_OPTIONS, which marks the count and
            // is not printed itself.
            for (RenderAsOption option = 0; option < RenderAsOption.RAO_NUM_OF_OPTIONS; option++)
                Console.WriteLine("  " + new RenderOption(option));
        }
    }
}
