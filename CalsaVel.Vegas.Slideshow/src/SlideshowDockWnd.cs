using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.Slideshow
{
	/// <summary>
	/// Hosts the slideshow view in a dockable panel whose default size is derived from the view's
	/// own size plus window chrome.
	/// </summary>
	class SlideshowDockWnd : DockableControl
	{
		protected const uint IDW_Slideshow = 22;

		SlideshowView mySlideshowView;
		SlideshowMediator mySlideshowMediator;
		Size defaultContentSize;

		public SlideshowDockWnd(SlideshowMediator mediator, string instanceName) : base(instanceName)
		{
			mySlideshowMediator = mediator;
			mySlideshowMediator.SlideshowCreated += new EventHandler<EventArgs>(HandleSlideshowCreated);
			mySlideshowView = new SlideshowView(mySlideshowMediator);
			defaultContentSize = mySlideshowView.Size;

			// Account for borders and title bar in default size
			myDefaultSize.Height = defaultContentSize.Height +
				SystemInformation.CaptionHeight +
				SystemInformation.FrameBorderSize.Height;

			// Width adds a frame border on each side, while height adds one caption and one
			// border.
			myDefaultSize.Width = defaultContentSize.Width +
				2 * SystemInformation.FrameBorderSize.Width;

			base.ParentWindowChanged += new EventHandler(HandleParentWindowChanged);
			base.Closed += new EventHandler(HandleClosed);
		}

		private void HandleClosed(object sender, EventArgs e)
		{
			mySlideshowView.Closed();
		}

		void HandleSlideshowCreated(object sender, EventArgs e)
		{
			SetFocusToMainTrackView();
		}

		public override string DisplayName
		{
			get
			{
				return SlideshowModule.LRZ("slideshowTitle");
			}
		}

		protected override Size DefaultSize
		{
			get { return myDefaultSize; }
		}

		/// <summary>
		/// Placeholder only; the constructor overwrites it with the view size plus chrome.
		/// </summary>
		Size myDefaultSize = new Size(640, 480);

		private Point myDefaultFloatingLocation = new Point(200, 100);
		public override Point DefaultFloatingLocation
		{
			get { return myDefaultFloatingLocation; }
		}

		public override uint DockWindowID
		{
			get
			{
				return IDW_Slideshow;
			}

			set
			{
				// The window ID is fixed, so any attempt to change it throws.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// True if the state(floating,docked,visible,size, etc) of this window should be
		/// maintained across sessions.
		/// </summary>
		public override bool PersistDockWindowState
		{
			get
			{
				return false;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Size the view to the client area before docking it, so the fill layout starts from
			// the panel's real size.
			mySlideshowView.Size = this.ClientSize;
			mySlideshowView.Dock = DockStyle.Fill;

			// Once added to the Controls collection, our Load event handler
			// will remain wired up and our Load event will still be called.
			mySlideshowMediator.InvokeLoad();
			this.Controls.Add(mySlideshowView);
		}

		protected override void OnLoaded(EventArgs args)
		{
			base.OnLoaded(args);
			BringToTop();
		}

		CancelEventArgs myAppWindowClosingArgs;
		protected override void OnAppWindowClosing(CancelEventArgs args)
		{
			// Calls OnClosing rather than the base OnAppWindowClosing, so the panel's close
			// handlers can veto shutdown.
			base.OnClosing(args);	// not OnAppWindowClosing

			// A cancelled close keeps its args so ReadyToClose can later resume the same shutdown.
			if (args.Cancel)
			{
				// Save the instance.  We can finish closing when
				// the ReadyToClose() method is called.
				myAppWindowClosingArgs = args;
			}
		}

		public void ReadyToClose()
		{
			// If no shutdown was held back, this does nothing.
			if (myAppWindowClosingArgs != null)
			{
				ResumeCloseAppWindow(myAppWindowClosingArgs);
			}
		}

		protected override void OnCaptionDoubleClick(CaptionDoubleClickEventArgs args)
		{
			// Double-clicking the caption restores the view's original content size, not the outer
			// window size.
			args.ControlSize = defaultContentSize;
		}

		protected void HandleParentWindowChanged(object sender, EventArgs args)
		{
			// Tooltips are reloaded because the panel has been moved to a new parent window.
			mySlideshowView.ReloadToolTips();
		}

	}
}
