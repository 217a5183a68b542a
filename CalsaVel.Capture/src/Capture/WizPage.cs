/*
 * A panel serving as one wizard page: entering shows it and raises EnterPage, and exiting hides it
 * and raises ExitPage. SkipPage marks a page to be passed over. SkipPageChanged fires only when
 * that flag actually changes, which lets the owning wizard recompute its navigation buttons.
 */
using System;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using CalsaVel.RaldaVo;
using CalsaVel.Capture.Controls;

namespace CalsaVel.Capture
{
  /// <summary>
  /// Summary description for WizPage.
  /// </summary>
  public class WizPage : System.Windows.Forms.Panel
  {
    public event System.EventHandler EnterPage;
    public event System.EventHandler ExitPage;

    public WizPage()
    {
    }
    
    public virtual void OnEnterPage(System.EventArgs args)
    {
      this.Visible = true;
      if(this.EnterPage != null)
      {
        EnterPage(this,args);
      }
    }
    
    public virtual void OnExitPage(System.EventArgs args)
    {
      this.Visible = false;
      if(this.ExitPage != null)
      {
        ExitPage(this,args);
      }
    }

    protected bool mySkipPage = false;
    
    public bool SkipPage
    {
      get{ return mySkipPage; }
      set{
        if(value != mySkipPage)
        {
          mySkipPage = value;
          if(this.SkipPageChanged != null)
          {
            SkipPageChanged(this,System.EventArgs.Empty);
          }
        }
      }
    }
    
    public event System.EventHandler SkipPageChanged;    
  }
} //namespace
