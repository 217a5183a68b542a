/*
 * Keeps the per-user settings of the device explorer UI, and provides a scroll bar that remembers
 * its last value. UIState is loaded through PersistentState under the key "UIState". Load then
 * raises the version, makes sure the thumbnail cache directory exists and adds a default capture
 * folder if none came back. The two FolderList members each hold working directories plus the
 * index of the active one, and FolderList writes and reads itself as XML through IXmlSerializable.
 * VScrollBarWithHistory uses nothing from the settings classes.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using CalsaVel.Vegas;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.Skins;

#endregion


namespace CalsaVel.RaldaVo.DeviceExp
{
    /// <summary>
    /// Exposes the value the bar held before its latest change; for example, moving 0 to 5 to 9
    /// leaves Value at 9 and PreviousValue at 5.
    /// </summary>
    public class VScrollBarWithHistory : CalsaVel.RaldaVo.Skins.VScrollBar 
    {
        public VScrollBarWithHistory()
            : base()
        {
            // Seeds the cache with the starting value, so the first change reports that value as
            // PreviousValue.
            m_cachedCurrentValue = base.Value;
        }

        protected override void OnValueChanged(EventArgs e )
        {
            // The cache still holds the value from before this change, so it is shifted into
            // m_previousValue before being refreshed; doing this before base.OnValueChanged lets
            // ValueChanged handlers already read the new PreviousValue.
            m_previousValue = m_cachedCurrentValue;
            m_cachedCurrentValue = base.Value;
            base.OnValueChanged(e);
        }

        private int m_previousValue = 0;
        private int m_cachedCurrentValue = 0;

        public int PreviousValue
        {
            get { return m_previousValue; }
        }
    }


    #region new UIState class

    /// <summary>
    /// User settings stored per user under the key "UIState"; obtain one through Load, which
    /// repairs gaps the stored data may leave.
    /// </summary>
    [Serializable]
    public class UIState : PersistentState
    {
        private const string CONFIG_DATA_KEY = "UIState";
       
        private const int CURRENT_VERSION = 1;

        protected override string ConfigDataKey
        {
            get { return CONFIG_DATA_KEY; }
        }

        /// <summary>
        /// Returns the stored per-user state after upgrade and repair steps; use this rather than
        /// the constructor, because only Load creates the thumbnail cache directory.
        /// </summary>
        public static UIState Load(IConfigMgr configMgr)
        {
            UIState uiState = (UIState)PersistentState.Load(configMgr,
                ConfigAffinity.PerUser, typeof(UIState), CONFIG_DATA_KEY);

            //
            // Do any upgrade-specific stuff
            // (ex: replace missing elements)        
            // (ex: convert old to new)
            //

            if (uiState.m_version < 1) {
                // A version below 1, such as the int default 0, is raised to 1.
                uiState.m_version = 1;
            }

            //
            // Always do these
            //

            FileSystemUtils.CreateDirectoryIfNeeded(uiState.m_commonThumbnailCacheLocation);

            // Stored data can come back with an empty capture list; a default folder under the
            // user's Personal folder is then added and made active, so CaptureFolders.ActiveFolder
            // has an index 0 to read.
            if (uiState.m_captureFolders.Folders.Count == 0)
            {
                ResourceFactory rfac = ResourceFactory.GetInstance();
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), rfac.GetString("defaultCaptureDirName"));
                uiState.m_captureFolders.Folders.Add(new WorkingDir(path));
                uiState.m_captureFolders.ActiveIndex = 0;
            }
           
            return uiState;
        }
        #region Fields (5)

        private bool m_autoPreview;
        /// <summary>
        /// Size limit in megabytes for the shared thumbnail cache; the constructor sets it to 10.
        /// </summary>
        private int m_commonThumbnailCacheSizeLimitMB;
        private string m_commonThumbnailCacheLocation;
        private FolderList m_captureFolders;
        private FolderList m_imageFolders;
        private Size m_captureFoldersDialogSize;
        private Size m_imageFoldersDialogSize;
        private int m_version;
        private bool m_tryToTrimClipsDuringTransfer = true;

        private int m_splitter1Pos = -1;

        private ClipViewChoice m_clipChoice = ClipViewChoice.AllClips;

        private string m_renderTemplateName = String.Empty;
        bool m_askAboutDiscDelete = true;
       

        #endregion Fields
        #region Constructors (1)


        /// <summary>
        /// Builds the defaults: one capture folder and one image folder, both under the user's
        /// Personal folder with names taken from string resources and each active at index 0, plus
        /// a thumbnail cache path under the per-user config directory that is not created here.
        /// </summary>
        public UIState()
        {
            m_captureFolders = new FolderList();
            m_imageFolders = new FolderList();

            ResourceFactory rfac = ResourceFactory.GetInstance();
            String strCaptureDir =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), rfac.GetString("defaultCaptureDirName"));

            WorkingDir wrkCaptureDir = new WorkingDir(strCaptureDir);
            List<WorkingDir> wrkCaptureDirList = new List<WorkingDir>(1);
            wrkCaptureDirList.Add(wrkCaptureDir);

            m_captureFolders.Folders = wrkCaptureDirList;
            m_captureFolders.ActiveIndex = 0;

            String strImageDir = 
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), rfac.GetString("defaultImageDirName"));

            WorkingDir wrkImageDir = new WorkingDir(strImageDir);
            List<WorkingDir> wrkImageDirList = new List<WorkingDir>(1);
            wrkImageDirList.Add(wrkImageDir);

            m_imageFolders.Folders = wrkImageDirList;
            m_imageFolders.ActiveIndex = 0;

            m_commonThumbnailCacheLocation = Path.Combine(Controller.ConfigDirPerUser, ResourceFactory.UT("Device Explorer Thumbnails"));
            m_commonThumbnailCacheSizeLimitMB = 10;
            // Size.Empty (0 by 0) stands until a dialog size is saved; m_imageFoldersDialogSize
            // keeps the same value as its field default.
            m_captureFoldersDialogSize = Size.Empty;
       }


        #endregion Constructors
        #region Properties (13)

        /// <summary>
        /// The setter swaps the whole FolderList, its folders and its active index together.
        /// </summary>
        public FolderList CaptureFolders
        {
            get { return m_captureFolders; }
            set { m_captureFolders = value; }
        }

        public FolderList ImageFolders
        {
            get { return m_imageFolders; }
            set { m_imageFolders = value; }
        }

        public Size CaptureFoldersDialogSize
        {
            get { return m_captureFoldersDialogSize; }
            set { m_captureFoldersDialogSize = value; }
        }

      
        public Size ImageFoldersDialogSize
        {
            get { return m_imageFoldersDialogSize; }
            set { m_imageFoldersDialogSize = value; }
        }

        public string CommonThumbnailCacheLocation
        {
            get { return m_commonThumbnailCacheLocation; }
            set { m_commonThumbnailCacheLocation = value; }
        }

        /// <summary>
        /// Fixed at true with no setter or backing field, so it cannot be turned off through this
        /// class; UseCommonThumbnailCache works the same way.
        /// </summary>
        public bool LimitCommonThumbnailCacheSize
        {
            get { return true; }
        }

        public int CommonThumbnailCacheSizeLimitMB
        {
            get { return m_commonThumbnailCacheSizeLimitMB; }
            set { m_commonThumbnailCacheSizeLimitMB = value; }
        }

        public bool UseCommonThumbnailCache
        {
            get { return true; }
        }


        public bool AutoPreviewEnabled
        {
            get { return m_autoPreview; }
            set { m_autoPreview = value; }
        }


        public int Splitter1Pos
        {
            get { return m_splitter1Pos; }
            set { m_splitter1Pos = value; }
        }


        public ClipViewChoice ClipViewFilter
        {
            get { return m_clipChoice; }
            set { m_clipChoice = value; }
        }




        public bool TryToTrimClipsDuringTransfer
        {
            get { return m_tryToTrimClipsDuringTransfer; }
            set { m_tryToTrimClipsDuringTransfer = value; }
        }
      
        private bool m_enableMultiChannelMapping = false;
        public bool EnableMultiChannelMapping
        {
            get { return m_enableMultiChannelMapping; }
            set { m_enableMultiChannelMapping = value; }
        }

        private bool m_deleteFileAfterPrint = false;
        public bool DeleteFileAfterPrint
        {
            get { return m_deleteFileAfterPrint; }
            set { m_deleteFileAfterPrint = value; }
        }

        private bool m_useAnExistingFile = false;
        public bool UseAnExistingFile
        {
            get { return m_useAnExistingFile; }
            set { m_useAnExistingFile = value; }
        }

        public string RenderTemplateName
        {
            get { return m_renderTemplateName; }
            set { m_renderTemplateName = value; }
        }

        private Rectangle m_printToDiscDialogBounds;
        public Rectangle PrintToDiscDialogBounds
        {
            get { return m_printToDiscDialogBounds; }
            set { m_printToDiscDialogBounds = value; }
        }

        private Rectangle m_addDiscDialogBounds;
        public Rectangle AddDiscDialogBounds
        {
            get { return m_addDiscDialogBounds; }
            set { m_addDiscDialogBounds = value; }
        }

        public bool AskAboutDiscDelete
        {
            get { return m_askAboutDiscDelete; }
            set { m_askAboutDiscDelete = value; }
        }
        #endregion Properties
    }

    /// <summary>
    /// Ordered list of working directories plus the index of the active one; ActiveIndex is not
    /// checked against the list, so keep it in range whenever Folders changes.
    /// </summary>
    [Serializable]
    public class FolderList : IXmlSerializable
    {
        List<WorkingDir> m_folders;
        int m_ixActive;

        public FolderList()
        {
             m_folders = new List<WorkingDir>();
             // A new list starts empty, with -1 as the active index.
             m_ixActive = -1;
        }
    
        public List<WorkingDir> Folders
        {
            get { return m_folders; }
            set { m_folders = value;  }
        }

        public int ActiveIndex
        {
            get { return m_ixActive; }
            set { m_ixActive = value;}
        }


        /// <summary>
        /// Indexes the list directly, so with ActiveIndex at -1 or past the end the list indexer
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public WorkingDir ActiveFolder
        {
            get { return m_folders[m_ixActive]; }
        }

        /// <summary>
        /// Returns each folder's ToString text in list order; an empty list gives an empty array.
        /// </summary>
        public String[] AsStringArray()
        {
            String[] stringList = new String[m_folders.Count];
    
            for (int i = 0; i<m_folders.Count; i++)
                stringList[i] = m_folders[i].ToString();
             
            return stringList;
            
        }
        #region IXmlSerializable Members

        /// <summary>
        /// No schema is supplied; the element layout is fixed by ReadXml and WriteXml.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader on a wrapping element that holds WriteXml's output: it steps past the
        /// wrapper's start, reads &lt;folderlist&gt;, the &lt;activefolder&gt; integer and each
        /// &lt;folder&gt; text, then closes &lt;folderlist&gt; and the wrapper. Folders are
        /// appended to m_folders, so call it on a freshly built instance. For example,
        /// &lt;folderlist&gt;&lt;activefolder&gt;1&lt;/activefolder&gt;&lt;folder&gt;A&lt;/folder&gt;&lt;folder&gt;B&lt;/folder&gt;&lt;/folderlist&gt;
        /// gives two folders with B active.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {  
            string elementName = reader.Name;
            reader.Read();

            //First read the wrapping element
            reader.ReadStartElement("folderlist");

            //Read the active folder
            reader.ReadStartElement("activefolder");
            m_ixActive = reader.ReadContentAsInt();
            reader.ReadEndElement();

            // The loop ends at </folderlist>; with no <folder> elements it does not run, and the
            // list stays empty.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("folder");
                String folderString = reader.ReadString();
                WorkingDir folder = new WorkingDir(folderString);
                m_folders.Add(folder);
                reader.ReadEndElement();
                // Skips whitespace between elements, so the loop test sees the next element or the
                // closing tag.
                reader.MoveToContent();
            }

            // First closes <folderlist>, then the wrapper element whose start was skipped above.
            reader.ReadEndElement();
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes the layout that ReadXml reads back; each folder is stored as its ToString text
        /// and rebuilt through the WorkingDir string constructor, so the two must round-trip.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            //Write Wrapping element
            writer.WriteStartElement("folderlist");
            
            //Write active element
            writer.WriteStartElement("activefolder");
            // The active index is written as it stands, including -1.
            writer.WriteValue(m_ixActive);
            writer.WriteEndElement();

            foreach (WorkingDir dir in m_folders)
            {
                writer.WriteStartElement("folder");
                writer.WriteString(dir.ToString());
                writer.WriteEndElement();
            }
            
            writer.WriteEndElement();

        }

        #endregion
    }
    #endregion
}
