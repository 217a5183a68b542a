/*
 * Sits between the slideshow dock window and the open Vegas project as a command object that owns
 * one SlideshowSettings instance and a cached list of transition sets. UI code calls the Set,
 * Insert, Delete, Move and Rotate methods, which update _settings and then raise the matching
 * change events so listeners can redraw. CreateSlideshow reads the accumulated settings and places
 * one video event per picture on a chosen track inside a single undo block. The constructor
 * subscribes to ProjectClosed, and Closed must be called to unsubscribe and dispose the picture
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.Slideshow
{
	/// <summary>
	/// Command registered under the toolbar category but hidden from toolbar, menu and keybindings,
	/// so it runs only when invoked from code.
	/// </summary>
	internal class SlideshowMediator : CustomCommand
	{
		/// <summary>
		/// A reference to the current instance of vegas. Mostly used to create new objects
		/// </summary>
		private readonly Vegas _vegas;
		/// <summary>
		/// A backing field for all the settings needed to create a slideshow
		/// </summary>
		private SlideshowSettings _settings;
		/// <summary>
		/// A backing field for the transtion presets list
		/// </summary>
		private List<SlideshowTransitionSet> _effects;

		/// <summary>
		/// Transition sets loaded from the installation directory; after the first load, later
		/// reads only re-validate the cached list.
		/// </summary>
		internal List<SlideshowTransitionSet> EffectsList
		{
			get
			{
				// The presets file is read and sorted only once. A file that cannot be read leaves
				// the list empty.
				// Validation runs on every access.
				if ( _effects == null )
				{
					try
					{
						_effects = SlideshowTransitionSet.ReadFromXml( GetTransitionsPath() );
						_effects.Sort();
					}
					catch ( Exception ) { _effects = new List<SlideshowTransitionSet>(); }
				}
				ValidateEffects();
				return _effects;
			}
		}
		/// <summary>
		/// Checks all SlideshowTransition objects in _effects.
		/// Any transition with a UniqueID not in Vegas or a non-existant preset gets removed
		/// </summary>
		private void ValidateEffects()
		{
			// Removals are collected first and applied after the inner loop, because removing from
			// Transitions while enumerating it would throw.
			foreach ( SlideshowTransitionSet effect in _effects )
			{
				List<SlideshowTransition> deleteList = new List<SlideshowTransition>();
				foreach ( SlideshowTransition transition in effect.Transitions )
				{
					PlugInNode plugin = _vegas.Transitions.FindChildByUniqueID( transition.GetUniqueID() );

					// A preset of -1 skips the preset check. Otherwise a transition is dropped
					// only when its preset number exceeds the plugin's preset count; with 3
					// presets, preset 3 is kept and preset 4 is removed.
					if ( plugin == null || transition.Preset != -1 && plugin.Presets.Count < transition.Preset )
					{
						deleteList.Add( transition );
					}
				}

				foreach ( SlideshowTransition del in deleteList )
				{
					effect.Transitions.Remove( del );
					SlideshowDebug.Print( "Removing transition from transition set ({0}) (UniqueID: ({1}), preset: ({2})", effect.Name, del.GetUniqueID(), del.Preset );
				}

			}
		}

		/// <summary>
		/// Settings are built from the project before _vegas is stored. The ProjectClosed
		/// subscription made here is removed again in Closed.
		/// </summary>
		public SlideshowMediator( CalsaVel.Vegas.Vegas vegas )
			: base( CommandCategory.Toolbar, "Slideshow" )
		{
			CanAddToToolbar = false;
			CanAddToMenu = false;
			CanAddToKeybindings = false;

			SlideshowDebug.Print( "Entering..." );
			_settings = new SlideshowSettings( vegas.Project );
			_vegas = vegas;

			SlideshowDebug.Print( "Project Properties: {0} x {1}", _vegas.Project.Video.Width, _vegas.Project.Video.Height );

			_vegas.ProjectClosed += HandleProjectClosed;


		}

		/// <summary>
		/// Returns a Win32Window with the HWND of the Main Vegas Window
		/// Used for displaying modal dialogs
		/// </summary>
		internal IWin32Window VegasMainWindow
		{
			get { return _vegas.MainWindow; }
		}

		internal string LastAddPicturesDirectory
		{
			get
			{
				string lastDirectory;
				// Falls back to the user's My Pictures folder when Vegas has no stored directory
				// or the stored one no longer exists.
				Vegas.COM.GetLastAddPicturesDirectory( out lastDirectory );
				if ( string.IsNullOrEmpty( lastDirectory ) || !Directory.Exists( lastDirectory ) )
				{
					lastDirectory = Environment.GetFolderPath( Environment.SpecialFolder.MyPictures );
				}
				return lastDirectory;
			}
			set
			{
				SlideshowDebug.Print( "Setting Last Add Pictures Directory to ({0})", value );
				Vegas.COM.SetLastAddPicturesDirectory( value );
			}
		}

		/// <summary>
		/// A new dock window is constructed on every invocation but loaded only when no dock view
		/// named NewSlideshow can be activated. AutoLoadCommand is set in both cases. Any failure
		/// is shown as an error, and the base handler runs regardless.
		/// </summary>
		protected override void OnInvoked( EventArgs args )
		{
			SlideshowDebug.Print( "Entering..." );
			try
			{

				SlideshowDockWnd newSlideshow = new SlideshowDockWnd( this, "NewSlideshow" );
				if ( !_vegas.ActivateDockView( "NewSlideshow" ) )
				{
					SlideshowDebug.Print( "OnInvoked::ActivateDockView() Failed" );
					_vegas.LoadDockView( newSlideshow );
				}
				else
				{
					SlideshowDebug.Print( "OnInvoked::ActivateDockView() Succeeded" );
				}
				newSlideshow.AutoLoadCommand = this;

			}
			catch ( Exception dialogException )
			{
				_vegas.ShowError( LRZ( "errInvoked" ), dialogException.ToString() );
			}
			finally
			{
				base.OnInvoked( args );
			}
		}

		/// <summary>
		/// A wrapper for the DefaultSettings class
		/// </summary>
		internal void LoadDefaultSettings()
		{
			SlideshowDebug.Print( "Entering..." );

			// Defaults come from the settings file and are copied into the existing settings
			// object, so the dock window keeps the same instance.
			_settings.CopySettings( DefaultSettings.GetDefaults( _vegas.Project, GetSettingsPath() ) );
			// The defaults name their effect set only; the set of that name in the list carries
			// the transitions.
			int effectIndex = EffectsList.IndexOf( _settings.Effects );
			if ( effectIndex >= 0 )
				_settings.Effects = EffectsList[effectIndex];

			// Raised after the effect swap so listeners see the resolved set.
			OnRefreshAllSettings();
		}

		/// <summary>
		/// Used for when a new document is loaded or settings are reverted back to defaults.
		/// </summary>
		private void OnRefreshAllSettings()
		{
			OnStartModeChanged();
			OnStartPosChanged();
			OnLengthSettingChanged();
			OnSecsPerSlideChanged();
			OnTotalSlideshowLengthChanged();
			OnComputedPictureLengthChanged();
			OnOverlapChanged();
			OnSelectedEffectChanged();
			OnActualSlideshowLengthChanged();
		}

		internal event EventHandler<SelectedEffectChangedEventArgs> SelectedEffectChanged;
		private void OnSelectedEffectChanged()
		{
			if ( SelectedEffectChanged != null )
			{
				SelectedEffectChanged( this, new SelectedEffectChangedEventArgs( _settings.Effects ) );
			}
		}

		internal event EventHandler<StartModeChangedEventArgs> StartModeChanged;
		private void OnStartModeChanged()
		{
			if ( StartModeChanged != null )
			{
				StartModeChanged( this, new StartModeChangedEventArgs( _settings.StartAtCursor ) );
			}
		}

		internal void CreateSlideshow()
		{
			CreateSlideshow( CreateSlideshowMode.PromptForBadFiles );
		}

		/// <summary>
		/// Everything runs inside one undo block. Undo block checks are suppressed for the duration
		/// and turned back on in the finally block, even when the method throws.
		/// </summary>
		internal void CreateSlideshow( CreateSlideshowMode mode )
		{
			Project proj = _vegas.Project;

			using ( UndoBlock ub = new UndoBlock( proj, LRZ( "undoTitle" ) ) )
			{
				Vegas.COM.SuppressUndoBlockCheck( true );
				try
				{
				SlideshowDebug.Print( "Entering..." );

				//Get destination Track
				VideoTrack destTrack = GetDestinationTrack( proj );

				Timecode currentStartPos;
				if ( _settings.StartAtCursor )
				{
					currentStartPos = _vegas.Transport.CursorPosition;
				}
				else
				{
					currentStartPos = _settings.SlideshowStartTimecode;
				}

				Timecode pictureLength = _settings.ActualPictureLength;
				// Step between event starts. For example, 5 s pictures with 1 s of overlap give
				// starts at 0, 4 and 8 s, each event overlapping the next by 1 s.
				Timecode distToNextPicture = pictureLength - ProjectTimecode.FromSeconds( proj, _settings.SecsOfOverlap );

				List<PictureError> pictureErrors = new List<PictureError>();
				List<int> deleteIndexes = new List<int>();
				Picture p;

				bool reduceInterlace = ReduceInterlaceFlicker();

				for ( int i = 0; i < _settings.Pictures.Count; i++ )
				{
					p = _settings.Pictures[i];

					bool addPicture = true;
					if ( !File.Exists( p.Path ) )
					{
						pictureErrors.Add( new PictureError( p.Path, PictureErrorCode.FileNotFound ) );
						addPicture = false;
					}

					Media picture = null;
					VideoEvent vEvent = null;

					if ( addPicture )
					{
						// An existing media pool entry for the path is reused; otherwise a new
						// media object is created for it.
						picture = _vegas.Project.MediaPool.Find( p.Path );
						if ( picture == null )
						{
							picture = Media.CreateInstance( proj, p.Path );
						}

						if ( !picture.IsValid() || picture.IsOffline() )
						{
							pictureErrors.Add( new PictureError( p.Path, PictureErrorCode.CouldNotRead ) );
							addPicture = false;
						}
					}

					if ( addPicture )
					{
						vEvent = destTrack.AddVideoEvent( currentStartPos, pictureLength );

						currentStartPos += distToNextPicture;
					}
					else
					{
						// In prompt mode and when empty events are asked for, a placeholder event
						// takes the bad picture's slot and advances the position. In prompt mode the
						// undo block is cancelled afterwards anyway.
						if ( CreateSlideshowMode.PromptForBadFiles == mode || CreateSlideshowMode.InsertEmptyEventsForBadFiles == mode )
						{
							vEvent = destTrack.AddVideoEvent( currentStartPos, pictureLength );

							currentStartPos += distToNextPicture;
							continue;
						}
						else if ( CreateSlideshowMode.SkipBadFiles == mode )
						{
							deleteIndexes.Add( i );

							continue;
						}
						continue;
					}

					// Rotation is set on the media's streams, so every event that uses the same
					// file shares the orientation.
					foreach ( VideoStream stream in picture.Streams )
					{
						if ( stream.Rotation != p.Orientation )
						{
							stream.Rotation = p.Orientation;
						}
					}


					// The event shows the first video stream of the picture, and effects are
					// applied only after the take exists because cropping reads the active take's
					// media.
					vEvent.AddTake( picture.GetVideoStreamByIndex( 0 ) );
					ApplyEffects( vEvent, _settings.Effects );
					vEvent.ReduceInterlace = reduceInterlace;
				}
				// Prompt mode cancels the undo block so every event added in this pass is rolled
				// back, then hands the collected errors to the caller.
				if ( pictureErrors.Count > 0 && CreateSlideshowMode.PromptForBadFiles == mode )
				{
					ub.Cancel = true;
					throw new CreateSlideshowException( pictureErrors );
				}

				// In skip mode the bad pictures are removed from the list afterwards. DeletePhotos
				// raises the deletion and length events.
				if ( CreateSlideshowMode.SkipBadFiles == mode )
				{
					DeletePhotos( deleteIndexes );
				}

				// After the loop currentStartPos sits one step past the last event, so stepping
				// back and adding the picture length lands on that event's end. With three 5 s
				// pictures and 1 s overlap: 12 − 4 + 5 = 13, which is 8 + 5.
				_vegas.Transport.CursorPosition = currentStartPos - distToNextPicture + _settings.ActualPictureLength;
				_vegas.Transport.ViewCursor( false );

				OnSlideshowCreated();

				Vegas.COM.TutorNotify( Vegas.TutorIDs.TUTOR_ID_SLIDESHOW );
				}
				finally
				{
					Vegas.COM.SuppressUndoBlockCheck( false );
				}
			}

		}

		/// <summary>
		/// Sets a random fade-in transition from the set, then resizes the first motion keyframe,
		/// either cropping to fill or fitting to the project aspect. Pan and zoom are applied last
		/// so they start from the resized frame.
		/// </summary>
		private void ApplyEffects( VideoEvent vEvent, SlideshowTransitionSet effects )
		{
			//Effect
			if ( effects.HasTransitions )
			{
				SlideshowTransition trans = effects.GetRandomTransition();
				PlugInNode pNode = _vegas.Transitions.FindChildByUniqueID( trans.GetUniqueID() );

				Effect vegasEffect = new Effect( pNode );
				vEvent.FadeIn.Transition = vegasEffect;

				int presetIndex = trans.Preset;
				// The preset is applied only when its index falls inside the plugin's preset list;
				// otherwise the effect keeps its own default settings.
				if ( 0 <= presetIndex && presetIndex < pNode.Presets.Count )
				{
					vegasEffect.Preset = pNode.Presets[presetIndex].Name;
				}
				else
				{
					SlideshowDebug.Print( "presetIndex {0} was out of range", presetIndex );
				}
			}

			Size projVidSize = new Size( _vegas.Project.Video.Width, _vegas.Project.Video.Height );
			double projAspect = (double)projVidSize.Width / projVidSize.Height;
			double projPixelAspect = _vegas.Project.Video.PixelAspectRatio;
			SlideshowDebug.Print( "Project Dimensions: {0} x {1}\nProject Aspect Ratio: {2}\nProject Pixel Aspect Ratio: {3}", projVidSize.Width, projVidSize.Height, projAspect, projPixelAspect );

			// Crop-to-fill derives a target aspect from the project's width, height and pixel
			// aspect, multiplied by the picture's pixel aspect. A pixel aspect below 0.001 counts
			// as 1.
			if ( effects.CropToFill() )
			{
				double picPixelAspect = 1;
				if ( vEvent.ActiveTake.Media.HasVideo() )
				{
					picPixelAspect = vEvent.ActiveTake.Media.GetVideoStreamByIndex( 0 ).PixelAspectRatio;
					if ( 0.001 > picPixelAspect )
						picPixelAspect = 1;
				}
				double mediaAspect = (projVidSize.Width * projPixelAspect / projVidSize.Height) * picPixelAspect;

				if ( 0.001 < mediaAspect )
				{
					VideoMotionBounds inBounds = vEvent.VideoMotion.Keyframes[0].Bounds;

					SlideshowDebug.Print( "aspect: {0}", mediaAspect );

					double bottomRightY = inBounds.BottomRight.Y;
					// Width is derived from the height first; if that is wider than the current
					// bounds, the height is derived from the width instead. On a 1920x1080 project
					// with square pixels (aspect about 1.778) and 1000x1000 bounds, X becomes 1000
					// and Y becomes 562.5, giving a scale of (1, 0.5625).
					double bottomRightX = mediaAspect * bottomRightY;
					if ( bottomRightX > inBounds.BottomRight.X )
					{
						bottomRightX = inBounds.BottomRight.X;
						bottomRightY = bottomRightX / mediaAspect;
					}
					SlideshowDebug.Print( "Old bounds: {0} x {1} New bounds: {2} x {3}",
						inBounds.BottomRight.X, inBounds.BottomRight.Y, bottomRightX, bottomRightY );
					vEvent.VideoMotion.Keyframes[0].ScaleBy( new VideoMotionVertex( (float)( bottomRightX / inBounds.BottomRight.X ), (float)bottomRightY / inBounds.BottomRight.Y ) );
				}
			}
			else
			{
				// Keeps the longer side and recomputes the other from the project aspect, rounded
				// to a whole number. For 1600x1200 bounds on a 1920x1080 square-pixel project, Y
				// becomes round(1600 / 1.778) = 900 and the scale is (1, 0.75).
				VideoMotionBounds inBounds = vEvent.VideoMotion.Keyframes[0].Bounds;
				VideoMotionVertex newBounds = new VideoMotionVertex( inBounds.BottomRight.X, inBounds.BottomRight.Y );
				if ( inBounds.BottomRight.X > inBounds.BottomRight.Y )
				{
					newBounds.Y = (float)(int)Math.Round( newBounds.X / projPixelAspect / projAspect );
				}
				else
				{
					newBounds.X = (float)(int)Math.Round( newBounds.Y * projPixelAspect * projAspect );
				}
				SlideshowDebug.Print( "Old bounds: {0} x {1} New bounds: {2} x {3}", inBounds.BottomRight.X, inBounds.BottomRight.Y, newBounds.X, newBounds.Y );
				vEvent.VideoMotion.Keyframes[0].ScaleBy( new VideoMotionVertex( newBounds.X / inBounds.BottomRight.X, newBounds.Y / inBounds.BottomRight.Y ) );
			}

			if ( effects.HasPan )
			{
				ApplyRandomPan( vEvent.VideoMotion );
			}

			if ( effects.HasZoom )
			{
				ApplyZoom( vEvent.VideoMotion );
			}
		}

		/// <summary>
		/// Used to notify whoever is listening that the slideshow was created.
		/// </summary>
		private void OnSlideshowCreated()
		{
			if ( SlideshowCreated != null )
			{
				SlideshowCreated( this, new EventArgs() );
			}
		}

		/// <summary>
		/// A public delegate field rather than an event, raised after a successful CreateSlideshow.
		/// </summary>
		internal EventHandler<EventArgs> SlideshowCreated;

		internal void SetEffectsList()
		{
			// Uses the backing field rather than EffectsList, so no loading or validation happens
			// here.
			_settings.Effects = _effects[4];
		}

		/// <summary>
		/// Wrapper for SlideshowDockWnd and SlideshowDlg
		/// </summary>
		internal void SetSlideLength( double slideLength )
		{
			SlideshowDebug.Print( "Entering..." );
			_settings.SecsPerSlide = slideLength;
			OnSecsPerSlideChanged();
			OnActualSlideshowLengthChanged();
		}

		/// <summary>
		/// Text that cannot be parsed is logged and the length is set to 0.
		/// </summary>
		internal void SetSlideLength( string slideLength )
		{
			SlideshowDebug.Print( "Entering..." );
			double time = 0;
			if ( !double.TryParse( slideLength, out time ) )
			{
				SlideshowDebug.Print( "Error, could not parse slide duration value <{0}> to double", slideLength );
			}
			SetSlideLength( time );
		}

		internal event EventHandler<SettingValueChangedEventArgs> SecsPerSlideChanged;
		private void OnSecsPerSlideChanged()
		{
			if ( SecsPerSlideChanged != null )
			{
				SettingValueChangedEventArgs args =
					new SettingValueChangedEventArgs( _settings.SecsPerSlide.ToString() );
				SecsPerSlideChanged( this, args );
			}
		}

		/// <summary>
		/// The number is turned into text and parsed as a project timecode by the string overload.
		/// </summary>
		internal void SetStartPos( double startPos )
		{
			SlideshowDebug.Print( "Entering..." );
			SetStartPos( startPos.ToString() );
		}

		internal void SetStartPos( string startPos )
		{
			SlideshowDebug.Print( "Entering..." );
			Timecode tc = ProjectTimecode.FromString( _vegas.Project, startPos );

			_settings.SlideshowStartTimecode = tc;
			OnStartPosChanged();
		}

		internal event EventHandler<SettingValueChangedEventArgs> StartPosChanged;
		private void OnStartPosChanged()
		{
			if ( StartPosChanged != null )
			{
				SettingValueChangedEventArgs args =
					new SettingValueChangedEventArgs( _settings.SlideshowStartTimecode.ToString() );
				StartPosChanged( this, args );
			}
		}

		internal void SetTotalLength( Timecode totalLength )
		{
			SlideshowDebug.Print( "Entering..." );
			SetTotalLength( totalLength.ToString() );
		}

		/// <summary>
		/// Parsed as a project timecode. Besides the total length, the per-picture length and
		/// actual length events are raised, because both are derived from the total.
		/// </summary>
		internal void SetTotalLength( string totalLength )
		{
			SlideshowDebug.Print( "Entering..." );
			Timecode tc = ProjectTimecode.FromString( _vegas.Project, totalLength );

			//Picture Count
			int picCount = _settings.Pictures.Count;

			_settings.TotalSlideshowLength = ProjectTimecode.FromString( _vegas.Project, totalLength );
			OnTotalSlideshowLengthChanged();

			OnComputedPictureLengthChanged();
			OnActualSlideshowLengthChanged();
		}

		internal event EventHandler<SettingValueChangedEventArgs> TotalSlideshowLengthChanged;
		private void OnTotalSlideshowLengthChanged()
		{
			if ( TotalSlideshowLengthChanged != null )
			{
				TotalSlideshowLengthChanged( this, new SettingValueChangedEventArgs( _settings.TotalSlideshowLength.ToString() ) );
			}
		}

		/// <summary>
		/// Only checks the index against EffectsList and stores the set; no change event is raised
		/// here.
		/// </summary>
		internal void SetSelectedEffect( int index )
		{
			SlideshowDebug.Print( "Entering..." );
			if ( index < 0 || EffectsList.Count <= index )
				throw new ArgumentOutOfRangeException( "index", index, "value was out of EffectsList range" );
			_settings.Effects = EffectsList[index];
		}

		/// <summary>
		/// Wrapper for SlideshowDockWnd and SlideshowDlg
		/// </summary>
		/// <param name="paths"></param>
		internal void AddPictures( ICollection<string> paths )
		{
			// Appending is an insert at the current count.
			InsertPictures( _settings.Pictures.Count, paths );
		}

		internal void InsertPictures( int index, ICollection<string> paths )
		{
			SlideshowDebug.Print( "Entering..." );
			// Insert returns the Picture objects it created, and listeners receive them together
			// with the insertion index.
			IList<Picture> newPictures = _settings.Pictures.Insert( index, paths );

			OnPicturesAdded( newPictures, index );

			OnComputedPictureLengthChanged();
			OnActualSlideshowLengthChanged();
		}

		internal event EventHandler<PictureAddedEventArgs> PicturesAdded;
		private void OnPicturesAdded( IList<Picture> pictures, int index )
		{
			if ( PicturesAdded != null )
			{
				PicturesAdded( this, new PictureAddedEventArgs( pictures, index ) );
			}
		}

		internal void DeletePhotos( ICollection<int> indexes )
		{
			SlideshowDebug.Print( "Entering..." );

			// Indexes are sorted in descending order so each removal leaves the lower indexes
			// still pointing at the same pictures. For example, [1, 3] removes 3 and then 1.
			// Listeners receive the descending list.
			List<int> deleteIndexes = new List<int>( indexes );
			deleteIndexes.Sort();
			deleteIndexes.Reverse();
			foreach ( int index in deleteIndexes )
			{
				SlideshowDebug.Print( "Attempting to delete element {0}", index );
				_settings.Pictures.RemoveAt( index );
			}

			PicturesDeleted( this, new PicturesDeletedEventArgs( deleteIndexes ) );

			OnComputedPictureLengthChanged();
			OnActualSlideshowLengthChanged();
		}

		internal event EventHandler<PicturesDeletedEventArgs> PicturesDeleted;

		internal event EventHandler<SettingValueChangedEventArgs> ComputedPictureLengthChanged;
		private void OnComputedPictureLengthChanged()
		{
			SlideshowDebug.Print( "Entering..." );
			if ( ComputedPictureLengthChanged != null )
			{
				ComputedPictureLengthChanged( this, new SettingValueChangedEventArgs( _settings.GetComputedPictureLength().ToString( "F2" ) ) );
			}
		}

		internal void RotatePictureClockwise( ICollection<int> indexes )
		{
			SlideshowDebug.Print( "Entering..." );
			RotateThumb( indexes, true );
		}

		internal void RotatePictureCounterClockwise( ICollection<int> indexes )
		{
			SlideshowDebug.Print( "Entering..." );
			RotateThumb( indexes, false );
		}

		/// <summary>
		/// Raises one PicturesRotated event per index. The orientation stored on the picture is
		/// copied to the media stream rotation when the slideshow is created.
		/// </summary>
		private void RotateThumb( ICollection<int> indexes, bool isClockwise )
		{
			SlideshowDebug.Print( "Entering..." );
			foreach ( int index in indexes )
			{
				Picture pic = _settings.Pictures[index];
				if ( isClockwise )
				{
					pic.RotateClockwise();
				}
				else
					pic.RotateCounterClockwise();

				PicturesRotated( this, new PicturesRotatedEventArgs( index, pic ) );
			}
		}

		internal event EventHandler<PicturesRotatedEventArgs> PicturesRotated;
		/// <summary>
		/// The move is skipped when destination + 1 would fall past the end of the list.
		/// </summary>
		private void MovePictureForward( int index, int destination )
		{
			SlideshowDebug.Print( "Entering..." );
			if ( destination + 1 < _settings.Pictures.Count )
			{
				_settings.Pictures.MoveTo( index, destination + 1 );
				PictureMoved( this, new PictureMovedEventArgs( index, destination + 1 ) );
			}
		}

		/// <summary>
		/// Walks the selection from last to first. A picture moves only when the slot after it does
		/// not hold another selected picture; destinations records where each one ended up. For 5
		/// pictures with [2, 3], 3 moves to 4, then 2 moves to 3, so the block shifts together.
		/// With [3, 4], index 4 is last and does not move, and 3 is then blocked by 4.
		/// </summary>
		internal void MovePicturesForward( List<int> indexes )
		{
			indexes.Sort();
			indexes.Reverse();
			List<int> destinations = new List<int>( indexes );
			int t = 0;
			foreach ( int index in indexes )
			{
				if ( index < _settings.Pictures.Count - 1 )
				{
					if ( !destinations.Contains( index + 1 ) )
					{
						MovePictureForward( index, index );
						destinations[t]++;
					}
				}
				t++;
			}
		}

		/// <summary>
		/// The move is skipped when destination − 1 would fall below zero.
		/// </summary>
		private void MovePictureBackward( int index, int destination )
		{
			SlideshowDebug.Print( "Entering..." );
			if ( destination - 1 >= 0 )
			{
				_settings.Pictures.MoveTo( index, destination - 1 );
				PictureMoved( this, new PictureMovedEventArgs( index, destination - 1 ) );
			}
		}

		/// <summary>
		/// Mirror of MovePicturesForward, working from first to last. With [0, 1], 0 cannot move
		/// and 1 is blocked by 0.
		/// </summary>
		internal void MovePicturesBackward( List<int> indexes )
		{
			indexes.Sort();
			List<int> destinations = new List<int>( indexes );
			int t = 0;
			foreach ( int index in indexes )
			{
				if ( index > 0 )
				{
					if ( !destinations.Contains( index - 1 ) )
					{
						MovePictureBackward( index, index );
						destinations[t]--;
					}
				}
				t++;
			}

		}

		/// <summary>
		/// Sorts the caller's list in place. The event carries the lowest and highest affected
		/// positions plus the destination that MoveTo reports.
		/// </summary>
		internal void MovePicturesTo( List<int> indexes, int destination )
		{

			System.Collections.ObjectModel.ReadOnlyCollection<int> realIndexes = indexes.AsReadOnly();
			indexes.Sort();

			int newDestination = _settings.Pictures.MoveTo( indexes, destination );
			int y = Math.Min( indexes[0], destination );
			int t = Math.Max( indexes[indexes.Count - 1], destination - 1 );
			PicturesMoved( this, new PicturesMovedEventArgs( y, t, newDestination ) );
		}

		internal event EventHandler<PictureMovedEventArgs> PictureMoved;
		internal event EventHandler<PicturesMovedEventArgs> PicturesMoved;
		/// <summary>
		/// Only the actual-length event is raised; LengthSettingChanged is raised only through
		/// OnRefreshAllSettings.
		/// </summary>
		internal void SetLengthSetting( SlideshowLengthSetting lengthSetting )
		{
			SlideshowDebug.Print( "Entering..." );
			_settings.LengthSetting = lengthSetting;
			OnActualSlideshowLengthChanged();
		}

		internal event EventHandler<LengthSettingChangedEventArgs> LengthSettingChanged;
		private void OnLengthSettingChanged()
		{
			if ( LengthSettingChanged != null )
			{
				LengthSettingChanged( this, new LengthSettingChangedEventArgs( _settings.LengthSetting ) );
			}
		}

		/// <summary>
		/// Shrinks the first keyframe to 95% and shifts it by half of the shrinkage, with a random
		/// sign per axis. An end keyframe at the picture length is then moved by twice that amount
		/// in the opposite direction, so the frame pans across the event. For a width of 1000, the
		/// shrinkage is 50, the start moves 25 and the end moves −50.
		/// </summary>
		private void ApplyRandomPan( VideoMotion motion )
		{
			SlideshowDebug.Print( "Entering..." );
			VideoMotionKeyframe key = motion.Keyframes[0];
			SizeF origRect = new SizeF(
				key.BottomRight.X - key.BottomLeft.X,
				key.BottomLeft.Y - key.TopLeft.Y
				);

			key.ScaleBy( new VideoMotionVertex( .95f, .95f ) );

			SizeF resultRect = new SizeF(
				key.BottomRight.X - key.BottomLeft.X,
				key.BottomLeft.Y - key.TopLeft.Y
				);

			PointF sizeDiff = new PointF( origRect.Width - resultRect.Width, origRect.Height - resultRect.Height );
			int rndX = FlipACoin() ? 1 : -1;
			int rndY = FlipACoin() ? 1 : -1;

			VideoMotionVertex halfDelta = new VideoMotionVertex(
				rndX * ( sizeDiff.X / 2 ),
				rndY * ( sizeDiff.Y / 2 )
				);

			key.MoveBy( halfDelta );

			if ( 2 > motion.Keyframes.Count )
			{
				VideoMotionKeyframe endMotion = new VideoMotionKeyframe( _vegas.Project, _settings.ActualPictureLength );
				motion.Keyframes.Add( endMotion );
			}

			halfDelta.X = halfDelta.X * -2;
			halfDelta.Y = halfDelta.Y * -2;

			motion.Keyframes[1].MoveBy( halfDelta );

		}

		/// <summary>
		/// Makes sure a second keyframe exists at the picture length, then a coin flip picks either
		/// the first or the second keyframe to scale to 85%, so the two keyframes differ in size.
		/// </summary>
		private void ApplyZoom( VideoMotion motion )
		{
			SlideshowDebug.Print( "Entering..." );
			VideoMotionKeyframe key;
			if ( motion.Keyframes.Count == 1 )
			{
				key = new VideoMotionKeyframe( _vegas.Project, _settings.ActualPictureLength );
				motion.Keyframes.Add( key );
			}
			else
			{
				key = motion.Keyframes[1];
			}

			float scaleValue = .85f;

			if ( FlipACoin() )
				key = motion.Keyframes[0];

			key.ScaleBy( new VideoMotionVertex( scaleValue, scaleValue ) );

		}

		/// <summary>
		/// Picks the first selected video track, otherwise the first video track, otherwise a newly
		/// added video track.
		/// </summary>
		private VideoTrack GetDestinationTrack( Project project )
		{
			SlideshowDebug.Print( "Entering..." );
			VideoTrack destTrack = null;
			VideoTrack firstVidTrack = null;

			foreach ( Track track in project.Tracks )
			{
				if ( track.IsVideo() )
				{
					if ( null == firstVidTrack )
					{
						firstVidTrack = (VideoTrack)track;
					}

					if ( track.Selected )
					{
						destTrack = (VideoTrack)track;
						break;
					}
				}
			}

			if ( null == destTrack )
			{
				if ( null == firstVidTrack )
				{
					destTrack = project.AddVideoTrack();
				}
				else
				{
					destTrack = firstVidTrack;
				}
			}

			return destTrack;
		}

		/// <summary>
		/// Cursor position in seconds, returned as 0 when the cursor is at or before zero.
		/// </summary>
		internal double GetCursorPosition()
		{
			SlideshowDebug.Print( "Entering..." );
			if ( _vegas.Transport.CursorPosition.ToMilliseconds() > 0 )
			{
				return _vegas.Transport.CursorPosition.ToMilliseconds() / SlideshowConstants.MILLISECONDS_PER_SECOND;
			}
			return 0.0;
		}

		/// <summary>
		/// Next(0, 2) yields 0 or 1, so each outcome has an even chance.
		/// </summary>
		private bool FlipACoin()
		{
			return random.Next( 0, 2 ) == 0 ? true : false;
		}

		/// <summary>
		/// A single generator is shared by all coin flips, so successive calls draw from one
		/// sequence.
		/// </summary>
		private Random random = new Random();

		internal PictureList TempGetPictures()
		{
			return _settings.Pictures;
		}

		private string LRZ( string rezID )
		{
			return SlideshowModule.LRZ( rezID );
		}

		/// <summary>
		/// Text that cannot be parsed is logged and the overlap is set to 0.
		/// </summary>
		internal void SetOverlap( string overlap )
		{
			SlideshowDebug.Print( "Entering..." );
			double value = 0;
			if ( !double.TryParse( overlap, out value ) )
			{
				SlideshowDebug.Print( "Error, could not parse overlap value <{0}> to double", overlap );
			}
			SetOverlap( value );
		}

		/// <summary>
		/// Overlap changes the step between pictures in CreateSlideshow, which is why the computed
		/// and actual length events are raised too.
		/// </summary>
		internal void SetOverlap( double overlap )
		{
			SlideshowDebug.Print( "Entering..." );
			_settings.SecsOfOverlap = overlap;
			OnOverlapChanged();
			OnComputedPictureLengthChanged();
			OnActualSlideshowLengthChanged();
		}


		internal EventHandler<SettingValueChangedEventArgs> OverlapChanged;
		private void OnOverlapChanged()
		{
			if ( OverlapChanged != null )
			{
				SettingValueChangedEventArgs args =
					new SettingValueChangedEventArgs( _settings.SecsOfOverlap.ToString() );
				OverlapChanged( this, args );
			}
		}

		internal EventHandler<SettingValueChangedEventArgs> ActualSlideshowLengthChanged;
		private void OnActualSlideshowLengthChanged()
		{
			SlideshowDebug.Print( "Entering..." );
			if ( ActualSlideshowLengthChanged != null )
			{
				ActualSlideshowLengthChanged( this, new SettingValueChangedEventArgs( GetActualSlideshowLengthText() ) );
			}
		}

		private string GetActualSlideshowLengthText()
		{
			SlideshowDebug.Print( "Entering..." );
			return _settings.ActualSlideshowLength.ToString();
		}

		internal void SetStartAtCursor( bool startAtCursor )
		{
			SlideshowDebug.Print( "Entering..." );
			_settings.StartAtCursor = startAtCursor;
		}

		/// <summary>
		/// Writes the current settings to the same file that LoadDefaultSettings reads.
		/// </summary>
		internal void SaveAsDefaults()
		{
			SlideshowDebug.Print( "Entering..." );
			DefaultSettings.SaveAsNewDefaults( GetSettingsPath(), _settings );
		}

		/// <summary>
		/// When Vegas has no stored path, a file in the application data folder is chosen and
		/// recorded, and any existing file there is deleted. Failures during that deletion are
		/// ignored.
		/// </summary>
		private string GetSettingsPath()
		{
			string path;
			Vegas.COM.GetSpecialPrefsPath( SpecialPrefsPathID.SPECIAL_USER_PREFS__SLIDESHOW, out path );
			if ( string.IsNullOrEmpty( path ) )
			{
				string appDataPath = _vegas.GetApplicationDataPath( Environment.SpecialFolder.ApplicationData );
				path = Path.Combine( appDataPath, "SlideshowSettings.xml" );
				Vegas.COM.SetSpecialPrefsPath( SpecialPrefsPathID.SPECIAL_USER_PREFS__SLIDESHOW, path );
				try
				{
					if ( File.Exists( path ) )
					{
						File.Delete( path );
					}

				}
				catch ( Exception )
				{ }
			}

			return path;
		}

		private string GetTransitionsPath()
		{
			return Path.Combine( _vegas.InstallationDirectory, "CalsaVel.Vegas.Slideshow.xml" );
		}

		/// <summary>
		/// Public delegate field raised by InvokeLoad.
		/// </summary>
		internal EventHandler<EventArgs> Load;

		public void InvokeLoad()
		{
			SlideshowDebug.Print( "Entering..." );
			if ( Load != null )
			{
				Load( this, new EventArgs() );
			}
		}

		internal void GetSlideshowToolBarHIL( out IntPtr HILStd, out IntPtr HILHot, out IntPtr HILDis, out IntPtr imgX, out IntPtr imgY )
		{
			Vegas.COM.GetSlideshowToolBarHIL( out HILStd, out HILHot, out HILDis, out imgX, out imgY );
		}

		/// <summary>
		/// Read once per CreateSlideshow call and applied to every event it creates.
		/// </summary>
		private bool ReduceInterlaceFlicker()
		{
			bool reduceInterlace = false;
			Vegas.COM.GetReduceInterlaceSlideshowEvents( out reduceInterlace );
			return reduceInterlace;
		}

		/// <summary>
		/// Counterpart of the constructor: disposes the picture list and removes the ProjectClosed
		/// handler.
		/// </summary>
		internal void Closed()
		{
			_settings.Pictures.Dispose();
			_vegas.ProjectClosed -= HandleProjectClosed;
		}

		/// <summary>
		/// Removes pictures from the front until the list is empty, recording indexes from the last
		/// position down, so three pictures give [2, 1, 0], matching the descending order
		/// DeletePhotos reports. A failing removal ends the loop early.
		/// </summary>
		private void HandleProjectClosed( object sender, EventArgs args )
		{
			List<int> deleteIndexes = new List<int>();

			int index = _settings.Pictures.Count - 1;
			while ( 0 < _settings.Pictures.Count )
			{
				try
				{
					Picture p = _settings.Pictures[0];
					_settings.Pictures.Remove( p );
					deleteIndexes.Add( index-- );
				}
				catch { break; }
			}

			if ( PicturesDeleted != null )
				PicturesDeleted( this, new PicturesDeletedEventArgs( deleteIndexes ) );

			OnComputedPictureLengthChanged();
			OnActualSlideshowLengthChanged();
		}
	}
}
