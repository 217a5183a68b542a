using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace CalsaVel.RaldaVo.DeviceExp
{
    /// <summary>
    /// Interface for different cache PhysicalFile cache primatives - real and virtual
    /// </summary>
    public interface IThumbnailFileCachePrimatives
    {
        /// <summary>
        /// created returns the timestamp of the stored thumbnail.
        /// </summary>
        Image Load(Thumbnail tb, out DateTime created);
        void Save(Thumbnail tb);
        void Delete(Thumbnail tb);
    }
}
