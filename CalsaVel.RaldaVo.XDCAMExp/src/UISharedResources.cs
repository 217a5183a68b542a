/*
 * Loads the lightbulb image once from an embedded manifest resource and hands that same Image to
 * every caller; GetInstance builds the single instance on its first call and returns it
 * afterwards.
 */
using System;
using System.Drawing;
using System.Reflection;

namespace CalsaVel.RaldaVo.XDCAMExp
{
	/// <summary>
	/// Process-wide holder of the module's images.
	/// </summary>
	public class UISharedResources
	{
		private const string LIGHTBULB_RESOURCE_NAME = "CalsaVel.RaldaVo.XDCAMExp.res.lightbulb.png";

		private static UISharedResources singleton;
		private readonly Image m_lightbulb;

		public static UISharedResources GetInstance()
		{
			if (singleton == null)
				singleton = new UISharedResources();
			return singleton;
		}

		private UISharedResources()
		{
			// The Bitmap is built here and lives as long as the instance, so every caller shares
			// one Image and must not dispose it.
			m_lightbulb = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(LIGHTBULB_RESOURCE_NAME));
		}

		public Image Lightbulb
		{
			get { return m_lightbulb; }
		}
	}
}
