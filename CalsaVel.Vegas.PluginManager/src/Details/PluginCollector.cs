/*
 * Builds the flat list of installed plugins from the host's plugin trees, one set of trees per
 * plugin type. Each tree is walked depth first, and every enabled leaf is collected under its ID
 * together with the folder names leading to it. A plugin listed in several folders therefore
 * appears once, with several paths. Those paths and the node's name and ID decide its vendor, and
 * the results for the five types are joined in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalsaVel.Vegas.PluginManager.Model;
using CalsaVel.Vegas.PluginManager.Wrapper;
using static CalsaVel.Vegas.PluginManager.Model.PluginTypes;

namespace CalsaVel.Vegas.PluginManager.Details {
	/// <summary>
	/// Holds one unique plugin node and every folder path it was found under.
	/// </summary>
	internal class PluginPathInfo
	{
		public PluginPathInfo(IPluginNode pluginNode)
		{
			this.PluginNode = pluginNode;
		}

		public List<List<string>> Paths { get; } = new List<List<string>>();
		public IPluginNode PluginNode { get; }
	}

	internal static class PluginCollector
	{
		public static List<PluginInfo> CollectPluginInfos(IVegas vegas) 
		{
			var videoFXPlugins = CollectPluginPaths(vegas.VideoFXPlugins).Select(entry => new PluginInfo(entry.PluginNode, VideoFX, DetectVendorFromPluginPaths(entry)));
			var audioFXPlugins = CollectPluginPaths(vegas.AudioFXPlugins).Select(entry => new PluginInfo(entry.PluginNode, AudioFX, DetectVendorFromPluginPaths(entry)));
			var transitionPlugins = CollectPluginPaths(vegas.TransitionPlugins).Select(entry => new PluginInfo(entry.PluginNode, Transition, DetectVendorFromPluginPaths(entry)));
			var generatorPlugins = CollectPluginPaths(vegas.GeneratorPlugins).Select(entry => new PluginInfo(entry.PluginNode, Generator, DetectVendorFromPluginPaths(entry)));
			var compoisitorPlugins = CollectPluginPaths(vegas.CompositorPlugins).Select(entry => new PluginInfo(entry.PluginNode, Compositor, DetectVendorFromPluginPaths(entry)));

			// The order is video FX, audio FX, transitions, generators, compositors. Each type
			// uses its own dictionary, so an ID present in two types yields two entries.
			return videoFXPlugins.Concat(audioFXPlugins).Concat(transitionPlugins).Concat(generatorPlugins).Concat(compoisitorPlugins).ToList();
		}

		private static VendorInfo DetectVendorFromPluginPaths(PluginPathInfo pluginPathInfo)
		{
			// The checks run in order and the first match wins: any folder named exactly Vegas,
			// then a name prefix, then substrings of the ID. Anything else is third party.
			if (pluginPathInfo.Paths.SelectMany(info => info).Any(entry => entry.Equals("Vegas")))
			{
				return Vendors.Vegas;	
			}
			if (pluginPathInfo.PluginNode.Name.Trim().StartsWith("BCC"))
			{
				return Vendors.Continuum;	
			}
			if (pluginPathInfo.PluginNode.ID.Contains("com.genarts.sapphire"))
			{
				return Vendors.Sapphire;	
			}
			if (pluginPathInfo.PluginNode.ID.Contains("0007E95D36FA")) {
				return Vendors.CrumplePop;
			}
			
			return Vendors.ThirdParty;
		}

		private static IEnumerable<PluginPathInfo> CollectPluginPaths(IEnumerable<IPluginNode> rootNodes) 
		{
			return CollectUniquePluginPaths(rootNodes).Values;
		}

		private static Dictionary<string, PluginPathInfo> CollectUniquePluginPaths(IEnumerable<IPluginNode> rootNodes)
		{
			var result = new Dictionary<string, PluginPathInfo>();

			foreach(var rootNode in rootNodes) 
			{
				CollectUniquePluginPaths(rootNode, result, new List<string>());
			}

			return result;
		}

		private static void CollectUniquePluginPaths(IPluginNode currentNode, Dictionary<string, PluginPathInfo> result, List<string> currentPath)
		{
			if (!currentNode.IsContainer)
			{
				if (!result.ContainsKey(currentNode.ID))
				{
					result.Add(currentNode.ID, new PluginPathInfo(currentNode));
				}

				// The path is copied because currentPath keeps changing as the walk goes on. A
				// leaf passed in as a root node gets an empty path.
				var path = new List<string>(currentPath);
				result[currentNode.ID].Paths.Add(path);
			}
			else 
			{
				// The name is pushed before the children and popped after them, so siblings share
				// the same prefix. Only children are checked for IsDisabled.
				currentPath.Add(currentNode.Name);
				foreach(var child in currentNode.ChildPluginNodes.Where(child => !child.IsDisabled))
				{
					CollectUniquePluginPaths(child, result, currentPath);
				}
				currentPath.RemoveAt(currentPath.Count - 1);
			}
		}
	}
}
