/*
 * Holds the data of a titler: a list of text nodes, an animation timeline, editor preferences and
 * saved view state, all laid out for XML serialization. As a filter it renders in place: the
 * process callback wraps the image size and pixel aspect in render settings and calls RenderTo.
 * RenderTo optionally fills the background, then gives every text node the same view matrix and
 * reference scale before drawing it. After XML loading, PostDeserialize must be called so that the
 * nodes finish their own setup and the timeline's rows point back to this titler.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
    /// <summary>
    /// Samlet titler record som kan serializes til XML og returneres
    /// </summary>
    public class Titler : StandardFilter, IPostDeserialize
    {

        /// <summary>
        /// Editor preferences for preview and new text. Defaults are a 0.1 safe area, Arial at em
        /// size 2.0, locked aspect, and a dark grey-brown custom colour.
        /// </summary>
        public class Preferences
        {
            [DisplayAttribute("_Background", 0,
                Category = "_Preview")]
            public BackgroundType Background
            {
                get { return background; }
                set { background = value; }
            }

            [DisplayAttribute("_Custom_color", 1,
                Category = "_Preview")]
            public XmlColorFloat CustomColor
            {
                get { return custom; }
                set { custom = value; }
            }

            [DisplayAttribute("_Safe_area", 2,
                Category = "_Preview"),
            Number(0, 0.2, 0.1, DisplayScaler = 200)]
            public double SafeArea
            {
                get { return safearea; }
                set { safearea = value; }
            }

            /// <summary>
            /// Resolves the chosen background to a concrete colour. White gives a light grey (240,
            /// 240, 240), not pure white. Custom reads CustomColor, and an enum value outside the
            /// three cases throws.
            /// </summary>
            public System.Drawing.Color BackgroundColor
            {
                get
                {
                    switch (this.Background)
                    {
                        case BackgroundType.White:
                            return System.Drawing.Color.FromArgb(255, 240, 240, 240);
                        case BackgroundType.Black:
                            return System.Drawing.Color.FromArgb(255, 0, 0, 0);
                        case BackgroundType.Custom:
                            return (System.Drawing.Color)this.CustomColor.XmlColor.Color;
                        default:
                            throw new NotImplementedException("Background type");
                    }
                }
            }

            [XmlAttribute("lockaspect")]
            public bool LockAspect
            {
                get { return lockAspect; }
                set { lockAspect = value; }
            }

            [XmlAttribute("fontfamily")]
            [DisplayAttribute("_Font_family", 10,
                 Category = "_Defaults")]
            public string FontFamily
            {
                get { return fontFamily; }
                set { fontFamily = value; }
            }

            [XmlAttribute("emsize")]
            [DisplayAttribute("_Font_size", 11,
                 Category = "_Defaults"),
             Number(0.2, 10, 1)]
            public double EmSize
            {
                get { return emSize; }
                set { emSize = value; }
            }

            [XmlAttribute("splitteroffset")]
            public double SplitterOffset
            { 
                get { return this.splitterOffset; }
                set { this.splitterOffset = value; }
            }


            public enum BackgroundType
            {
                [DisplayAttribute("_Black", 0)]
                Black,

                [DisplayAttribute("_White", 1)]
                White,

                [DisplayAttribute("_Custom", 2)]
                Custom
            }

            private BackgroundType background;
            private XmlColorFloat custom = XmlColorFloat.FromArgb(255, 80, 70, 64);

            private double splitterOffset = 0.0;

            double safearea = 0.1;
            string fontFamily = "Arial";
            double emSize = 2.0;
            bool lockAspect = true;
        }

        /// <summary>
        /// View state saved with the document: the active sub-pane, the visible timeline range (0
        /// to 1 by default), the vertical scroll, and the view offset and zoom.
        /// </summary>
        public class UISettings
        {
            public UISettings()
            { }

            [XmlAttribute("activesubpane")]
            public string ActiveSubPane
            {
                get { return this.activeSubPane; }
                set { this.activeSubPane = value; }
            }

            [XmlElement("timelineview")]
            public Range TimelineView
            {
                get { return this.timelineView; }
                set { this.timelineView = value; }
            }

            [XmlAttribute("timelinevscroll")]
            public double TimelineVerticalScroll
            {
                get { return this.timelineVerticalScroll; }
                set { this.timelineVerticalScroll = value; }
            }

            [XmlElement("viewoffset")]
            public PointD ViewOffset
            {
                get { return this.viewOffset; }
                set { this.viewOffset = value; }
            }

            [XmlAttribute("viewzoom")]
            public double ViewZoom
            {
                get { return this.viewZoom; }
                set { this.viewZoom = value; }
            }

            double timelineVerticalScroll = 0.0;
            Range timelineView = new Range(0.0, 1.0);
            PointD viewOffset = new PointD(0.0, 0.0);
            double viewZoom = 1.0;
            string activeSubPane = string.Empty;
        }

        /// <summary>
        /// Draw order of the text nodes. RenderTo and SetScale walk this list from first to last.
        /// </summary>
        List<NodeLibrary.MetaTextNode> metaTextNodes = new List<NodeLibrary.MetaTextNode>();
        
        
        UISettings uiSettings = new UISettings();

        /// <summary>
        /// The property has only a getter, so XmlSerializer fills the existing list through Add on
        /// load instead of replacing it.
        /// </summary>
        [XmlElement("textnode")]
        [DisplayAttribute("", 0)]
        public List<NodeLibrary.MetaTextNode> MetaTextNodes
        {
            get { return metaTextNodes; }
        }

        /// <summary>
        /// Set only by the constructor when a starting node is given. Nothing else in this class
        /// reads or changes it.
        /// </summary>
        NodeLibrary.MetaTextNode activeMetaText;
 
        Timeline timeline;

        /// <summary>
        /// IsNullable lets a missing timeline round-trip as null, which is why PostDeserialize
        /// checks for it.
        /// </summary>
        [XmlElement("timeline", IsNullable = true)]
        [DisplayAttribute("", 0)]
        public Timeline AnimationTimeline
        {
            get { return timeline; }
            set { timeline = value; }
        }

        /// <summary>
        /// Always writes "1.0". The setter ignores any value read from XML, so a loaded file keeps
        /// no other version.
        /// </summary>
        [XmlAttribute("version")]
        public string Version
        {
            get { return "1.0"; }
            set { }
        }

        [XmlElement("uisettings")]
        public UISettings UserInterfaceSettings
        {
            get { return this.uiSettings; }
            set { this.uiSettings = value; }
        }

        /// <summary>
        /// Delegates with null, which gives an empty node list and no active node.
        /// </summary>
        public Titler()
            : this(null)
        { }


        /// <summary>
        /// A given node is made visible, added as the first node and marked active. Every instance
        /// gets a fresh timeline and hooks its process callback, whether or not a node is given.
        /// </summary>
        public Titler(NodeLibrary.MetaTextNode metaText)
        {
            if (metaText != null)
            {
                metaText.Visible = true;
                metaTextNodes.Add(metaText);
                this.activeMetaText = metaText;
                
                
            }
            this.AnimationTimeline = new Timeline();
            this.ProcessCore += new ProcessCallback(Titler_ProcessCore);
            
        }
        
        public override string ToString()
        {
            return ResManager.GetDisplayString(typeof(Titler), "_Titler");
        }

        public override bool HasEffect
        {
            get { return true; }
        }
        #region POSTDESERIALIZE

        /// <summary>
        /// Must run after XML deserialization. Each node gets its own fixup first, then the
        /// timeline's row container has its parentage rebuilt from the root and its data context
        /// set to this titler.
        /// </summary>
        public void PostDeserialize()
        {
            foreach (NodeLibrary.MetaTextNode metaText in metaTextNodes)
            {
                metaText.PostDeserialize();
            }
            if (!object.ReferenceEquals(this.AnimationTimeline, null))
            {
                this.AnimationTimeline.RowContainer.FixupParentage(null);
                this.AnimationTimeline.RowContainer.DataContext = this;
            }
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// Draws straight into the caller's image and returns that same object, so no new buffer is
        /// allocated. The render settings take their size from the image and use 1.0 for the last
        /// argument.
        /// </summary>
        private ImageLock Titler_ProcessCore(ImageLock imageSrc, double pixelAspect)
        {
            RenderSettings rs = new RenderSettings(imageSrc.Width, imageSrc.Height, pixelAspect, 1.0);
            RenderTo(imageSrc, rs);
            return imageSrc;
        }

        public void RenderTo(ImageLock imageLock, RenderSettings settings)
        {
            RenderTo(imageLock, settings, System.Drawing.Drawing2D.CompositingMode.SourceOver);
        }
        
        /// <summary>
        /// The reference scale is the output width times the zoom, e.g. 1920 wide at zoom 0.5 gives
        /// 960. The background is filled only when its alpha is above zero, so a fully transparent
        /// background leaves the existing pixels under the text. Each node is drawn with the given
        /// compositing mode in list order.
        /// </summary>
        public void RenderTo(ImageLock imageLock, RenderSettings settings, System.Drawing.Drawing2D.CompositingMode compositingMode)
        {
            Matrix2D viewMatrix = settings.CreateRenderingMatrix(true);
            double refScale = (double)settings.Width * settings.Zoom;
            if (settings.Background.A > 0)
            {
                Composite.Fill(imageLock, settings.Background);
            }
            foreach (NodeLibrary.MetaTextNode metaText in metaTextNodes)
            {
                metaText.ReferenceScale = refScale;
                metaText.ViewMatrix = viewMatrix;
                metaText.DrawTo(imageLock, viewMatrix, compositingMode);
            }
        }

        /// <summary>
        /// Used by UI to render to bitmap.
        /// </summary>
        /// <param name="settings"></param>
        public void SetScale(RenderSettings settings)
        {
            
            // Computes the matrix and reference scale the same way RenderTo does, so both methods
            // must be changed together to keep the UI and the renders in line.
            Matrix2D viewMatrix = settings.CreateRenderingMatrix(true);
            double refScale = (double)settings.Width * settings.Zoom;
            foreach (NodeLibrary.MetaTextNode metaText in metaTextNodes)
            {
                metaText.ReferenceScale = refScale;
                metaText.ViewMatrix = viewMatrix;
            }
        }

        #endregion
    }
}
