namespace CalsaVel.Vegas.VegasControls
{
    /// <summary>
    /// The dockable WPF host under the name the modules use; the work is done by the scripting
    /// API's CalsaVel.Vegas.DockableControlWPF (ElementHost, SetWPFChild).
    /// </summary>
    public class DockableControlWPF : CalsaVel.Vegas.DockableControlWPF
    {
        public DockableControlWPF(string instanceName) : base(instanceName)
        {
        }
    }
}
