/*
 * Describes plugin vendors by display name, icon template and a rule for rewriting group names. It
 * also defines the fixed set the collector chooses from.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CalsaVel.Vegas.PluginManager.View;
using View = CalsaVel.Vegas.PluginManager.View;

namespace CalsaVel.Vegas.PluginManager.Model {
	public class VendorInfo
	{
		public VendorInfo(string name, DataTemplate icon, Func<string, string> adjustGroupName = null)
		{
			this.Name = name;
			this.Icon = icon;
			// Without a rule, group names pass through unchanged.
			this.AdjustGroupName = adjustGroupName ?? (groupName => groupName);
		}

		public string Name { get; }
		public DataTemplate Icon { get; }
		public Func<string, string> AdjustGroupName { get; }
	}

	public static class Vendors
	{
		public static VendorInfo Vegas { get; } = new VendorInfo("Vegas", Icons.Vegas, GroupNameAdjustments.Vegas);
		public static VendorInfo Continuum { get; } = new VendorInfo("Continuum", Icons.Continuum);
		public static VendorInfo Sapphire { get; } = new VendorInfo("Sapphire", Icons.Sapphire);
		public static VendorInfo CrumplePop { get; } = new VendorInfo("CrumplePop", Icons.CrumplePop);
		public static VendorInfo ThirdParty { get; } = new VendorInfo("Third Party", Icons.ThirdParty);

		/// <summary>
		/// This list holds the same instances as the properties above, in that order.
		/// </summary>
		public static List<VendorInfo> All { get; } = new List<VendorInfo>() {
			Vegas, Continuum, Sapphire, CrumplePop, ThirdParty
		};
	}

	internal static class GroupNameAdjustments
	{
		/// <summary>
		/// The top-level Vegas group becomes the localized Uncategorized label. Elsewhere every
		/// "Vegas\" is removed, so "Vegas\Blur" becomes "Blur".
		/// </summary>
		public static string Vegas(string groupName) =>
			groupName == "Vegas" ? Localization.PluginType.Uncategorized : groupName.Replace("Vegas\\", "");
	}
}
