/*
 * A dialog form hosting a list of WizPage panels above a row of Back, Next and Cancel buttons. A
 * subclass calls Initialize, which builds the buttons and then calls InitPages, where pages are
 * registered with AddPage in display order. On load, the first page not marked SkipPage is shown.
 * Next and Back move to the nearest non-skipped page in their direction, and Next past the last
 * such page finishes with DialogResult OK. The nav buttons are recomputed whenever the page or a
 * SkipPage flag changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Capture
{
  /// <summary>
  /// Summary description for Wizard.
  /// </summary>
  public class Wizard : System.Windows.Forms.Form
  {
    protected DialogButtonPacker myButtonPacker;
    
    protected System.Windows.Forms.Button myBackButton = new System.Windows.Forms.Button();
    protected System.Windows.Forms.Button myNextButton = new System.Windows.Forms.Button();
    protected System.Windows.Forms.Button myCancelButton = new System.Windows.Forms.Button();
    protected System.Windows.Forms.Control myHRule = new CalsaVel.RaldaVo.Skins.HorizontalRule();
    
    /// <summary>
    /// Pages in navigation order; indexes in this list drive Back and Next.
    /// </summary>
    protected System.Collections.ArrayList Pages = new System.Collections.ArrayList();
    protected WizPage ActivePage;
    
    protected int PageMarginX = 4;
    protected int PageMarginY = 4;
    
    public Wizard()
    {
      myButtonPacker = new DialogButtonPacker(this);
    }
    
    /// <summary>
    /// The active page is exited first, so its ExitPage handlers run even when the form closes
    /// without Finish.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if(this.ActivePage != null)
      {
        this.ActivePage.OnExitPage(EventArgs.Empty);
        this.ActivePage = null;
      }
      
      base.Dispose(disposing);
    }
    
    /// <summary>
    /// The base returns the resource name unchanged; subclasses can override it to map names such
    /// as btnNext to display text.
    /// </summary>
    protected virtual string LRZ(string rezName)
    {
      return rezName;
    }
    
    protected virtual void Initialize(int width,int height)
    {
      this.StartPosition = FormStartPosition.CenterParent;
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      
      // The finally block resumes layout even if InitButtons or InitPages throws.
      this.SuspendLayout();
      try
      {
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoScaleDimensions = new SizeF(6.0F,13.0F);
        
        // The client size is set before the buttons and pages, because the button row, the rule
        // and PageSize are all computed from it.
        this.ClientSize = new Size(width,height);

        this.InitButtons();
        this.InitPages();
      }
      finally
      {
        this.ResumeLayout();
      }
    }
    
    /// <summary>
    /// Adds a fixed-height label across the top of the page, inset 10 pixels on each side, and
    /// returns the y coordinate 6 pixels below it for the next control. For example, a
    /// PreferredHeight of 13 with 2 rows gives a bottom of 28, and the method returns 34.
    /// </summary>
    protected int AddPageLabel(System.Windows.Forms.Control page,string labelTxt,int textRows)
    {
      System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            
      label.Text = labelTxt;
      label.AutoSize = false;
      label.Location = new System.Drawing.Point(10,2);
      label.Size = new System.Drawing.Size(page.Width - 20,label.PreferredHeight * textRows);
      label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      
      page.Controls.Add(label);
      
      return label.Bottom + 6;
    }

    protected virtual void InitButtons()
    {
      myBackButton.FlatStyle = FlatStyle.System;
      myBackButton.Text = LRZ("btnBack");
      myBackButton.TabIndex = 10000;
      myBackButton.Click += new System.EventHandler(this.HandleClickBack);
      
      myNextButton.FlatStyle = FlatStyle.System;
      myNextButton.Text = LRZ("btnNext");
      myNextButton.TabIndex = 10001;
      myNextButton.Click += new System.EventHandler(this.HandleClickNext);
      
      myCancelButton.FlatStyle = FlatStyle.System;
      myCancelButton.Text = LRZ("Cancel");
      myCancelButton.TabIndex = 10002;
      this.CancelButton = myCancelButton;
      
      myButtonPacker.Pack(new Control[]{myBackButton,myNextButton,myCancelButton});
      
      // The rule sits one top margin above the buttons, so it must be placed after Pack has
      // positioned them.
      myHRule.Location = new Point(myButtonPacker.LeftMargin,myCancelButton.Top - myButtonPacker.TopMargin);
      myHRule.Size = new Size(this.ClientSize.Width - myButtonPacker.LeftMargin - myButtonPacker.RightMargin,2);
      myHRule.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

      this.Controls.Add(myHRule);
    }
    
    protected virtual void InitPages()
    {
    }
    
    /// <summary>
    /// Pages start hidden and fill the area above the button row. Each page is also added as a
    /// child control, and any change to its SkipPage flag re-evaluates the nav buttons.
    /// </summary>
    protected void AddPage(WizPage page)
    {
      page.Visible = false;
      page.Size = this.PageSize;
      page.Location = this.PageLocation;
            
      page.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            
      this.Pages.Add(page);
      this.Controls.Add(page);
      
      page.SkipPageChanged += new System.EventHandler(HandleSkipPageChanged);
    }
    
    protected void AddPage(WizPage page,System.EventHandler enterHandler,System.EventHandler exitHandler)
    {
      AddPage(page);
      
      if(enterHandler != null) page.EnterPage += enterHandler;
      if(exitHandler != null) page.ExitPage += exitHandler;
    }
    
    protected virtual void ShowPage(WizPage page)
    {
      // Showing the active page again does nothing, so its EnterPage handlers do not fire twice.
      if(page == this.ActivePage) return;
      
      if(this.ActivePage != null)
      {
        this.ActivePage.OnExitPage(EventArgs.Empty);
      }
      
      page.OnEnterPage(EventArgs.Empty);
      
      this.ActivePage = page;
      
      this.UpdateNavButtons(page);
    }
    
    protected virtual void UpdateNavButtons(WizPage page)
    {
      // Counts the non-skipped pages before and after the given page, ignoring that page's own
      // flag. Back is enabled only if some exist behind, and Next reads Finish when none are
      // ahead; Next stays enabled either way. For example, with pages A, B (skipped) and C, and C
      // active, one page is behind and none ahead, so Back is on and Finish is shown.
      int skipCntBehind = 0;
      int skipCntAhead = 0;
      int pageIdx = Pages.IndexOf(page);
      
      for(int idx = 0;idx < Pages.Count;idx++)
      {
        if(idx != pageIdx)
        {
          WizPage skipPage = (WizPage)Pages[idx];
          
          if(!skipPage.SkipPage)
          {
            if(idx < pageIdx)
            {
              skipCntBehind++;
            }
            else
              skipCntAhead++;
          }
        }
      }
      
      if(0 == skipCntBehind)
      {
        myBackButton.Enabled = false;
      }
      else
        myBackButton.Enabled = true;
      
      if(0 == skipCntAhead)
      {
        myNextButton.Text = LRZ("btnFinish");
        myNextButton.Enabled = true;
      }
      else
      {
        myNextButton.Text = LRZ("btnNext");
        myNextButton.Enabled = true;
      }
    }
    
    protected override void OnLoad(EventArgs args)
    {
      base.OnLoad (args);
      
      // With no pages, loading throws ApplicationException; if every page is skipped, no page is
      // shown.
      if(0 >= Pages.Count)
      {
        throw new System.ApplicationException();
      }
      
      foreach(WizPage page in Pages)
      {
        if(!page.SkipPage)
        {
          ShowPage(page);
          return;
        }
      }
    }
    
    protected virtual void HandleClickNext(object sender,System.EventArgs args)
    {
      // With no active page, IndexOf returns -1, so the search starts at the first page.
      int pageIdx = Pages.IndexOf(ActivePage) + 1;
      while(pageIdx < Pages.Count)
      {
        WizPage page = (WizPage)Pages[pageIdx];
        
        if(page.SkipPage)
        {
          pageIdx++;
          continue;
        }
        
        ShowPage(page);
      
        return;
      }
      
      // When no non-skipped page is left ahead, Next finishes the wizard.
      this.HandleClickFinish(sender,args);
    }
    
    protected virtual void HandleClickFinish(object sender,System.EventArgs args)
    {
      if(this.ActivePage != null)
      {
        this.ActivePage.OnExitPage(args);
        this.ActivePage = null;
      }
      
      // Setting DialogResult closes a modal form once the active page has been exited.
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }
    
    protected virtual void HandleClickBack(object sender,System.EventArgs args)
    {
      // Unlike Next, running off the front does nothing.
      int pageIdx = Pages.IndexOf(ActivePage) - 1;
      while(pageIdx >= 0)
      {
        WizPage page = (WizPage)Pages[pageIdx];
        
        if(page.SkipPage)
        {
          pageIdx--;
          continue;
        }
        
        ShowPage(page);
      
        return;
      }
    }
    
    protected virtual void HandleSkipPageChanged(object sender,EventArgs args)
    {
      UpdateNavButtons(this.ActivePage);
    }
    
    protected System.Drawing.Size PageSize
    {
      get
      {
        // Client area minus the page margins on all sides and the button row (top margin, button
        // height, bottom margin), so it is valid only after InitButtons. For example, a 400x300
        // client with page margins of 4, packer margins of 8 and 23-pixel buttons gives 392 by
        // 300-(8+8+23+8) = 253.
        System.Drawing.Size size = this.ClientSize;
        
        size.Width -= 2 * PageMarginX;
        size.Height -= (2 * PageMarginY) + myButtonPacker.TopMargin + myCancelButton.Height + myButtonPacker.BottomMargin;
        
        return size;
      }
    }
    
    protected System.Drawing.Point PageLocation
    {
      get{
        return new Point(PageMarginX,PageMarginY);
      }
    }
  } //class Wizard
} //namespace
