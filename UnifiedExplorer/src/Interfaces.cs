using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl;
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.MediaInfo;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Progress of loading an item's data: not started, in progress, or done.
    /// </summary>
    internal enum LoadingState
    {
        None,
        Loading,
        Ready
    }

    /// <summary>
    /// This interface is implemented by the specific Explorer implementations (File system, Storyblocks) and holds all info and methods
    /// that are needed to represent a single explorer item. Representation is mainly the display name, file type, size, date, ... as well as the item icon
    /// Renaming methods are provided
    /// </summary>
    public interface IExplorerItemImpl
    {
        /// <summary>
        /// The name of this item within the parent path (last name)
        /// </summary>
        string PathPartName { get;  }

        /// <summary>
        /// The display name of this item, which might be different from PathPartName (for drive nodes)
        /// </summary>
        string DisplayName { get;  }

        /// <summary>
        /// Indicates if this item represents a folder or a file
        /// </summary>
        FileType FileType { get;  }

        /// <summary>
        /// the textual representation of this node (i.e. "Folder", "Explorer Jump", "Device" etc.) This is well known in Explorer DataGridView
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Indicates if this node is renamable (i.e. right click context menus will show this)
        /// </summary>
        bool IsRenamable { get; }

        /// <summary>
        /// Indicates if this node can be deleted (i.e. Delete in context menu)
        /// </summary>
        bool IsDeletable { get;  }

        /// <summary>
        /// Indicates if this container item implementation allows creating things (i.e. new Folder, new File Menu items)
        /// </summary>
        bool CanCreate { get; }

        /// <summary>
        /// Date of creation/ modification ...
        /// </summary>
        DateTime Date { get; }

        /// <summary>
        /// file size (if file)
        /// </summary>
        long FileSize { get; }

        /// <summary>
        /// the textual file format representation. Well known from Explorer Properties to indicate the file format, such as "MPEG-4 Video File"
        /// </summary>
        string FileFormat { get; }

        /// <summary>
        /// The location of the explorer item (like a full path of the file)
        /// </summary>
        string Location { get;  }

        /// <summary>
        /// The media info for this item, or null
        /// </summary>
        /// <returns>Returns the MediaInfo if this item has MediaInfo</returns>
        MediaInfo RequestMediaInfo();

        /// <summary>
        /// Gets the item icon object for this item
        /// </summary>
        IExplorerItemIcon ItemIcon { get; }

        /// <summary>
        /// Indicates if this item represents a favorite (i.e. some possibly virtual/ custom favorite shortcut)
        /// </summary>
        bool IsFavorite { get; }

        /// <summary>
        /// Should try to apply the new display name to underlying service
        /// </summary>
        /// <param name="name">The name to apply</param>
        /// <param name="newName">Contains the new display name</param>
        /// <returns>true, if rename was successful</returns>
        bool Rename(string name, out string newName);

        /// <summary>
        /// Populates this item with it's children
        /// </summary>
        /// <param name="item">The item to populate (with children)</param>
        /// <param name="append">A callback that should be called for every child that is found (thread safety needed)</param>
        void Populate(ExplorerItem item, Action<ExplorerItem> append);

        /// <summary>
        /// Enqueue enumeration (if needed)
        /// </summary>
        /// <param name="onFinished">Called when finished</param>
        void EnqueueEnumeration(Action onFinished);

        /// <summary>
        /// Gets the content view of content explorer UI
        /// </summary>
        FrameworkElement ContentView { get; }

        /// <summary>
        /// Called when content view will be shown (used to inject explorer item holder in content view)
        /// </summary>
        /// <param name="holder">Currenst selected explorer item</param>
        void PrepareForContentView(ExplorerItem holder);
		
		/// <summary>
		/// Refreshes the underlying connection (Enumeration)
		/// </summary>
		void Refresh();

        /// <summary>
        /// Should try to delete the underlying service object (file etc.)
        /// </summary>
        /// <param name="onFinished">Called if process is finished</param>
        void Delete(Action onFinished);

        /// <summary>
        /// Should try to create something (i.e. folder or new file) within the current explorer item and with the current name
        /// NOTE: This will be called when the currently visible child items of current path are up to date! (i.e. all names are known)
        /// </summary>
        /// <param name="name">Proposed name (will be checked for uniqueness in name context of current explorer item implementation)</param>
        /// <param name="onFinished">Called if everything was created</param>
        void Create(string name, Action onFinished);

        /// <summary>
        /// Should try to create (copy) something (i.e. folder or new file) within the current explorer item and with the current name
        /// NOTE: This will be called when the currently visible child items of current path are up to date! (i.e. all names are known)
        /// </summary>
        /// <param name="source">The item to copy into this item</param>
        /// <param name="onFinished">Called if everything was copied</param>
        void Copy(IExplorerItemImpl source, Action onFinished);

        /// <summary>
        /// Should try to create (move) something (i.e. folder or new file) within the current explorer item and with the current name
        /// NOTE: This will be called when the currently visible child items of current path are up to date! (i.e. all names are known)
        /// NOTE: Source can be deleted after finish
        /// </summary>
        /// <param name="source">The item to move into this item</param>
        /// <param name="onFinished">Called if everything was moved</param>
        void Move(IExplorerItemImpl source, Action onFinished);

        /// <summary>
        /// Indicates if this object contrains the given data object
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool Represents(object item);
		
		/// <summary>
		/// The raw object of this ExplorerItemImpl (i.e. a FileSystem.Node, JSON object, Custom object, ...)
		/// </summary>
		object RawData { get; }

        /// <summary>
        /// The context menu (see IExplorerMenu interface as well)
        /// </summary>
        ContextMenu Menu { get; }

        /// <summary>
        /// Buttons to show on hover in listview etc.
        /// </summary>
        DataTemplate Buttons { get; }
    }

    /// <summary>
    /// Provides functions to work with context menu
    /// </summary>
    public interface IExplorerItemMenu
    {
        /// <summary>
        /// Executes the command when "Command" or menu item "Tag" is called
        /// </summary>
        /// <param name="tagOrCommand">the Tag or Command to execute</param>
        void ExecuteCommand(string tagOrCommand);

        /// <summary>
        /// Sets up the context menu for the given explorer item
        /// </summary>
        /// <param name="context">The explorer item (with it's impementation object: IExplorerItemImpl)</param>
        void SetupMenu(ExplorerItem context);
    }

    /// <summary>
    /// Interraface indicating that this node has child change notifications
    /// </summary>
    interface INotifyChildrenChanged
    {
        /// <summary>
        /// Raised when the child list changes so the view can repopulate.
        /// </summary>
        event EventHandler ChildrenChanged;
    }

    /// <summary>
    /// Optional interface of IExplorerItemImpl: Implement if You want to inject custom view menu
    /// </summary>
    public interface IViewMenuProvider
    {
        Menu ViewMenu { get; }
    }
    
    /// <summary>
    /// Optional interface of IExplorerItemImpl: Implement if You want to inject custom content view header
    /// </summary>
    interface IContentHeaderProvider
    {
        FrameworkElement ContentHeader { get; }
    }
    
    /// <summary>
    /// Optional interface of IExplorerItemImpl: Implement if You want to inject custom content view footer
    /// </summary>
    interface IContentFooterProvider
    {
        FrameworkElement ContentFooter { get; }
    }
    
}
