/*
 * Builds one lazily created, process-wide catalogue of text-collection items from two sources:
 * items deserialized from embedded resources whose names share a fixed prefix, and items
 * deserialized from files in a per-user folder. The constructor loads and sorts the embedded items
 * into Items, then calls LoadCustomItems, which fills CustomItems from the folder named by
 * PersistenceFolder. That folder name is built from Description, so Description must be set before
 * LoadCustomItems runs. An item that throws while loading is skipped without any report.
 */
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using CalsaVel.RaldaVo.TextGen.CoreGraphics;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using System;
using System.Collections.Generic;
using System.IO;

namespace CalsaVel.RaldaVo.TextGen.OFXInterop
{
    public class LocalMetaTextCollection
    {
        public string Description;
        public List<LocalMetaTextCollectionItem> Items = new List<LocalMetaTextCollectionItem>();
        public List<MetaTextCollectionItem> CustomItems = new List<MetaTextCollectionItem>();

        private LocalMetaTextCollection() 
        {
            // PersistenceFolder is built from this localized string, so the custom-items folder
            // name follows the display language.
            Description = ResManager.GetDisplayString(typeof(LocalMetaTextCollection), "_Collection");

	        string[] names = ResManager.GetResourceNames(this);
	        string prefix = ResManager.ResourcePath(this, string.Empty) + "MetaTextCollections.";
	        foreach (string n in names)
	            if (n.StartsWith(prefix))
	            {
		            // The part after the prefix is kept and passed back to the serializer under
		            // "MetaTextCollections.", so a resource named prefix + X is loaded as
		            // "MetaTextCollections." + X.
		            string filename = n.Substring(prefix.Length);
		            try
		            {
			            MetaTextCollectionItem item = (MetaTextCollectionItem) SerializerCache.Deserialize(this, "MetaTextCollections."+filename, typeof(MetaTextCollectionItem));
			
			            LocalMetaTextCollectionItem my = new LocalMetaTextCollectionItem();
			            my.Item = item;
			            // ID captures the raw description before the underscore lookup below can
			            // replace Description with display text.
			            my.ID = item.Description;
                        if (!string.IsNullOrEmpty(item.Description) && item.Description.StartsWith("_"))
                        {
                            // we don't want to set the title's name to not include the underscore, because otherwise everything will 
                            // just break. We are free to change the display text though, because that's what's being graphed as the
                            // title name in the plugin!
                            item.Description = ResManager.GetDisplayString(typeof(LocalMetaTextCollection), item.Description);
                        }
                        Items.Add(my);
		            }
		            catch (Exception)
		            {
		            }
	            }
	
	        // Order follows the possibly localized Description, not the ID.
	        Items.Sort(delegate(LocalMetaTextCollectionItem i1, LocalMetaTextCollectionItem i2) { return i1.Description.CompareTo(i2.Description); });

            LoadCustomItems(typeof(MetaTextCollectionItem));
        }

        public static LocalMetaTextCollection Instance
        {
            // The nested class's explicit static constructor delays creating the instance until
            // Instance is first read, and the runtime runs that initializer once.
            get { return StaticConstructor.Instance; }
        }

        protected virtual void LoadCustomItems(Type type)
        {
	        string path = PersistenceFolder;
	
	        if (Directory.Exists(path))
	        {
		        string[] list = Directory.GetFiles(path);

		        foreach (string f in list)
		        {
			        try
			        {
				        // Any exception, including a result that is not an ICollectionItem or
				        // MetaTextCollectionItem, lands in the empty catch and that file is
				        // skipped.
				        ICollectionItem item = (ICollectionItem) SerializerCache.Deserialize(null, f, type);
				        item.FileSource = f;

				        CustomItems.Add((MetaTextCollectionItem) item);
			        }
			        catch (Exception)
			        {
			        }
		        }

		        CustomItems.Sort(delegate(MetaTextCollectionItem i1, MetaTextCollectionItem i2)
                {
			        // string.Compare orders a null Description before any string.
			        return string.Compare(i1.Description, i2.Description);
                });
	        }
        }

        public static string PersistencePath
        {
            get
            {
                // The base folder is fixed under the application-data folder and is shared by
                // every collection; only PersistenceFolder adds the per-collection part.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                path = Path.Combine(path, "Vegas");
                path = Path.Combine(path, "Titles And Text 1.0");
                return path;
            }
        }

        public string PersistenceFolder
        {
            get { return Path.Combine(PersistencePath, Description); }
        }

        private class StaticConstructor
        {
            static StaticConstructor() {}

            internal static readonly LocalMetaTextCollection Instance = new LocalMetaTextCollection();
        }
    }
}
