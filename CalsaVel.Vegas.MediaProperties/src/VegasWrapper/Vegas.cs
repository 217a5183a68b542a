/*
 * Implements IVegas by forwarding each help request to the CalsaVel.Vegas.Vegas instance passed to
 * the constructor.
 */
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.MediaProperties.VegasWrapper
{
    public class Vegas : IVegas
    {
        private CalsaVel.Vegas.Vegas _vegas;

        public Vegas(CalsaVel.Vegas.Vegas vegas)
        {
            _vegas = vegas;
        }

        public void ShowContextHelp(int helpID)
        {
            _vegas.ShowContextHelp(helpID);
        }
    }
}
