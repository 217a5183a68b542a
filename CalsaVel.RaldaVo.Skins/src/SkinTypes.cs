namespace CalsaVel.RaldaVo
{
	/// <summary>
	/// Skin modes by the kind of control they dress (the print wizard's small timecode boxes).
	/// </summary>
	public static class SkinTypes
	{
		public const CalsaVel.RaldaVo.Skins.UpDownBase.SkinMode MiniEditTrim = CalsaVel.RaldaVo.Skins.UpDownBase.SkinMode.Enabled;
	}
}
