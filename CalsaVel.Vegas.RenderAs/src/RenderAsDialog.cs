using System.Windows.Forms;

namespace CalsaVel.Vegas.RenderAs
{
  /// <summary>
  /// The render-as dialog; of it the library holds the string lookup its options use.
  /// </summary>
  public partial class RenderAsDialog : Form
  {
    /// <summary>Looks up a string of the dialog: LRZ("CheckBox.RegionOnly") reads "RenderAs.CheckBox.RegionOnly".</summary>
    public static string LRZ(string id)
    {
      return Vegas.LRZ("RenderAs." + id);
    }
  }
}
