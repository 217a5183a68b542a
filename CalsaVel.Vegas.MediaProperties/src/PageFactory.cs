/*
 * Builds the dialog's tab tree from the media files that IMediaProperties reports.
 * InitializeTabPages walks the files and, as each file allows, creates a timecode page, one page
 * per video, audio, image, generator or nested-sequence stream, a media info page and a metadata
 * page. AddTopOrSubPage groups pages by kind: the first page of a kind becomes a top tab, and once
 * a second arrives the top page turns into a summary whose StreamInfo lists one child page per
 * file or stream, each also shown as a sub-tab.
 */
using CalsaVel.Vegas.VegasControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.MediaProperties
{
    public class PageFactory
    {
        #region Attribute
        private IMediaProperties _properties;
        #endregion

        public PageFactory(IMediaProperties properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// The tab variable is passed by ref so the caller keeps the top tab created for the first
        /// page and passes it back for the next page of that kind. Example with one video stream in
        /// each of three files: file one makes top tab T with page A; file two finds T without
        /// sub-tabs, so it builds copy A' for file one, makes A a summary with ChildTabs [A'], then
        /// adds B for [A', B]; file three skips the copy and adds C for [A', B, C].
        /// </summary>
        private void AddTopOrSubPage(DataTemplate icon, ref TabTreePage tab, string typeTitle, MediaProperties mediaProperties, UserControl newPage)
        {
            if (tab == null)
            {
                tab = new TabTreePage(typeTitle)
                {
                    Icon = icon,
                    Content = new TabTreePageContent.TitleContent() { Title = typeTitle },
                    ContentPage = newPage
                };

                mediaProperties.TabTreePages.Add(tab);
            }
            else
            {
                // get Content Reference
                IStreamInfo targetContent = tab.ContentPage as IStreamInfo;

                // Only for the second page of a kind: the top page is about to lose its own stream
                // details, so a fresh page of the same type, built through its constructor taking
                // IMediaProperties, takes them over as the first sub-tab.
                if (tab.Tabs.Count == 0)
                {
                    UserControl contentFile = Activator.CreateInstance(newPage.GetType(), _properties) as UserControl;

                    //Reference of the filename to the file
                    (contentFile as IStreamInfo).StreamInfo = new StreamInfo()
                    {
                        FileName = targetContent.StreamInfo.FileName,
                        MediaTitle = targetContent.StreamInfo.MediaTitle,
                        RawIndex = targetContent.StreamInfo.RawIndex,
                        ParentTab = targetContent
                    };

                    // Read before the top page's StreamInfo is replaced just below, so this
                    // sub-tab gets the first file's title.
                    string typeTitleMedia = targetContent.StreamInfo.MediaTitle;
                    TabTreePage contentTab = new TabTreePage(typeTitleMedia)
                    {
                        Icon = icon,
                        Content = new TabTreePageContent.TitleContent() { Title = typeTitleMedia },
                        ContentPage = contentFile
                    };

                    tab.Tabs.Add(contentTab);
                    // From here the top page holds only ChildTabs; its FileName, MediaTitle and
                    // RawIndex are left at their defaults of null and 0.
                    targetContent.StreamInfo = new StreamInfo()
                    {
                        ChildTabs = new List<IStreamInfo>() { contentFile as IStreamInfo }
                    };
                }

                // supportTab
                IStreamInfo supportTab = newPage as IStreamInfo;
                // newPage arrives with its StreamInfo already set by the caller; only the parent
                // link is filled in here.
                supportTab.StreamInfo.ParentTab = targetContent;

                string typeTitleSubTab = (newPage as IStreamInfo).StreamInfo.MediaTitle;
                tab.Tabs.Add(new TabTreePage(typeTitleSubTab)
                {
                    Icon = icon,
                    Content = new TabTreePageContent.TitleContent() { Title = typeTitleSubTab },
                    ContentPage = newPage
                });

                // modify subtab list
                List<IStreamInfo> subTabs = targetContent.StreamInfo.ChildTabs;
                // The list grows in place and is then handed to a new StreamInfo: on a page using
                // MediaStreamPage's setter, only a new instance fails the equality check and
                // raises PropertyChanged, which adding to the list alone would not.
                subTabs.Add(supportTab);

                // set subtabs back
                targetContent.StreamInfo = new StreamInfo()
                {
                    ChildTabs = subTabs
                };
            }
        }

        /// <summary>
        /// Top tabs are appended in the order their kinds are first met, following the file order
        /// from GetMediaFiles and, within a file, the stream index order.
        /// </summary>
        public void InitializeTabPages(MediaProperties mediaProperties)
        {
            TabTreePage timcodeTab = null;
            TabTreePage videoTab = null;
            TabTreePage audioTab = null;
            TabTreePage imageTab = null;
            TabTreePage generatorTab = null;
            TabTreePage mediaInfoTab = null;
            TabTreePage metaDataTab = null;
            TabTreePage nestedSequenceTab = null;

            _properties.GetMediaFiles(out string[] mediaFiles);

            foreach (string file in mediaFiles)
            {
                //// create timecode
                _properties.ShowStreamInfo(file, out bool showStream);

                string mediaTitle;
                _properties.GetFileDescription(file, out mediaTitle);

                StreamInfo source = new StreamInfo()
                {
                    FileName = file,
                    MediaTitle = mediaTitle
                };

                // ShowStreamInfo decides both the timecode page and every stream page of the file;
                // media info and metadata are decided separately below.
                if (showStream)
                {
                    TimecodePage timecodePage = new TimecodePage(_properties) { StreamInfo = source };
                    AddTopOrSubPage(MediaPropertiesIcons.Timecode, ref timcodeTab, Localization.TimecodePage.Title, mediaProperties, timecodePage);

                    // create file specific tree structures
                    uint nStreams = 0;
                    _properties.GetStreamCount(file, out nStreams);

                    // create file stream tabs
                    for (uint i = 0; i < nStreams; i++)
                    {
                        _properties.GetStreamDescription(file, i, out string streamTitle, out MediaStreamType streamType);
                        // RawIndex records the stream's position i within the file, from 0 up to
                        // one less than the reported count.
                        StreamInfo streamSource = new StreamInfo() { FileName = file, MediaTitle = streamTitle, RawIndex = i };

                        switch (streamType)
                        {
                            case MediaStreamType.Video:
                                {
                                    VideoPage videoPage = new VideoPage(_properties) { StreamInfo = streamSource };
                                    AddTopOrSubPage(MediaPropertiesIcons.Video, ref videoTab, Localization.VideoPage.Title, mediaProperties, videoPage);
                                }
                                break;

                            case MediaStreamType.Audio:
                                {
                                    AudioPage audioPage = new AudioPage(_properties) { StreamInfo = streamSource };
                                    AddTopOrSubPage(MediaPropertiesIcons.Audio, ref audioTab, Localization.AudioPage.Title, mediaProperties, audioPage);
                                }
                                break;

                            case MediaStreamType.Image:
                                {
                                    StillImagePage imagePage = new StillImagePage(_properties) { StreamInfo = streamSource };
                                    AddTopOrSubPage(MediaPropertiesIcons.Image, ref imageTab, Localization.StillImagePage.Title, mediaProperties, imagePage);
                                }
                                break;

                            case MediaStreamType.Generator:
                                {
                                    GeneratorPage generatorPage = new GeneratorPage(_properties) { StreamInfo = streamSource };
                                    AddTopOrSubPage(MediaPropertiesIcons.Generator, ref generatorTab, Localization.GeneratorPage.Title, mediaProperties, generatorPage);
                                }
                                break;
                            
                            case MediaStreamType.NestedSequence:
                                {
                                    NestedSequencePage nestedSequencePage = new NestedSequencePage(_properties) { StreamInfo = streamSource };
                                    AddTopOrSubPage(MediaPropertiesIcons.NestedSequence, ref nestedSequenceTab, Localization.NestedSequencePage.Title, mediaProperties, nestedSequencePage);
                                }
                                break;

                            // Stream types without a page here add nothing.
                            default:
                                break;
                        }
                    }
                }

                _properties.ShowMediaInfo(file, out bool showInfo);

                if (showInfo)
                {
                    // Media info and metadata pages describe the whole file, so their RawIndex
                    // stays at its default of 0.
                    MediaInfoPage mediaInfoPage = new MediaInfoPage(_properties) { StreamInfo = new StreamInfo() { FileName = file, MediaTitle = mediaTitle } };
                    AddTopOrSubPage(MediaPropertiesIcons.General, ref mediaInfoTab, Localization.MediaInfoPage.Title, mediaProperties, mediaInfoPage);
                }

                bool showMetaData = false;
#pragma warning disable CS0618
                _properties.ShowMetaData(file, out showMetaData);
#pragma warning restore CS0618

                if (showMetaData)
                {
                    MetaDataPage metaDataPage = new MetaDataPage(_properties) { StreamInfo = new StreamInfo() { FileName = file, MediaTitle = mediaTitle } };
                    AddTopOrSubPage(MediaPropertiesIcons.MetaData, ref metaDataTab, Localization.MetaDataPage.Title, mediaProperties, metaDataPage);
                }
            }
        }
    }
}
