namespace CalsaVel.RaldaVo.DeviceExp
{
    /// <summary>
    /// Interface for queuing display thumbnail requests
    /// </summary>
    public interface IWorkItemRequest
    {
        /// <summary>
        /// Hands out the next clip that needs thumbnails.
        /// </summary>
        DeviceClip Next();
    }
}
