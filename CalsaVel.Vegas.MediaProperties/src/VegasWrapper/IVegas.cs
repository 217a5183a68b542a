/*
 * Abstracts the host call that shows context help for a numeric help ID.
 */
namespace CalsaVel.Vegas.MediaProperties.VegasWrapper
{
    public interface IVegas
    {
        void ShowContextHelp(int helpID);
    }
}
