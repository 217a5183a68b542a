/*
 * Bundles the shared services of the Storyblocks integration into one config object, which its
 * helpers receive in their constructors. The wrapper around it creates the Storyblocks root
 * explorer item and checks whether the integration may be shown.
 */
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.Vegas.Storyblocks;
using CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls;
using CalsaVel.Vegas.UnifiedExplorer.Storyblocks;
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Windows.Threading;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class StoryblocksIntegrationConfig
    {
        public Dispatcher Dispatcher { get; }
        public CalsaVel.Vegas.Storyblocks.StoryblocksAPI API { get; }
        public Vegas Vegas { get; }
        public CalsaVel.RaldaVo.FileExplorer.FileSystem FileSystem { get; }
        public FileIconsLoader FileIconsLoader { get; }
        public String VegasContentDir
        {
            get
            {
                // The preference is read and checked on every access. A null host yields an empty
                // string and therefore the default folder.
                string vegasContentDir = Vegas?.GetPreference(TPreferenceStringType.FileIOManager__VegasContentDir) ?? String.Empty;
                vegasContentDir = vegasContentDir.Trim();
                char[] invalidPathChars = System.IO.Path.GetInvalidPathChars().Union(new char[] { '*', '?' }).ToArray();

                // For example, a relative folder name has an empty path root, Directory.Exists
                // returns false for it, and the Documents fallback is used. An absolute path on a
                // missing drive falls back the same way.
                if (vegasContentDir.Length == 0 || vegasContentDir.IndexOfAny(invalidPathChars) != -1 || !Directory.Exists(Path.GetPathRoot(vegasContentDir)))
                {
                    vegasContentDir = Path.Combine(Microsoft.WindowsAPICodePack.Shell.KnownFolders.Documents.Path, "Vegas\\Vegas Content");
                }
                return vegasContentDir;
            }
            // The setter stores the value as given; validation happens only when the value is
            // read.
            set { Vegas?.SetPreference(TPreferenceStringType.FileIOManager__VegasContentDir, value); }
        }
        public FileDownloader FileDownloader { get; }
        public FilenameBuilder FilenameBuilder { get; }
        public CalsaVel.Vegas.UnifiedExplorer.Storyblocks.StoryblocksResourceDictionary ResourceDictionary { get; } = new StoryblocksResourceDictionary();
        public StoryblocksItemDownloadManager DownloadManager { get; }
        public ContentView ContentView { get; }

        public StoryblocksIntegrationConfig(Dispatcher dispatcher, StoryblocksAPI storyblocksAPI, CalsaVel.RaldaVo.FileExplorer.FileSystem fileSystem, FileIconsLoader fileIconsLoader, Vegas vegas = null)
        {
            Dispatcher = dispatcher;
            API = storyblocksAPI;
            FileSystem = fileSystem;
            Vegas = vegas;
            FileIconsLoader = fileIconsLoader;
            FileDownloader = new FileDownloader();
            // These helpers receive this object before the constructor finishes, so ContentView is
            // still null at that point.
            FilenameBuilder = new FilenameBuilder(this);
            DownloadManager = new CalsaVel.Vegas.UnifiedExplorer.Storyblocks.StoryblocksItemDownloadManager(this);
            ContentView = new ContentView();
        }

    }

    class StoryblocksWrapper
    {
        public StoryblocksIntegrationConfig Config;

        public StoryblocksWrapper(Dispatcher dispatcher, CalsaVel.RaldaVo.FileExplorer.FileSystem fileSystem, FileIconsLoader iconLoader, Vegas vegas = null)
        {
            var api = new StoryblocksAPI(null, null);
            Config = new StoryblocksIntegrationConfig(dispatcher, api, fileSystem, iconLoader, vegas);
        }

        public static bool IsStoryblocksAlowed(Vegas vegas)
        {
            var storyblocksEnabled = vegas?.GetPreference(TPreferenceBOOLType.Features__EnableStoryblocks) ?? false;
            // Requires the feature preference and, in addition, either a subscription license or
            // an existing config. A null host gives false.
            return storyblocksEnabled && (vegas?.IsSubscriptionLicense == true || ConfigAuthenticator.DoesConfigExist());
        }

        public ExplorerItem CreateRootItem()
        {
            // The Storyblocks root has no parent item.
            return new ExplorerItem(new Root(Config), null);
        }
    }
}
