
namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// The IDevice interface is shared by all Device Plug-Ins and required by Device Explorer.
	/// </summary>
	public interface IDevice
	{
		/// <summary>
		/// The CanHandleMedia method is called by Device Explorer to determine if a device plug-in 
		/// can handle the media via the rootPath provided.  IF rootPath is null, the method should 
		/// scan any available drives.
		/// </summary>
		/// <param name="rootPath">Root path of the media.</param>
		bool CanHandleMedia(string rootPath);

		/// <summary>
		/// The GetMediaInformation method is used by Device Explorer to retrieve a DeviceStorage 
		/// object that is initially populated with information from the method call.
		/// </summary>
		/// <param name="storage">A DeviceStorage object that will be populated.</param>
		DeviceStorage GetMediaInformation(DeviceStorage storage);
	}
}
