// 006: the text colorizer colours the selection of a rich text box as a user does it, through the colour
// picker that its text colour button opens; the result is the box's RTF with the colorizer's alpha data.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalsaVel.RaldaVo.VideoEffectsUI;

namespace Examples
{
    static class ColorizeExample
    {
        public static string Run(string text, int start, int length, Color colour, double alpha)
        {
            using (Form form = new Form())
            {
                RichTextBox box = new RichTextBox { Text = text, Top = 40 };
                TextColorizer colorizer = new TextColorizer { TargetRichTextBox = box };
                form.Controls.Add(colorizer);
                form.Controls.Add(box);
                form.Show();
                Application.DoEvents();
                box.Select(start, length);

                ((Button)colorizer.Controls[0]).PerformClick();
                PopupColor picker = Application.OpenForms.OfType<PopupColor>().Single();
                picker.ColorSpace = ColorSpace.RGBA;
                TrackBar[] sliders = picker.Controls[0].Controls.OfType<TrackBar>().ToArray();
                double[] values = { colour.R / 255.0, colour.G / 255.0, colour.B / 255.0, alpha };
                for (int i = 0; i < sliders.Length; i++)
                    sliders[i].Value = (int)Math.Round(values[i] * sliders[i].Maximum);
                picker.Close();
                Application.DoEvents();
                return colorizer.AddAlphaDataToRtf(box.Rtf);
            }
        }
    }
}
