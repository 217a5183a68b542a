/*
 * Holds one render option checkbox: its check state, whether it is enabled and visible, and a
 * localized name taken from a static table by its RenderAsOption value. The enums below list the
 * filter kinds, the options and the render modes.
 */
using System.Windows.Forms;

namespace CalsaVel.Vegas.RenderAs
{
  internal class RenderOption
  {
    private CheckState m_checkedState;

    public CheckState CheckedState
    {
      get { return m_checkedState; }
      set { m_checkedState = value; }
    }

    private bool m_enabled;

    public bool Enabled
    {
      get { return m_enabled; }
      set { m_enabled = value; }
    }

    private bool m_visible;

    public bool Visible
    {
      get { return m_visible; }
      set { m_visible = value; }
    }

    private RenderAsOption m_type;
    private string m_name;

    /// <summary>
    /// Setting Type leaves Name unchanged, because Name keeps the text chosen in the constructor.
    /// </summary>
    public RenderAsOption Type
    {
      get { return m_type; }
      set { m_type = value; }
    }

    public string Name
    {
      get { return m_name; }
    }

    public RenderOption(RenderAsOption type)
    {
      m_type = type;
      // The enum value indexes OPTIONS_NAMES, so RAO_RENDER_LOOP_REGION (0) gets the first entry,
      // while RAO_NUM_OF_OPTIONS (8) falls past the eight entries and throws.
      m_name = OPTIONS_NAMES[(int)type];
    }

    /// <summary>
    /// An Indeterminate state counts as unchecked.
    /// </summary>
    public bool IsChecked()
    {
      return m_checkedState == CheckState.Checked;
    }

    /// <summary>
    /// Only yields Checked or Unchecked, so Indeterminate has to be set through CheckedState.
    /// </summary>
    public void SetCheckState(bool isChecked)
    {
      if (isChecked) m_checkedState = CheckState.Checked;
      else m_checkedState = CheckState.Unchecked;
    }

    public override string ToString()
    {
      return m_name;
    }

    /// <summary>
    /// Entries must keep the order of RenderAsOption, because the constructor looks them up by its
    /// value.
    /// </summary>
    private static readonly string[] OPTIONS_NAMES = {
      RenderAsDialog.LRZ("CheckBox.RegionOnly"),
      RenderAsDialog.LRZ("CheckBox.StretchToFill"),
      RenderAsDialog.LRZ("CheckBox.Rotation"),
      RenderAsDialog.LRZ("CheckBox.SaveMarkers"),
      RenderAsDialog.LRZ("CheckBox.SaveProjectPath"),
      RenderAsDialog.LRZ("CheckBox.GenerateLoudnessLog"),
      RenderAsDialog.LRZ("CheckBox.MultichannelAudio"),
      RenderAsDialog.LRZ("CheckBox.SwapProxies"),
    };

  }

  public enum RenderAsFilterType {
    RAFT_FAVORITES,
    RAFT_MATCH_PROJECT,
    RAFT_AUDIO,
    RAFT_VIDEO,
    RAFT_AUDIO_CHANNELS,
    RAFT_AUDIO_SAMPLE_RATE,
    RAFT_VIDEO_FRAME_RATE,
    RAFT_VIDEO_FRAME_SIZE,
    RAFT_VIDEO_ASPECT_RATIO,
    RAFT_VIDEO_FIELD_ORDER,
    /// <summary>
    /// Its value, 10, equals the number of filter kinds before it.
    /// </summary>
    RAFT_NUM_FILTERS
  };

  public enum RenderAsOption
  {
    RAO_RENDER_LOOP_REGION,
    RAO_STRETCH_TO_FILL,
    RAO_USE_PROJECT_ROTATION,
    RAO_SAVE_PROJECT_MARKERS,
    RAO_SAVE_PROJECT_PATH,
    RAO_GENERATE_LOUDNESS_LOG,
    RAO_USE_MULTICHANNEL_MAPPINGS,
    RAO_SWAP_PROXIES,
    RAO_NUM_OF_OPTIONS
  };

  public enum RenderAsType {
    RAT_DEFAULT,
    RAT_AUDIO_ONLY,
    RAT_VIDEO_ONLY,
    RAT_PRERENDER,
    RAT_TO_NEW_TAKE,
    RAT_TO_NEW_TRACK
  }
}
