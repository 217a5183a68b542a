/*
 * Contract for an object that holds a StreamInfo, applies it, and renders it as clipboard text.
 */
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.MediaProperties
{
    public interface IStreamInfo
    {
        StreamInfo StreamInfo { get; set; }

        void Apply();

        string CopyToClipboard();
    }
}
