using System.Windows.Forms;
using CalsaVel.RaldaVo.VideoEffectsUI;
using Xunit;

namespace ColorGradingWindow.Tests
{
    // The panel itself is WPF (no WPF on Mono); the screen-pick overlay it opens is Windows Forms.
    public class EyedropperAreaTests
    {
        [Fact]
        public void Screen_pick_overlay_builds_from_its_resources_and_takes_the_drag_bounds()
        {
            using (var area = new ScreenEyedropperArea())
            {
                Assert.Equal(FormBorderStyle.None, area.FormBorderStyle);
                Assert.False(area.ShowInTaskbar);
                area.Bounds = new System.Drawing.Rectangle(10, 20, 30, 40);
                Assert.Equal(30, area.Width);
                Assert.Equal(40, area.Height);
            }
        }
    }
}
