/*
 * Bundles start, length and name as internal fields for an event.
 */
namespace CalsaVel.Vegas
{
    class TrackEventAddParams
    {
        internal Timecode start;
        internal Timecode length;
        internal string name;
    }
}
