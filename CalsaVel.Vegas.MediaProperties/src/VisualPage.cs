/*
 * Reads the visual settings of a video stream from _properties into bindable properties and writes
 * the editable ones back in Apply. Those settings are bit depth, subsampling, pixel aspect ratio,
 * alpha, background color, OCIO and internal color tags, and rotation. A page is filled by calling
 * InitializeVisualLists first, so the option collections exist, and then InitializeVisualControls,
 * which reads current and original values. A parent page with child tabs merges its children's
 * values in InitializeVisualMultiSelectControls, turning any value that differs into the string
 * "multiselect". PropagateVisualChanges pushes edits down to the children, or asks the parent to
 * re-merge after a child edit. Changing an OCIO setting fires OnPropertyChanged, which swaps the
 * internal color tags and toggles whether they can be edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Drawing;
using System.Globalization;

using CalsaVel.Vegas;
using MultiSelectDoubleTextConverter = CalsaVel.Vegas.MediaProperties.ValueConverters.MultiSelectDoubleTextConverter;

namespace CalsaVel.Vegas.MediaProperties
{
    /// <summary>
    /// Each selectable setting comes as a triple: the current value, the original value read from
    /// the stream, and the list of allowed values. Current values are typed object so they can hold
    /// either a number or the "multiselect" string.
    /// </summary>
    public class VisualPage : MediaStreamPage
    {
        // Member variables
        private string _bitDepth;
        private string _colorSubsampling;
        private object _pixelAspectRatio;
        private object _originalPixelAspectRatio;
        private ObservableCollection<object> _pixelAspectRatios;
        private object _rotation;
        private object _originalRotation;
        private ObservableCollection<object> _rotations;
        private object _alphaType;
        private object _originalAlphaType;
        private ObservableCollection<object> _alphaTypes;
        private object _backgroundColor;
        private object _ocioColorSpace;
        private object _originalOcioColorSpace;
        private ObservableCollection<object> _ocioColorSpaces;
        /// <summary>
        /// Shared by every page, and replaced on each call to InitializeOcioColorSpacesControl, so
        /// the page initialized last decides which index-to-label pairs are present.
        /// </summary>
        public static Dictionary<int, string> OcioColorSpacesLabels;
        private object _ocioTransfer;
        private object _originalOcioTransfer;
        private ObservableCollection<object> _ocioTransfers;
        /// <summary>
        /// Static like the color space map, and replaced by each InitializeOcioTransferControl
        /// call.
        /// </summary>
        public static Dictionary<int, string> OcioTransfersLabels;
        private bool _isOcioEnabled;
        private bool _isOcioAcesEnabled;
        private bool _isAces13;
        private bool _isInternalColorEnabled = true;
        private object _colorPrimaries;
        private object _originalColorPrimaries;
        private ObservableCollection<object> _colorPrimariesList;
        /// <summary>
        /// Static and rebuilt by each InitializeColorPrimariesControl call, keyed by the uint
        /// primaries value.
        /// </summary>
        public static Dictionary<uint, string> ColorPrimariesLabels;
        /// <summary>
        /// Value of the Custom entry in the primaries list. It is kept in the list only when the
        /// stream's original primaries equal it, or, on a parent page, when every child's original
        /// primaries do.
        /// </summary>
        const uint ColorPrimariesCustom = 1000;
        private object _transferCharacteristics;
        private object _originalTransferCharacteristics;
        private ObservableCollection<object> _transferCharacteristicsList;
        public static Dictionary<uint, string> TransferCharacteristicsLabels;
        private object _matrixCoefficients;
        private object _originalMatrixCoefficients;
        private ObservableCollection<object> _matrixCoefficientsList;
        public static Dictionary<uint, string> MatrixCoefficientsLabels;

        public string BitDepth {
            get { return _bitDepth; }
            set { SetAndNotifyProperty(ref _bitDepth, value); }
        }
        public string ColorSubsampling {
            get { return _colorSubsampling; }
            set { SetAndNotifyProperty(ref _colorSubsampling, value); }
        }
        public object PixelAspectRatio {
            get { return _pixelAspectRatio; }
            set { SetAndNotifyProperty(ref _pixelAspectRatio, value); }
        }
        public object OriginalPixelAspectRatio {
            get { return _originalPixelAspectRatio; }
            // Original values are assigned without a change notification, and in this class they
            // are only assigned while loading.
            set { _originalPixelAspectRatio = value; }
        }
        public ObservableCollection<object> PixelAspectRatios {
            get { return _pixelAspectRatios; }
            set { SetAndNotifyProperty(ref _pixelAspectRatios, value); }
        }
        public object Rotation {
            get { return _rotation; }
            set { SetAndNotifyProperty(ref _rotation, value); }
        }
        public object OriginalRotation {
            get { return _originalRotation; }
            set { _originalRotation = value; }
        }
        public ObservableCollection<object> Rotations {
            get { return _rotations; }
            set { SetAndNotifyProperty(ref _rotations, value); }
        }
        public object AlphaType {
            get { return _alphaType; }
            set { SetAndNotifyProperty(ref _alphaType, value); }
        }
        public object OriginalAlphaType {
            get { return _originalAlphaType; }
            set { _originalAlphaType = value; }
        }
        public ObservableCollection<object> AlphaTypes {
            get { return _alphaTypes; }
            set { SetAndNotifyProperty(ref _alphaTypes, value); }
        }
        public object BackgroundColor {
            get { return _backgroundColor; }
            set { SetAndNotifyProperty(ref _backgroundColor, value); }
        }
        public object OcioColorSpace {
            get { return _ocioColorSpace; }
            set { SetAndNotifyProperty(ref _ocioColorSpace, value); }
        }
        public object OriginalOcioColorSpace {
            get { return _originalOcioColorSpace; }
            set { _originalOcioColorSpace = value; }
        }
        public ObservableCollection<object> OcioColorSpaces {
            get { return _ocioColorSpaces; }
            set { SetAndNotifyProperty(ref _ocioColorSpaces, value); }
        }
        public object OcioTransfer {
            get { return _ocioTransfer; }
            set { SetAndNotifyProperty(ref _ocioTransfer, value); }
        }
        public object OriginalOcioTransfer {
            get { return _originalOcioTransfer; }
            set { _originalOcioTransfer = value; }
        }
        public ObservableCollection<object> OcioTransfers {
            get { return _ocioTransfers; }
            set { SetAndNotifyProperty(ref _ocioTransfers, value); }
        }
        public bool IsOcioEnabled {
            get { return _isOcioEnabled; }
            set { SetAndNotifyProperty(ref _isOcioEnabled, value); }
        }
        public bool IsOcioAcesEnabled {
            get { return _isOcioAcesEnabled; }
            set { SetAndNotifyProperty(ref _isOcioAcesEnabled, value); }
        }
        public bool IsAces13 {
            get { return _isAces13; }
            set { SetAndNotifyProperty(ref _isAces13, value); }
        }
        /// <summary>
        /// Computed on each read from IsOcioEnabled.
        /// </summary>
        public String OcioSettingsTooltip {
            get {
                if (!IsOcioEnabled)
                {
                    return Localization.VisualPage.OcioSettingsTooltipDisabled;
                }
                else
                {
                    return Localization.VisualPage.OcioSettingsTooltipEnabled;
                }
            }
        }
        /// <summary>
        /// Gives three outcomes: the disabled text when OCIO is off, the ACES-disabled text when
        /// OCIO is on but IsAces13 is false, and the enabled text only when both are true.
        /// </summary>
        public String OcioDeviceTooltip {
            get {
                if (!IsOcioEnabled)
                {
                    return Localization.VisualPage.OcioDeviceTooltipDisabled;
                }
                else
                {
                    if (!IsAces13)
                    {
                        return Localization.VisualPage.OcioDeviceTooltipAcesDisabled;
                    }
                    return Localization.VisualPage.OcioDeviceTooltipEnabled;
                }
            }
        }
        public object ColorPrimaries {
            get { return _colorPrimaries; }
            set { SetAndNotifyProperty(ref _colorPrimaries, value); }
        }
        public object OriginalColorPrimaries {
            get { return _originalColorPrimaries; }
            set { _originalColorPrimaries = value; }
        }
        public ObservableCollection<object> ColorPrimariesList {
            get { return _colorPrimariesList; }
            set { SetAndNotifyProperty(ref _colorPrimariesList, value); }
        }
        public object TransferCharacteristics {
            get { return _transferCharacteristics; }
            set { SetAndNotifyProperty(ref _transferCharacteristics, value); }
        }
        public object OriginalTransferCharacteristics {
            get { return _originalTransferCharacteristics; }
            set { _originalTransferCharacteristics = value; }
        }
        public ObservableCollection<object> TransferCharacteristicsList {
            get { return _transferCharacteristicsList; }
            set { SetAndNotifyProperty(ref _transferCharacteristicsList, value); }
        }
        public object MatrixCoefficients {
            get { return _matrixCoefficients; }
            set { SetAndNotifyProperty(ref _matrixCoefficients, value); }
        }
        public object OriginalMatrixCoefficients {
            get { return _originalMatrixCoefficients; }
            set { _originalMatrixCoefficients = value; }
        }
        public ObservableCollection<object> MatrixCoefficientsList {
            get { return _matrixCoefficientsList; }
            set { SetAndNotifyProperty(ref _matrixCoefficientsList, value); }
        }
        public bool IsInternalColorEnabled {
            get { return _isInternalColorEnabled; }
            set { SetAndNotifyProperty(ref _isInternalColorEnabled, value); }
        }
        /// <summary>
        /// Follows IsInternalColorEnabled, which OnPropertyChanged turns off while an OCIO choice
        /// is active.
        /// </summary>
        public String InternalColorTooltip
        {
            get
            {
                if (!IsInternalColorEnabled)
                {
                    return Localization.VisualPage.InternalColorTooltipDisabled;
                }
                else
                {
                    return Localization.VisualPage.InternalColorTooltipEnabled;
                }
            }
        }

        // Constructor
        public VisualPage()
        {
            // Subscribes the page to its own notifications, so the handler also sees the
            // notifications raised while the page is being initialized.
            PropertyChanged += OnPropertyChanged;
        }

        // Methods
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the OCIO color space and transfer are acted on; every other property name
            // passes through the switch untouched.
            switch (args.PropertyName)
            {
                case "OcioColorSpace":
                case "OcioTransfer":
                    // Reads the OCIO state from _properties rather than from the IsOcioEnabled
                    // property, so the live value is used even before that property is loaded.
                    _properties.IsVideoOcioEnabled(out bool isOcioEnabled);
                    // An OCIO choice counts only when it is an int other than -1; the
                    // "multiselect" string and -1 both count as no choice. For example,
                    // OcioColorSpace = 3 with OcioTransfer = -1 still makes the condition below
                    // true when OCIO is enabled.
                    bool hasOcioColorSpace = OcioColorSpace is int ocioColorSpaceIndex && ocioColorSpaceIndex != -1;
                    bool hasOcioTransfer = OcioTransfer is int ocioTransferIndex && ocioTransferIndex != -1;
                    if (isOcioEnabled && (hasOcioColorSpace || hasOcioTransfer))
                    {
                        // With an OCIO choice active, the internal tags are set to the entries at
                        // positions 2 and 1 of their lists. The length check skips that assignment
                        // when a list is too short, but the tags are locked either way.
                        if (ColorPrimariesList.Count > 2 && TransferCharacteristicsList.Count > 1)
                        {
                            ColorPrimaries = ColorPrimariesList[2];
                            TransferCharacteristics = TransferCharacteristicsList[1];
                        }
                        IsInternalColorEnabled = false;
                    }
                    else
                    {
                        // Otherwise the tags go back to the stream's originals, and the lists must
                        // hold at least one entry. IndexOf compares boxed values with Equals, so
                        // an original uint 5 matches a list entry uint 5. When the original is
                        // absent, for instance still null early in InitializeVisualControls,
                        // IndexOf returns -1 and the first entry is used.
                        int colorPrimariesIndex = ColorPrimariesList.IndexOf(OriginalColorPrimaries);
                        ColorPrimaries = ColorPrimariesList[colorPrimariesIndex >= 0 ? colorPrimariesIndex : 0];
                        int transferCharacteristicsIndex = TransferCharacteristicsList.IndexOf(OriginalTransferCharacteristics);
                        TransferCharacteristics = TransferCharacteristicsList[transferCharacteristicsIndex >= 0 ? transferCharacteristicsIndex : 0];
                        IsInternalColorEnabled = true;
                    }
                    break;
            }

        }
        protected void InitializePixelAspectRatioControl()
        {
            // Replaces the allowed ratios with those reported for the stream, built into a list by
            // GetListWithMultiSelect.
            _properties.GetVideoPixelAspectRatios(out double[] validRatios);
            PixelAspectRatios = GetListWithMultiSelect(validRatios);
        }
        protected void InitializeAlphaTypeControl()
        {
            _properties.GetVideoAlphaTypes(out int[] validTypes);
            AlphaTypes = GetListWithMultiSelect(validTypes);
        }
        protected void InitializeOcioColorSpacesControl()
        {
            // Labels and values come back as parallel arrays, so label i belongs to value i and
            // colorSpaceLabels must be at least as long as validColorSpaces.
            _properties.GetVideoOcioColorSpaces(out string[] colorSpaceLabels, out int[] validColorSpaces);
            OcioColorSpaces = GetListWithMultiSelect(validColorSpaces);
            OcioColorSpacesLabels = new Dictionary<int, string>();
            // A null value array leaves the map empty. A value that appears twice keeps the label
            // of its last occurrence.
            if (validColorSpaces != null)
            {
                for (int i = 0; i < validColorSpaces.Length; i++)
                {
                    OcioColorSpacesLabels[validColorSpaces[i]] = colorSpaceLabels[i];
                }
            }
        }
        protected void InitializeOcioTransferControl()
        {
            // Same parallel-array pattern as the color spaces: transferLabels[i] names
            // validTransfers[i].
            _properties.GetVideoOcioTransfers(out string[] transferLabels, out int[] validTransfers);
            OcioTransfers = GetListWithMultiSelect(validTransfers);
            OcioTransfersLabels = new Dictionary<int, string>();
            if (validTransfers != null)
            {
                for (int i = 0; i < validTransfers.Length; i++)
                {
                    OcioTransfersLabels[validTransfers[i]] = transferLabels[i];
                }
            }
        }
        protected void InitializeColorPrimariesControl()
        {
            // Same parallel-array pattern, keyed by uint. Any Custom entry in the list stays until
            // InitializeVisualControls or InitializeVisualMultiSelectControls decides whether to
            // remove it.
            _properties.GetVideoColorPrimariesList(out string[] primariesLabels, out uint[] validPrimaries);
            ColorPrimariesList = GetListWithMultiSelect(validPrimaries);
            ColorPrimariesLabels = new Dictionary<uint, string>();
            if (validPrimaries != null)
            {
                for (int i = 0; i < validPrimaries.Length; i++)
                {
                    ColorPrimariesLabels[validPrimaries[i]] = primariesLabels[i];
                }
            }
        }
        protected void InitializeTransferCharacteristicsControl()
        {
            // Parallel arrays again; the resulting list is the one OnPropertyChanged indexes at
            // position 1 and falls back to at position 0.
            _properties.GetVideoTransferCharacteristicsList(out string[] transferLabels, out uint[] validTransfers);
            TransferCharacteristicsList = GetListWithMultiSelect(validTransfers);
            TransferCharacteristicsLabels = new Dictionary<uint, string>();
            if (validTransfers != null)
            {
                for (int i = 0; i < validTransfers.Length; i++)
                {
                    TransferCharacteristicsLabels[validTransfers[i]] = transferLabels[i];
                }
            }
        }
        protected void InitializeMatrixCoefficientsControl()
        {
            // Parallel arrays keyed by uint. The OCIO handler does not touch matrix coefficients.
            _properties.GetVideoMatrixCoefficientsList(out string[] coeffLabels, out uint[] validCoeffs);
            MatrixCoefficientsList = GetListWithMultiSelect(validCoeffs);
            MatrixCoefficientsLabels = new Dictionary<uint, string>();
            if (validCoeffs != null)
            {
                for (int i = 0; i < validCoeffs.Length; i++)
                {
                    MatrixCoefficientsLabels[validCoeffs[i]] = coeffLabels[i];
                }
            }
        }
        protected void InitializeRotationControl()
        {
            // Rotations are uint values, matching the casts made in the merge and in Apply.
            _properties.GetVideoRotations(out uint[] validRotations);
            Rotations = GetListWithMultiSelect(validRotations);
        }

        /// <summary>
        /// Loads one stream's values into this page. InitializeVisualLists must run first, because
        /// both the Custom removal below and the OCIO handler fired by setting OcioColorSpace read
        /// ColorPrimariesList and TransferCharacteristicsList.
        /// </summary>
        protected void InitializeVisualControls()
        {
            InitializeStreamControls();

            _properties.GetVideoBitDepth(out string bitDepth);
            BitDepth = bitDepth;
            _properties.GetVideoPixelFormat(out string colorSubsampling);
            ColorSubsampling = colorSubsampling;
            // Each getter returns the current value and the stream's original value; the current
            // value feeds the bindings and Apply.
            _properties.GetVideoPixelAspectRatio(out double actualPar, out double originalPar);
            PixelAspectRatio = actualPar;
            OriginalPixelAspectRatio = originalPar;
            _properties.GetVideoAlphaType(out int actualType, out int originalType);
            AlphaType = actualType;
            OriginalAlphaType = originalType;
            _properties.GetVideoBackgroundColor(out uint backgroundColor);
            // The top byte of the stored value is ignored and alpha is forced opaque, so a stored
            // 0x00336699 becomes ARGB 0xFF336699. The uint-to-int cast wraps values with the high
            // bit set to the negative int that FromArgb expects.
            BackgroundColor = Color.FromArgb((int)(0xff000000 | (backgroundColor & 0x00ffffff)));
            _properties.GetVideoOcioColorSpace(out int ocioColorSpace, out int originalOcioColorSpace);
            // Setting OcioColorSpace and OcioTransfer can run OnPropertyChanged, which may
            // overwrite ColorPrimaries and TransferCharacteristics. The assignments further down
            // then set the stream's real values, so this order must be kept.
            OcioColorSpace = ocioColorSpace;
            OriginalOcioColorSpace = originalOcioColorSpace;
            _properties.GetVideoOcioTransfer(out int ocioTransfer, out int originalOcioTransfer);
            OcioTransfer = ocioTransfer;
            OriginalOcioTransfer = originalOcioTransfer;
            _properties.IsVideoOcioEnabled(out bool isOcioEnabled);
            IsOcioEnabled = isOcioEnabled;
            _properties.IsVideoAces13(out bool isAces13);
            IsAces13 = isAces13;
            // ACES-specific controls are enabled only when OCIO is on and IsVideoAces13 reports
            // true.
            IsOcioAcesEnabled = isOcioEnabled && isAces13;
            _properties.GetVideoColorPrimaries(out uint actualColorPrimaries, out uint originalColorPrimaries);
            if (originalColorPrimaries != ColorPrimariesCustom)
            {
                // remove Custom entry when the original value is not custom
                ColorPrimariesList.Remove(ColorPrimariesCustom);
            }
            ColorPrimaries = actualColorPrimaries;
            OriginalColorPrimaries = originalColorPrimaries;
            _properties.GetVideoTransferCharacteristics(out uint actualTransferCharacteristics, out uint originalTransferCharacteristics);
            TransferCharacteristics = actualTransferCharacteristics;
            OriginalTransferCharacteristics = originalTransferCharacteristics;
            _properties.GetVideoMatrixCoefficients(out uint actualMatrixCoefficients, out uint originalMatrixCoefficients);
            MatrixCoefficients = actualMatrixCoefficients;
            OriginalMatrixCoefficients = originalMatrixCoefficients;
            _properties.GetVideoRotation(out uint actualRotation, out uint originalRotation);
            Rotation = actualRotation;
            OriginalRotation = originalRotation;
        }

        /// <summary>
        /// Runs on a parent page to summarize its child pages, which are cast to VisualPage and
        /// should already be loaded by InitializeVisualControls. Each child is compared with the
        /// running merged value. Once a field holds "multiselect", the IsMultiSelect guard skips
        /// the numeric casts for it.
        /// </summary>
        protected void InitializeVisualMultiSelectControls()
        {
            InitializeStreamMultiSelectControls();

            bool firstTab = true;
            // Stays true only if every child's original primaries equal the Custom value, or if
            // there are no children. A single child with other primaries removes Custom from the
            // parent's list.
            bool allOriginalInternal = true;
            foreach (IStreamInfo stream in StreamInfo.ChildTabs)
            {
                VisualPage page = stream as VisualPage;
                // The is test guards the cast, since OriginalColorPrimaries is null on a child
                // that was never loaded.
                if (!(page.OriginalColorPrimaries is uint && (uint)page.OriginalColorPrimaries == ColorPrimariesCustom))
                {
                    allOriginalInternal = false;
                }

                // The first child seeds every field, so a field stays concrete only while all
                // children agree. With rotations 0, 90, 0, Rotation starts at 0 and becomes
                // "multiselect" at the second child.
                if (firstTab)
                {
                    BitDepth = page.BitDepth;
                    ColorSubsampling = page.ColorSubsampling;
                    PixelAspectRatio = page.PixelAspectRatio;
                    AlphaType = page.AlphaType;
                    BackgroundColor = page.BackgroundColor;
                    OcioColorSpace = page.OcioColorSpace;
                    OcioTransfer = page.OcioTransfer;
                    ColorPrimaries = page.ColorPrimaries;
                    TransferCharacteristics = page.TransferCharacteristics;
                    MatrixCoefficients = page.MatrixCoefficients;
                    Rotation = page.Rotation;
                    firstTab = false;
                }
                else
                {
                    // Bit depth and subsampling are display strings, so a mismatch shows the
                    // localized multi-selection text rather than the "multiselect" marker. Later
                    // children then compare unequal and set the same text again.
                    if (BitDepth != page.BitDepth)
                    {
                        BitDepth = Localization.MediaProperties.MultiSelection;
                    }
                    if (ColorSubsampling != page.ColorSubsampling)
                    {
                        ColorSubsampling = Localization.MediaProperties.MultiSelection;
                    }
                    // Each comparison unboxes both sides to the field's own type, so every child
                    // must hold that type, for example a double for PixelAspectRatio.
                    if (!IsMultiSelect(PixelAspectRatio) && (double)PixelAspectRatio != (double)page.PixelAspectRatio)
                    {
                        PixelAspectRatio = "multiselect";
                    }
                    if (!IsMultiSelect(AlphaType) && (int)AlphaType != (int)page.AlphaType)
                    {
                        AlphaType = "multiselect";
                    }
                    if (!IsMultiSelect(BackgroundColor) && (Color)BackgroundColor != (Color)page.BackgroundColor)
                    {
                        BackgroundColor = "multiselect";
                    }
                    if (!IsMultiSelect(OcioColorSpace) && (int)OcioColorSpace != (int)page.OcioColorSpace)
                    {
                        OcioColorSpace = "multiselect";
                    }
                    if (!IsMultiSelect(OcioTransfer) && (int)OcioTransfer != (int)page.OcioTransfer)
                    {
                        OcioTransfer = "multiselect";
                    }
                    if (!IsMultiSelect(ColorPrimaries) && (uint)ColorPrimaries != (uint)page.ColorPrimaries)
                    {
                        ColorPrimaries = "multiselect";
                    }
                    if (!IsMultiSelect(TransferCharacteristics) && (uint)TransferCharacteristics != (uint)page.TransferCharacteristics)
                    {
                        TransferCharacteristics = "multiselect";
                    }
                    if (!IsMultiSelect(MatrixCoefficients) && (uint)MatrixCoefficients != (uint)page.MatrixCoefficients)
                    {
                        MatrixCoefficients = "multiselect";
                    }
                    if (!IsMultiSelect(Rotation) && (uint)Rotation != (uint)page.Rotation)
                    {
                        Rotation = "multiselect";
                    }
                }
            }
            if (!allOriginalInternal)
            {
                // remove Custom entry when not all original values are custom
                ColorPrimariesList.Remove(ColorPrimariesCustom);
            }
        }

        /// <summary>
        /// Builds every option list and label map; call it before InitializeVisualControls. Because
        /// the label maps are static, calling it on one page replaces the labels for all pages.
        /// </summary>
        protected void InitializeVisualLists()
        {
            InitializePixelAspectRatioControl();
            InitializeAlphaTypeControl();
            InitializeOcioColorSpacesControl();
            InitializeOcioTransferControl();
            InitializeColorPrimariesControl();
            InitializeTransferCharacteristicsControl();
            InitializeMatrixCoefficientsControl();
            InitializeRotationControl();
        }

        /// <summary>
        /// Keeps parent and child pages in step for the editable visual properties. propertyName is
        /// looked up by reflection, so it must name a public property of VisualPage.
        /// </summary>
        protected void PropagateVisualChanges(string propertyName)
        {
            switch (propertyName)
            {
                case "PixelAspectRatio":
                case "AlphaType":
                case "BackgroundColor":
                case "OcioColorSpace":
                case "OcioTransfer":
                case "ColorPrimaries":
                case "TransferCharacteristics":
                case "MatrixCoefficients":
                case "Rotation":
                    // A page with children is the multi-select parent and copies its new value
                    // into each child. ForbidPropagation is set on the child meanwhile, so if the
                    // child propagates the change, both branches here are skipped for it.
                    if (StreamInfo != null && StreamInfo.ChildTabs != null && StreamInfo.ChildTabs.Count > 0 && !ForbidPropagation)
                    {
                        foreach (IStreamInfo stream in StreamInfo.ChildTabs)
                        {
                            VisualPage page = stream as VisualPage;
                            page.ForbidPropagation = true;
                            // The value is read and written through the same property, so each
                            // child receives the parent's boxed object with its exact type.
                            page?.GetType().GetProperty(propertyName).SetValue(page, this.GetType().GetProperty(propertyName).GetValue(this));
                            page.ForbidPropagation = false;
                        }
                    }
                    else if (StreamInfo != null && StreamInfo.ParentTab != null && !ForbidPropagation)
                    {
                        VisualPage page = StreamInfo.ParentTab as VisualPage;
                        page.ForbidPropagation = true;
                        page.InitializeVisualMultiSelectControls();
                        page.ForbidPropagation = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens a Windows Forms color picker seeded with the current color, or with black when the
        /// selection mixes colors. The value changes only on OK and is stored as a Color, so Apply
        /// and the merge can cast it.
        /// </summary>
        protected void OnBackgroundColorClick(object sender, RoutedEventArgs args)
        {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
            if (IsMultiSelect(BackgroundColor))
            {
                dialog.Color = Color.Black;
            }
            else
            {
                dialog.Color = (Color)BackgroundColor;
            }
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                BackgroundColor = dialog.Color;
            }
        }

        /// <summary>
        /// Previews the text that the keystroke would produce and blocks the keystroke if that text
        /// is not a decimal in the current culture. The selection is cut at the caret and the typed
        /// text inserted there. With "1.5", caret 1 and nothing selected, typing "2" gives "12.5"
        /// and is accepted, while typing "x" gives "1x.5" and is blocked.
        /// </summary>
        protected void NumericTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            string fullText = textBox.Text.Remove(textBox.CaretIndex, textBox.SelectionLength).Insert(textBox.CaretIndex, e.Text);

            decimal inputValue;
            // Setting Handled to true stops the typed text from reaching the TextBox.
            e.Handled = !decimal.TryParse(fullText, out inputValue);
        }

        /// <summary>
        /// Writes the edited values to the stream. Each property must hold a concrete value of the
        /// type it was loaded with, because each one is unboxed directly. Bit depth, subsampling
        /// and the original values are not written.
        /// </summary>
        public override void Apply()
        {
            _properties.SetVideoPixelAspectRatio((double)PixelAspectRatio);
            _properties.SetVideoRotation((uint)Rotation);
            _properties.SetVideoAlphaType((int)AlphaType);
            // Drops the alpha byte so only RGB is stored, the reverse of the load: ARGB 0xFF336699
            // is written as 0x00336699.
            _properties.SetVideoBackgroundColor((uint)((Color)BackgroundColor).ToArgb() & 0x00ffffff);
            // Color space and transfer go out in one call, so both must be concrete even if only
            // one was edited.
            _properties.SetVideoOcioColorSpace((int)OcioColorSpace, (int)OcioTransfer);
            _properties.SetVideoColorPrimaries((uint)ColorPrimaries);
            _properties.SetVideoTransferCharacteristics((uint)TransferCharacteristics);
            _properties.SetVideoMatrixCoefficients((uint)MatrixCoefficients);
        }

        /// <summary>
        /// Appends this page's visual settings, one localized label and value per line, to the text
        /// built by the base page, and ends with a blank line as a separator.
        /// </summary>
        public override string CopyToClipboard()
        {
            MultiSelectDoubleTextConverter doubleTextConverter = new MultiSelectDoubleTextConverter();
            String text = base.CopyToClipboard();
            text += Localization.VisualPage.BitDepth + " " + BitDepth + Environment.NewLine;
            text += Localization.VisualPage.ColorSubsampling + " " + ColorSubsampling + Environment.NewLine;
            // The ratio line holds a number and then a name. {0:F3} gives three decimals when the
            // converter returns a number, so 1.0 prints as 1.000 with the current culture's
            // separator. The name comes from passing the ratio through
            // UserPixelAspectRatioConverter and then PixelAspectRatioLabelConverter.
            text += Localization.VisualPage.PixelAspectRatio + " " + String.Format("{0:F3}", doubleTextConverter.Convert(PixelAspectRatio, typeof(double), null, CultureInfo.CurrentCulture));
            text += " " + new ValueConverters.PixelAspectRatioLabelConverter().Convert(new ValueConverters.UserPixelAspectRatioConverter().Convert(PixelAspectRatio, typeof(double), null, CultureInfo.CurrentCulture), typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + Environment.NewLine;
            text += Localization.VisualPage.AlphaChannel + " " + new ValueConverters.AlphaTypeLabelConverter().Convert(AlphaType, typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + Environment.NewLine;
            // BackgroundColor is printed with ToString, which for a System.Drawing Color lists its
            // components rather than giving a label. For mixed selections it prints the plain
            // "multiselect" text.
            text += Localization.VisualPage.BackgroundColor + " " + BackgroundColor.ToString() + Environment.NewLine;
            text += Localization.VisualPage.OcioColorSpace + " " + new ValueConverters.OcioColorSpaceLabelConverter().Convert(OcioColorSpace, typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + Environment.NewLine;
            text += Localization.VisualPage.OcioTransfer + " " + new ValueConverters.OcioTransfersLabelConverter().Convert(OcioTransfer, typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + Environment.NewLine;
            text += Localization.VisualPage.ColorPrimaries + " " + new ValueConverters.ColorPrimariesLabelConverter().Convert(ColorPrimaries, typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + Environment.NewLine;
            text += Localization.VisualPage.TransferCharacteristics + " " + new ValueConverters.TransferCharacteristicsLabelConverter().Convert(TransferCharacteristics, typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + Environment.NewLine;
            text += Localization.VisualPage.MatrixCoefficients + " " + new ValueConverters.MatrixCoefficientsLabelConverter().Convert(MatrixCoefficients, typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + Environment.NewLine;
            text += Localization.VisualPage.Rotation + " " + new ValueConverters.RotationLabelConverter().Convert(Rotation, typeof(string), null, CultureInfo.CurrentCulture)?.ToString() + Environment.NewLine;
            text += Environment.NewLine;
            return text;
        }
    }
}
