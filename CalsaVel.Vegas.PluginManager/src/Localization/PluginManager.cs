/*
 * Exposes the plugin manager's UI strings. Each is looked up once through Vegas.LRZ under a key
 * made of "PluginManager." plus the property name, which CallerMemberName supplies.
 */
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.PluginManager.Localization {
	public static class PluginManager
	{
		private static string Localize([CallerMemberName] string name = "") => Vegas.LRZ("PluginManager." + name);

		public static string Title { get; } = Localize();
		public static string List { get; } = Localize();
		public static string Thumbnails { get; } = Localize();
		public static string ShowPluginPresets { get; } = Localize();
		public static string SearchTabPlaceholder { get; } = Localize();
		public static string FavoritesTabTitle { get; } = Localize();
	}
}
