/*
 * Keeps favorite plugin IDs per plugin type and stores them as XML. Load reads the file, or falls
 * back to an empty instance when reading fails, and remembers the path for the parameterless Save.
 * InitializeTracking copies each plugin's stored flag onto it, then listens for later IsFavorite
 * changes, which StoreFavorite mirrors into the in-memory lists. Nothing reaches disk until Save
 * is called.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CalsaVel.Vegas.PluginManager.Model;
using View = CalsaVel.Vegas.PluginManager.View;

namespace CalsaVel.Vegas.PluginManager.Details {
	public class Favorites
	{
		private string _favoritesPath;
		
		/// <summary>
		/// These are public fields so the XML serializer writes and reads them; _favoritesPath is
		/// private and is never serialized.
		/// </summary>
		public List<string> VideoFX = new List<string>();
		public List<string> AudioFX = new List<string>();
		public List<string> Transitions = new List<string>();
		public List<string> Generators = new List<string>();
		public List<string> Compositors = new List<string>();

		public Favorites() { }

		public Favorites(string favoritesPath)
		{
			this._favoritesPath = favoritesPath;
		}

		public void InitializeTracking(IEnumerable<PluginInfo> pluginInfos)
		{
			foreach (PluginInfo pluginInfo in pluginInfos)
			{
				// Restoring happens before subscribing, so setting IsFavorite here does not call
				// StoreFavorite.
				RestoreFavorite(pluginInfo);

				pluginInfo.PropertyChanged += (s, args) => 
				{
					if (args.PropertyName == nameof(PluginInfo.IsFavorite))
					{
						StoreFavorite(pluginInfo);
					}
				};
			}
		}

		public void RestoreFavorite(PluginInfo pluginInfo)
		{
			pluginInfo.IsFavorite = this.GetFavoritesListOf(pluginInfo.Type).Contains(pluginInfo.ID);
		}

		public void StoreFavorite(PluginInfo pluginInfo)
		{
			var pluginInfoList = this.GetFavoritesListOf(pluginInfo.Type);

			// The Contains checks keep each ID at most once, even if a plugin gets several
			// handlers.
			if (pluginInfo.IsFavorite && !pluginInfoList.Contains(pluginInfo.ID))
			{
				pluginInfoList.Add(pluginInfo.ID);				
			}
			else if (!pluginInfo.IsFavorite && pluginInfoList.Contains(pluginInfo.ID))
			{
				pluginInfoList.Remove(pluginInfo.ID);
			}
		}

		private List<string> GetFavoritesListOf(PluginTypeInfo typeInfo)
		{
			if(typeInfo == PluginTypes.VideoFX)
			{
				return VideoFX;	
			}
			else if (typeInfo == PluginTypes.AudioFX)
			{
				return AudioFX;
			}
			else if(typeInfo == PluginTypes.Transition)
			{
				return Transitions;
			}
			else if (typeInfo == PluginTypes.Generator)
			{
				return Generators;
			}
			else if (typeInfo == PluginTypes.Compositor)
			{
				return Compositors;
			}

			// A type outside the five known ones gets a throwaway list, so restoring yields false
			// and stored changes are lost.
			return new List<string>();
		}
		
		public static Favorites Load(string settingsFilePath)
		{
			var favorites = new Favorites();

			XmlSerializer<Favorites>.Load(settingsFilePath, data => 
			{
				favorites = data;
			});

			// The path is set after loading because it is not part of the XML.
			favorites._favoritesPath = settingsFilePath;

			return favorites;
		}

		public void Save(string settingsFilePath)
		{
			XmlSerializer<Favorites>.Save(settingsFilePath, this);
		}

		public void Save()
		{
			if (!string.IsNullOrEmpty(_favoritesPath))
			{
				Save(_favoritesPath);
			}
		}
	}
}
