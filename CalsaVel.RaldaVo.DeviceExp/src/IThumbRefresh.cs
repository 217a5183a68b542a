namespace CalsaVel.RaldaVo.DeviceExp
{
    /// <summary>
    /// Callback interface to update marker with new thumbnails
    /// </summary>
    public interface IThumbRefresh
    {
        /// <summary>
        /// Update the marker thumbnails
        /// </summary>
        void RefreshMarker(DeviceClip clip);
    }
}
