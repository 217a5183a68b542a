/*
 * Holds the user's slideshow choices for one project: start position, slide or total length,
 * overlap, transition effects and pictures. Timecodes are built through ProjectTimecode for the
 * project passed at construction. Two read-only properties pick the lengths to use from
 * LengthSetting. In PictureLength mode the total is derived from the per-slide time. In
 * TotalLength mode the per-slide time is derived from the total.
 */
using System;
using System.Windows.Forms;

namespace CalsaVel.Vegas.Slideshow
{
    class SlideshowSettings
    {
        private readonly Project myProject;

        public SlideshowSettings(Project project)
        {
            myProject = project;
            Pictures = new PictureList();
            // Both timecodes start at zero. The other settings keep their type defaults until set.
            SlideshowStartTimecode = ProjectTimecode.FromNanos(project, 0);
            TotalSlideshowLength = ProjectTimecode.FromNanos(project, 0);
        }

        public bool StartAtCursor
        {
            get;
            set;
        }

        public Timecode SlideshowStartTimecode
        {
            get;
            set;
        }

        public SlideshowLengthSetting LengthSetting
        {
            get;
            set;
        }

        public Timecode TotalSlideshowLength
        {
            get;
            set;
        }

        public Timecode ActualSlideshowLength
        {
            get
            {
                Timecode length   = ProjectTimecode.FromMilliseconds(myProject, 0);
                // An empty picture list gives zero length in either mode.
                if (!IsEmpty)
                {
                    switch (LengthSetting)
                    {
                        case SlideshowLengthSetting.PictureLength:
                            length = ComputeSlideshowLength(Pictures.Count, SecsPerSlide, SecsOfOverlap);
                            break;

                        case SlideshowLengthSetting.TotalLength:
                            length = TotalSlideshowLength;
                            break;
                    }
                }
                return length;
            }
        }

        private Timecode ComputeSlideshowLength(int pictureCount, double secsPerSlide, double secsOfOverlap)
        {
            // Each overlap is shared by two neighbouring slides, so there are count-1 overlaps.
            // Example: 4 pictures at 3 s with 1 s overlap gives 12 - 3 = 9 seconds.
            return ProjectTimecode.FromSeconds(myProject, (pictureCount * secsPerSlide) - ((pictureCount - 1) * secsOfOverlap));
        }

        public double SecsPerSlide
        {
            get;
            set;
        }

        public Timecode ActualPictureLength
        {
            get
            {
                Timecode length = ProjectTimecode.FromNanos(myProject, 0);
                // Unlike ActualSlideshowLength, there is no empty check here. In TotalLength mode,
                // the helper below returns zero for an empty list.
                switch (LengthSetting)
                {
                    case SlideshowLengthSetting.PictureLength:
                        length = ProjectTimecode.FromSeconds(myProject, SecsPerSlide);
                        break;

                    case SlideshowLengthSetting.TotalLength:
                        length = ProjectTimecode.FromSeconds(myProject, GetComputedPictureLength());
                        break;
                }
                return length;
            }
        }

        internal double GetComputedPictureLength()
        {
            double length = 0.0f;
            int picCount = Pictures.Count;
            Timecode slideshowLength = TotalSlideshowLength;
            // The guard skips the division when there are no pictures. Example: a 60 s total, 1 s
            // overlap and 20 pictures gives (60 + 19) / 20 = 3.95 s. This is the inverse of
            // ComputeSlideshowLength.
            if (!IsEmpty)
            {
                length = (slideshowLength.ToMilliseconds() / SlideshowConstants.MILLISECONDS_PER_SECOND + (SecsOfOverlap * (picCount - 1))) / picCount;
            }
            return length;
        }

        public double SecsOfOverlap
        {
            get;
            set;
        }

        public SlideshowTransitionSet Effects
        {
            get;
            set;
        }

        public PictureList Pictures
        {
            get;
            set;
        }

        public bool IsEmpty
        {
            get
            {
                return Pictures.Count == 0;
            }
        }

        /// <summary>
        /// Copies every choice except Pictures and the project, so the target keeps its own picture
        /// list.
        /// </summary>
        public void CopySettings(SlideshowSettings source)
        {
            StartAtCursor = source.StartAtCursor;
            SlideshowStartTimecode = source.SlideshowStartTimecode;
            LengthSetting = source.LengthSetting;
            SecsPerSlide = source.SecsPerSlide;
            TotalSlideshowLength = source.TotalSlideshowLength;
            Effects = source.Effects;
            SecsOfOverlap = source.SecsOfOverlap;
        }

        public void DebugPrint()
        {
        }

    }
}
