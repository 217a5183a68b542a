/*
 * Declares three enums whose members name preference entries, grouped by the kind of value named
 * in each enum; no member has an explicit value, so each counts up from zero in declaration order,
 * and inserting or reordering a member shifts every value after it.
 */
namespace CalsaVel.Vegas
{
	/// <summary>
	/// Two members, valued 0 and 1.
	/// </summary>
	public enum TPreferenceBOOLVectorType
	{
		TPT_fMIDIPortActive,
		TPT_fMIDIInPortActive
	}

	/// <summary>
	/// TPT_crTimeTextColor is 0 and each later member is one more, so the fifty members run to
	/// TPT_crAvailableFramesBlend at 49.
	/// </summary>
	public enum TPreferenceColorrefType
	{
		TPT_crTimeTextColor,
		TPT_crTimeBackColor,
		TPT_crButtonHighlight,
		TPT_crMulticamVideo,
		TPT_crLabelBk,
		TPT_crMediaMarkerLabelText,
		TPT_crEmptyTrack,
		TPT_crEventOutline,
		TPT_crEventSyncLinkOutline,
		TPT_crEventSyncText,
		TPT_crEventSyncBk,
		TPT_crTrackviewNonData,
		TPT_crTrackLeftPannerBkgnd,
		TPT_crTrackLeftGroupHeader,
		TPT_crScribbleBk,
		TPT_crTrackMotionWorkspaceBk,
		TPT_crTrackMotionWorkspaceOutline,
		TPT_crTrackMotionWorkspaceGrayText,
		TPT_crTrackMotionWorkspaceBtnText,
		TPT_crEvtPanCropWorkspaceBk,
		TPT_crEvtPanCropWorkspaceVidOutline,
		TPT_crEvtPanCropWorkspaceMajorGrid,
		TPT_crEvtPanCropWorkspaceMinorGrid,
		TPT_crEvtPanCropWorkspaceHighlight,
		TPT_crEvtPanCropWorkspaceHighlightAlt,
		TPT_crEvtPanCropWorkspaceText,
		TPT_crEvtPanCropWorkspaceTextNoData,
		TPT_crEvtPanCropWorkspaceBkNoData,
		TPT_crFXAnimationProgress,
		TPT_crPanpopupLabelText,
		TPT_crPanpopupVolumeText,
		TPT_crPanpopupRingOuter,
		TPT_crPanpopupRingInner,
		TPT_crPanpopupRingCircle,
		TPT_crPanpopupAutomationBk,
		TPT_crPanpopupAutomationFg,
		TPT_crPanpopupPannerBkgnd,
		TPT_crSpreadGrid,
		TPT_crThemeScrollbarZoomBtnText,
		TPT_crMixerMutedBusText,
		TPT_crMeterClipTextBkgnd,
		TPT_crMeterClipText,
		TPT_crMeterClipPeak,
		/// <summary>
		/// The six keyframe-mode entries hold 43 through 48.
		/// </summary>
		TPT_crKeyframeMode_Hold,
		TPT_crKeyframeMode_Linear,
		TPT_crKeyframeMode_Fast,
		TPT_crKeyframeMode_Slow,
		TPT_crKeyframeMode_Smooth,
		TPT_crKeyframeMode_Sharp,
		TPT_crAvailableFramesBlend
	}

	/// <summary>
	/// Members hold 0 through 3, which overlap the values of the other two enums, so the number
	/// alone does not tell which enum it came from.
	/// </summary>
	public enum TPreferenceColorrefVectorType
	{
		TPT_acrDefaultSnapColors,
		TPT_acrDefaultEnvelopeColors,
		TPT_acrTrackColors,
		TPT_acrExtCtrlVertStripe
	}
}
