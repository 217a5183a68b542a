namespace CalsaVel.Vegas.Slideshow
{
	/// <summary>
	/// Indicates how the user has requested to set the slideshow length.
	/// </summary>
	public enum SlideshowLengthSetting
	{
		/// <summary>
		/// Either every picture gets a length, or the total is spread across the pictures.
		/// </summary>
		PictureLength,
		TotalLength
	}
}
