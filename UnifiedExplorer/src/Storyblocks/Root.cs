/*
 * Top-level folder of the stock integration. Populating it appends three children, a video node,
 * an audio node and a downloads node. It then starts two category requests whose success handlers
 * fill in the children of the video and audio nodes. Each handler builds two fixed media-type
 * groups, each holding the API categories of that content type sorted by name. Those children are
 * assigned after the nodes have already been appended, once the requests respond. The root also
 * uses the configured content view and points it at its holder before display.
 */
using System;
using System.Collections.Generic;
using CalsaVel.Vegas.Storyblocks.Request;
using System.Windows;
using System.Linq;
using System.IO;
using System.Windows.Controls;
using CalsaVel.RaldaVo.MediaInfo;
using CalsaVel.Vegas.VegasControls;
using Microsoft.WindowsAPICodePack.Shell;
using CalsaVel.Vegas.UnifiedExplorer.Localization;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public class Root : IExplorerItemImpl
    {
        private StoryblocksIntegrationConfig _config = null;
        private Icon                         _icon = null;

        private void Initialize()
        {
        }

        public Root(StoryblocksIntegrationConfig config)
        {
            _config = config;
            _icon = Icons.Request(IconType.Root);

            Initialize();
        }

        /// <summary>
        /// Path segment and display name both come from the localized title.
        /// </summary>
        string IExplorerItemImpl.PathPartName { get { return Localization.Storyblocks.Title; } }
        string IExplorerItemImpl.DisplayName { get { return Localization.Storyblocks.Title; } }
        ExplorerUserControl.FileType IExplorerItemImpl.FileType { get { return ExplorerUserControl.FileType.Folder; } }
        string IExplorerItemImpl.TypeName { get { return "Vegas Content"; } }
        bool IExplorerItemImpl.IsRenamable { get { return false; } }
        bool IExplorerItemImpl.IsDeletable { get { return false; } }
        bool IExplorerItemImpl.CanCreate { get { return false; } }
        DateTime IExplorerItemImpl.Date { get { return System.DateTime.Now; } }
        long IExplorerItemImpl.FileSize { get { return -1; } }
        string IExplorerItemImpl.FileFormat { get { return ""; } }
        string IExplorerItemImpl.Location { get { return ""; } }
        MediaInfo IExplorerItemImpl.RequestMediaInfo() { return null; }
        IExplorerItemIcon IExplorerItemImpl.ItemIcon { get { return _icon; } }
        bool IExplorerItemImpl.IsFavorite { get { return false; } }
        System.Windows.Controls.ContextMenu IExplorerItemImpl.Menu { get { return null; } }
        System.Windows.DataTemplate IExplorerItemImpl.Buttons { get { return null; } }
        bool IExplorerItemImpl.Rename(string value, out string newName) { newName = null; return false; }

        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
            // The top-level media nodes are created with no category.
            var videos = new VideoNode(_config, IconType.Video, null);
            var audio = new AudioNode(_config, IconType.Audio, null);

            // The nodes are appended before their category children exist; those children arrive
            // later through ChildNodes.
            append(new ExplorerItem(videos, item));
            append(new ExplorerItem(audio, item));
            append(new ExplorerItem(new DownloadsNode(_config), item));

            // These async void calls are not awaited, so Populate returns before any category
            // response is handled.
            AddCategoriesTo(videos);
            AddCategoriesTo(audio);
        }

        void IExplorerItemImpl.EnqueueEnumeration(Action onFinished) { onFinished(); }

        public FrameworkElement ContentView { get { return _config.ContentView; } }
        /// <summary>
        /// The content view comes from the config, so this points that view at the holder about to
        /// be shown.
        /// </summary>
        public void PrepareForContentView(ExplorerItem holder) { _config.ContentView.CurrentItem = holder; }

        void IExplorerItemImpl.Refresh() { }
        void IExplorerItemImpl.Delete(Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Create(string name, Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Move(IExplorerItemImpl source, Action onFinished) { onFinished(); }
        void IExplorerItemImpl.Copy(IExplorerItemImpl source, Action onFinished) { onFinished(); }
        /// <summary>
        /// Any Root instance matches, regardless of its config.
        /// </summary>
        bool IExplorerItemImpl.Represents(object item) { return item is Root; }
        object IExplorerItemImpl.RawData { get => this; }

        /// <summary>
        /// The success handler is attached before Evaluate is awaited. Only the success path is
        /// handled, and the video node's ChildNodes is assigned only from that handler.
        /// </summary>
        private async void AddCategoriesTo(VideoNode videoNode)
        {
            var responseHandler = _config.API.ExecuteRequest(new VideoCategories());
            responseHandler.OnSuccess += (VideoCategoriesResponse response) => {
                // Synthetic group node with content type "footage" and a localized name that
                // stands above the API's footage categories.
                var footageNode = new VideoNode(_config, IconType.Footage, new VideoCategory() {
                    ContentType = "footage",
                    Name = Localization.StoryblocksFilters.VideoMediaTypeFootage
                });
                var motionBackground = new VideoNode(_config, IconType.MotionBackground, new VideoCategory() {
                    ContentType = "motion-backgrounds",
                    Name = Localization.StoryblocksFilters.VideoMediaTypeMotionBackgrounds
                });

                // Categories of other content types are dropped. For example, a response with
                // footage "C", "A" and motion background "B" gives footage children [A, C] and
                // motion children [B].
                var footageCategories = response.Where(category => category.ContentType == "footage").OrderBy(category => category.Name);
                var motionBackgroundCategories = response.Where(category => category.ContentType == "motion-backgrounds").OrderBy(category => category.Name);

                footageNode.ChildNodes = footageCategories.Select(category => new VideoNode(_config, IconType.Footage, category)).ToList();
                motionBackground.ChildNodes = motionBackgroundCategories.Select(category => new VideoNode(_config, IconType.MotionBackground, category)).ToList();

                // Replaces the video node's children with exactly these two groups.
                videoNode.ChildNodes = new List<VideoNode> {
                    footageNode,
                    motionBackground
                };
            
            };

            await responseHandler.Evaluate();
        }

        private async void AddCategoriesTo(AudioNode audioNode)
        {
            // Same pattern as the video version, using the content types "music" and "sfx" and the
            // audio category request.
            var responseHandler = _config.API.ExecuteRequest(new AudioCategories());
            responseHandler.OnSuccess += (AudioCategoriesResponse response) => {
                var musicNode = new AudioNode(_config, IconType.Music, new AudioCategory() {
                    ContentType = "music",
                    Name = Localization.StoryblocksFilters.AudioMediaTypeMusic
                });
                var sfxnode = new AudioNode(_config, IconType.SoundEffects, new AudioCategory() {
                    ContentType = "sfx",
                    Name = Localization.StoryblocksFilters.AudioMediaTypeSoundEffects
                });

                // Each group keeps only its own content type, sorted by name; categories of any
                // other content type are not shown.
                var musicCategories = response.Where(category => category.ContentType == "music").OrderBy(category => category.Name);
                var sfxCategories = response.Where(category => category.ContentType == "sfx").OrderBy(category => category.Name);

                musicNode.ChildNodes = musicCategories.Select(category => new AudioNode(_config, IconType.Music, category)).ToList();
                sfxnode.ChildNodes = sfxCategories.Select(category => new AudioNode(_config, IconType.SoundEffects, category)).ToList();

                // Replaces the audio node's children with exactly the music and sound-effects
                // groups.
                audioNode.ChildNodes = new List<AudioNode> {
                    musicNode,
                    sfxnode
                };

            };

            await responseHandler.Evaluate();
        }
    }
}
