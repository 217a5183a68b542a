namespace CalsaVel.RaldaVo.DeviceExp
{
    using System.Windows.Forms;
    

    /// <summary>
    /// Minimal system tool strip renderer.
    /// </summary>
    class MinimalRenderer : ToolStripSystemRenderer
    {
        /// <summary>
        /// Minimal border rendering: no border is drawn.
        /// </summary>
        /// <param name="e">The render event data.
        /// <seealso cref="ToolStripRenderer.OnRenderToolStripBorder(ToolStripRenderEventArgs)"/></param>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // DO NOTHING!
        }
    }
}
