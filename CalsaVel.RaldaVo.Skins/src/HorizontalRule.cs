/*
 * Provides a two-pixel-high separator that is not a tab stop, drawn by the Win32 STATIC class as
 * an etched horizontal line.
 */
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{

  public class HorizontalRule : Control 
  {
    const int WS_CHILD  = 0x40000000;
    const int WS_VISIBLE= 0x10000000;
    const int SS_ETCHEDHORZ = 0x00000010;
    public HorizontalRule()
    {
      this.Height=2;
      this.TabStop=false;
    }
    
    protected override CreateParams CreateParams
      {
      get
        {
          // The class name and styles replace the base values rather than combining with them, so
          // the operating system draws the line.
          CreateParams p = base.CreateParams;
          p.ClassName = "STATIC";
          p.Style = HorizontalRule.WS_CHILD | HorizontalRule.WS_VISIBLE |
            HorizontalRule.SS_ETCHEDHORZ;
          return p;
        }
      }
  }
}
