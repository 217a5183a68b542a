/*
 * Generator page built on VisualPage that adds an editable resolution. Width and height are held
 * as object, so each one is either a boxed UInt32 or the string "multiselect". When StreamInfo
 * changes, the page fills from the engine or merges its child pages, with ForbidPropagation set so
 * that the setter notifications this causes do not spread. When the user edits the width or height
 * on a parent page, the new value is copied into every child by reflection. When the user edits a
 * child page, the parent merges its values again. Apply writes the resolution and the pixel aspect
 * ratio back through _properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalsaVel.Vegas.MediaProperties.Localization;
using CalsaVel.Vegas.VegasControls;
using VisualPageLoc = CalsaVel.Vegas.MediaProperties.Localization.VisualPage;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class GeneratorPage : VisualPage
    {
        /// <summary>
        /// Holds either a boxed UInt32 or the string "multiselect".
        /// </summary>
        private object _width;
        private object _height;

        public object VisualWidth
        {
            get { return _width; }
            set { SetAndNotifyProperty(ref _width, value, "VisualWidth"); }
        }

        public object VisualHeight
        {
            get { return _height; }
            set { SetAndNotifyProperty(ref _height, value, "VisualHeight"); }
        }

        public GeneratorPage(IMediaProperties properties)
        {
            _properties = properties;
            DataContext = this;
            PropertyChanged += OnPropertyChanged;
            // The visual lists are set up before the XAML components are built.
            InitializeVisualLists();
            InitializeComponent();
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {                
                case nameof(StreamInfo):
                    // While the page is filling itself, ForbidPropagation stays true. This keeps
                    // the width and height assignments below from being pushed to the children or
                    // used to re-merge the parent.
                    ForbidPropagation = true;
                    if (StreamInfo.ChildTabs != null && StreamInfo.ChildTabs.Count > 0)
                    { InitializeMultiSelectControls(); }
                    else
                    { InitializeControls(); }
                    ForbidPropagation = false;
                    break;
            }
            // This runs for every property name, including StreamInfo, after the switch above.
            var property = args.PropertyName;
            PropagateVisualChanges(property);
            if (property == nameof(VisualWidth) || property == nameof(VisualHeight))
            {
                // Parent branch. Example: the user sets VisualWidth to 1920 on a parent that has
                // two children, so each child's VisualWidth is set to 1920. ForbidPropagation is
                // set on the child during the copy so the child does not trigger a re-merge of the
                // parent while the loop runs.
                if (!(StreamInfo is null) && !(StreamInfo.ChildTabs is null) && StreamInfo.ChildTabs.Count > 0 && !ForbidPropagation)
                {
                    foreach (var element in StreamInfo.ChildTabs)
                    {
                        var childPage = element as GeneratorPage;
                        
                        childPage.ForbidPropagation = true; 

                        // The property is looked up by the changed name on both objects. Only
                        // VisualWidth or VisualHeight can reach this point.
                        childPage?.GetType().GetProperty(args.PropertyName).SetValue(childPage, GetType().GetProperty(args.PropertyName).GetValue(this));

                        childPage.ForbidPropagation = false;
                    }
                }
                else if(!(StreamInfo is null) && !(StreamInfo.ParentTab is null) && !ForbidPropagation)
                {
                    // Child branch: an edit on one child makes the parent merge all its children
                    // again. The parent is guarded so its re-merge does not push values back down.
                    var parentPage = StreamInfo.ParentTab as GeneratorPage;
                    
                    
                    parentPage.ForbidPropagation = true; 

                    parentPage.InitializeMultiSelectControls();

                    parentPage.ForbidPropagation = false;  
                    
                }
            }
        }

        /// <summary>
        /// Merges the base visual values first, then the resolution. Example: widths 1920, 1920 and
        /// 1280 give 1920, then "multiselect". The IsMultiSelect check runs first because unboxing
        /// the string "multiselect" as UInt32 would throw.
        /// </summary>
        private void InitializeMultiSelectControls()
        {

            InitializeVisualMultiSelectControls();
            bool first = true;

            foreach (var element in StreamInfo.ChildTabs)
            {
                GeneratorPage childPage = element as GeneratorPage;

                if (first)
                {
                    VisualWidth = childPage.VisualWidth;
                    VisualHeight = childPage.VisualHeight;
                    first = false;
                }
                else
                {
                    if (!IsMultiSelect(VisualWidth) && (UInt32)VisualWidth != (UInt32)childPage.VisualWidth)
                    { VisualWidth = "multiselect"; }
                    if (!IsMultiSelect(VisualHeight) && (UInt32)VisualHeight != (UInt32)childPage.VisualHeight)
                    { VisualHeight = "multiselect"; }
                }
            }
        }

        private void InitializeControls()
        {
            // PrepareVideo selects the stream before the visual and resolution getters read from
            // it.
            _properties.PrepareVideo(StreamInfo.FileName, StreamInfo.RawIndex);

            InitializeVisualControls();

            _properties.GetVideoResolution(out UInt32 width, out UInt32 height);
            VisualWidth = width;
            VisualHeight = height;
        }

        /// <summary>
        /// Builds the text as it would look after this keystroke, replacing the selection at the
        /// caret, and blocks the input if the result does not parse as UInt32. Example: "19" plus
        /// "2" becomes "192" and is accepted. "19" plus "-" is rejected, and so is anything above
        /// 4294967295.
        /// </summary>
        private void NaturalTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox sendingTextBox = (TextBox)sender;
            string altText = sendingTextBox.Text
                .Remove(sendingTextBox.CaretIndex, sendingTextBox.SelectionLength)
                .Insert(sendingTextBox.CaretIndex, e.Text);
            e.Handled = !UInt32.TryParse(altText, out _);
        }

        public override void Apply()
        {
            base.Apply();
            // The casts expect both values to be UInt32 at this point. HandleApply calls Apply on
            // each child of a group rather than on the parent.
            _properties.SetVideoResolution((UInt32)VisualWidth, (UInt32)VisualHeight, (double)PixelAspectRatio);
        }

        public override string CopyToClipboard()
        {
            String text = base.CopyToClipboard();
            // Produces a line such as "<Resolution> 1920x1080". The converter turns each value,
            // including "multiselect", into display text.
            text = text + VisualPageLoc.Resolution + " " + new ValueConverters.MultiSelectUIntTextConverter().Convert(VisualWidth, typeof(string), null, CultureInfo.CurrentCulture)?.ToString()
                + "x" + new ValueConverters.MultiSelectUIntTextConverter().Convert(VisualHeight, typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + System.Environment.NewLine;
            text += System.Environment.NewLine;
            return text;
        }

    }
}
