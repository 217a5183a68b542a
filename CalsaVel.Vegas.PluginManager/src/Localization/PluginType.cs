/*
 * Exposes localized plugin type names. Each is resolved once from the key
 * "PluginManager.PluginType." plus its property name, and Uncategorized also labels the top-level
 * Vegas group.
 */
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.PluginManager.Localization {
	public static class PluginType
	{
		private static string Localize([CallerMemberName] string name = "") => Vegas.LRZ("PluginManager.PluginType." + name);
		
		public static string VideoFX { get; } = Localize();
		public static string AudioFX { get; } = Localize();
		public static string Transition { get; } = Localize();
		public static string Generator { get; } = Localize();
		public static string Compositor { get; } = Localize();
		public static string Uncategorized { get; } = Localize();
	}
}
