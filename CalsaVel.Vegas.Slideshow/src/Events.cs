/*
 * Event argument types that carry the data of picture-list and slideshow-setting changes from the
 * code that raises each event to its handlers.
 */
using System;
using System.Collections.Generic;

namespace CalsaVel.Vegas.Slideshow
{
    class SettingValueChangedEventArgs : EventArgs
    {
        public SettingValueChangedEventArgs(String formattedValue)
        {
            FormattedValue = formattedValue;
        }

        public String FormattedValue { get; private set; }
    }
	
    /// <summary>
    /// The collection reference is stored as given, not copied, so handlers see any later change
    /// the sender makes to it.
    /// </summary>
    class PicturesDeletedEventArgs : EventArgs
    {
        public PicturesDeletedEventArgs(ICollection<int> indexes)
        {
            DeletedIndexes = indexes;
        }

        public ICollection<int> DeletedIndexes { get; private set; }
    }

    /// <summary>
    /// Pairs the list position of a rotated picture with the picture itself, whose Orientation
    /// already holds the new rotation.
    /// </summary>
    class PicturesRotatedEventArgs : EventArgs
    {
        public PicturesRotatedEventArgs(int index, Picture p)
        {
            Index = index;
            RotatedPicture = p;
        }

        public int Index { get; private set; }
        public Picture RotatedPicture { get; private set; }
    }

    class PictureMovedEventArgs : EventArgs
    {
        public PictureMovedEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; private set; }
        public int NewIndex { get; private set; }
		
    }

    /// <summary>
    /// Unlike most argument types here, all three properties have public setters, so a handler can
    /// overwrite them on the shared instance.
    /// </summary>
    class PicturesMovedEventArgs : EventArgs
    {
        public PicturesMovedEventArgs(int start, int end, int firstSelectedIndex)
        {
            Start = start;
            End = end;
            FirstSelectedIndex = firstSelectedIndex;
        }

        public int Start { get; set; }
        public int End { get; set; }
        public int FirstSelectedIndex { get; set; }
    }

    class PictureListChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The parameters come as total count first and selected count second; both are int, so
        /// swapping them at a call site still compiles.
        /// </summary>
        public PictureListChangedEventArgs(int totalCount, int selectedCount)
        {
            SelectedCount = selectedCount;
            TotalCount = totalCount;
        }

        public int TotalCount { get; set; }
        public int SelectedCount { get; set; }
    }

    class PictureAddedEventArgs : EventArgs
    {
        /// <summary>
        /// The enumerable is held as given; if it is a deferred query, each read of Pictures runs
        /// it again.
        /// </summary>
        private IEnumerable<Picture> _picture;

        public PictureAddedEventArgs(IEnumerable<Picture> picture, int indexAt)
        {
            _picture = picture;
            IndexAt = indexAt;
        }

        public IEnumerable<Picture> Pictures {
            get { return _picture; }
        }

        public int IndexAt { get; private set; }
    }

    /// <summary>
    /// True means the slideshow starts at the cursor rather than at a set position.
    /// </summary>
    class StartModeChangedEventArgs : EventArgs
    {
        public StartModeChangedEventArgs(bool isStartAtCursor)
        {
            StartAtCursor = isStartAtCursor;
        }

        public bool StartAtCursor { get; private set; }
    }

    class LengthSettingChangedEventArgs : EventArgs
    {
        public LengthSettingChangedEventArgs(SlideshowLengthSetting lengthSetting)
        {
            LengthSetting = lengthSetting;
        }

        public SlideshowLengthSetting LengthSetting { get; private set; }
    }

    class SelectedEffectChangedEventArgs : EventArgs
    {
        public SelectedEffectChangedEventArgs(SlideshowTransitionSet selectedEffect)
        {
            SelectedEffect = selectedEffect;
        }

        public SlideshowTransitionSet SelectedEffect { get; private set; }
    }
}
