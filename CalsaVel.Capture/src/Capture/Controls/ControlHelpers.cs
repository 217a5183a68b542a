/*
 * Measures how many pixels a control's text needs, using the control's own font and a Graphics
 * created from that control, and rounds up to whole pixels. The Label, CheckBox and Button
 * overloads add fixed padding to that measurement: 4 by 4 for a label, 24 wide for a check box, 12
 * wide for a button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.Capture.Controls
{
  /// <summary>
  /// Summary description for ControlHelpers.
  /// </summary>
  public class ControlHelpers
  {
    public ControlHelpers()
    {
    }
    
    public static Size PreferredSize(Control cntl,string sz)
    {
      Font font = cntl.Font;

      using(Graphics graphics = cntl.CreateGraphics()) 
      {
        return Size.Ceiling(graphics.MeasureString(sz,font));
      }
    }
    
    public static Size PreferredSize(Control cntl)
    {
      return PreferredSize(cntl,cntl.Text);
    }
    
    public static Size PreferredSize(Label cntl,string sz)
    {
      // The cast to Control picks the unpadded overload; without it the call would resolve back to
      // this method and recurse.
      return PreferredSize((Control)cntl,sz) + new Size(4,4);
    }
    
    public static Size PreferredSize(Label cntl)
    {
      return PreferredSize(cntl,cntl.Text);
    }
    
    public static int PreferredWidth(Control cntl)
    {
      return PreferredSize(cntl).Width;
    }
    
    public static int PreferredWidth(CheckBox cntl)
    {
      return 24 + PreferredWidth((Control)cntl);
    }
    
    public static int PreferredWidth(Button cntl)
    {
      return 12 + PreferredWidth((Control)cntl);
    }
  }
}
