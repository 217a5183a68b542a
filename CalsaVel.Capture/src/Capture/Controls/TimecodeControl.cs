/*
 * Edits an SMPTE timecode in a skinned up/down control, keeping an editable timecode object and
 * the text box text in step. Typing sets a dirty flag. Return, the arrow keys, Home, End and
 * validation then parse the text and commit it, where a leading + or - is taken relative to the
 * current value. The up and down buttons step whichever field holds the caret: hours, minutes,
 * seconds or frames, with drop-frame minutes handled separately. Two handler locks stop the
 * control's own text writes from counting as typing, and stop validation from re-entering itself.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo;
using TextBox = System.Windows.Forms.TextBox;
using UpDownBase = CalsaVel.RaldaVo.Skins.UpDownBase;

namespace CalsaVel.Capture.Controls
{
  /// <summary>
  /// Up/down control for entering SMPTE timecode values.
  /// </summary>
  public class TimecodeControl : CalsaVel.RaldaVo.Skins.UpDownBase
  {
    public TimecodeControl(IVideoDeviceCallback callback)
     :this(UpDownBase.SkinMode.FormsUpDown,callback)
    {
    }

    /// <summary>
    /// Held while ValidateEditText runs; any validation call that arrives while it is held returns
    /// at once.
    /// </summary>
    protected CalsaVel.RaldaVo.HandlerLock myIgnoreValidation = new CalsaVel.RaldaVo.HandlerLock();
    /// <summary>
    /// Held while UpdateEditText writes this.Text, so OnTextBoxTextChanged does not treat that
    /// write as user typing.
    /// </summary>
    protected CalsaVel.RaldaVo.HandlerLock myIgnoreTextDirty = new CalsaVel.RaldaVo.HandlerLock();
    
    public TimecodeControl(UpDownBase.SkinMode skinMode,IVideoDeviceCallback callback)
     :base(skinMode)
    {
      // The callback must also implement IHostApplication and ICreateSMPTETimecode, or these
      // direct casts throw InvalidCastException.
      myHostApp = (IHostApplication)callback;
      myCreateTimecode = (ICreateSMPTETimecode)callback;
      this.Font = System.Drawing.Font.FromHfont(myHostApp.GetUIFont(FontID.IDSTANDARD));
    }
    
    private IHostApplication myHostApp;
    private ICreateSMPTETimecode myCreateTimecode;

    /// <summary>
    /// Type used when parsing typed text; it follows the type of the last value set, and setting
    /// the SMPTEType property clears the value.
    /// </summary>
    private SMPTEType mySMPTEType;
    /// <summary>
    /// Editable value the control works on; null means no timecode, which is shown as empty text.
    /// </summary>
    private IEditSMPTETimecode myValue;
    /// <summary>
    /// Read-only copy handed out by Value; it is built on the first read and cleared by
    /// OnValueChanged, so the next read reflects the new value.
    /// </summary>
    private ISMPTETimecode myValueRO;

    /// <summary>
    /// True once the user has typed since the last UpdateEditText; while it is set, the text rather
    /// than myValue is the source for stepping and validation.
    /// </summary>
    protected bool myTextIsDirty = false;

    public ISMPTETimecode Value
    {
      get{
        if(myValueRO == null)
        {
          if(myValue != null)
          {
            // The copy stays null for as long as myValue is null.
            myCreateTimecode.CreateReadOnlyFromTimecode(myValue as ISMPTETimecode,out myValueRO);
          }
        }
        
        return myValueRO;
      }
      set{
        SetValueCore(value);
      }
    }
    
    /// <summary>
    /// Copies value into myValue, and refreshes the text and raises ValueChanged only when
    /// something differs. Null clears the value, and a first non-null value creates a new editable
    /// copy. Otherwise the existing object is reinitialised when the type or the BCD form differs,
    /// so setting an equal timecode raises nothing.
    /// </summary>
    protected void SetValueCore(ISMPTETimecode value)
    {
      bool fChanged = false;
      // Placeholder only; it is read only when value is non-null, and in that case it has already
      // been overwritten.
      SMPTEType type = SMPTEType.DF;
      
      if(value != null)
      {
        type = value.Type();
      }

      if(value == null)
      {
        if(myValue != null)
        {
          myValue = null;
          fChanged = true;
        }
      }
      else if(myValue == null)
      {
        myCreateTimecode.CreateEditFromTimecode(value,out myValue);
        mySMPTEType = myValue.Type();
        fChanged = true;
      }
      else if(mySMPTEType != type)
      {
        myValue.InitFromTimecode(value);
        mySMPTEType = type;
        fChanged = true;
      }
      else if(myValue.ConvertToBCD() != value.ConvertToBCD())
      {
        myValue.InitFromTimecode(value);
        mySMPTEType = type;
        fChanged = true;
      }
      
      if(fChanged)
      {
        this.RefreshText();
        this.OnValueChanged(EventArgs.Empty);
      }
    }
    
    public CalsaVel.RaldaVo.SMPTEType SMPTEType
    {
      get{
        return mySMPTEType;
      }
      // Changing the type drops the current value, which raises ValueChanged if a value was set;
      // setting the same type does nothing.
      set{
        if(value != mySMPTEType)
        {
          mySMPTEType = value;
          
          this.SetValueCore(null);
        }
      }
    }
    
    protected bool ValueIsDrop
    {
      get{
        return SMPTEType.DROP == mySMPTEType;
      }
    }
    
    public event System.EventHandler ValueChanged;
    
    protected virtual void OnValueChanged(EventArgs args)
    {
      // The cached copy is cleared before notifying, so handlers that read Value see the new
      // timecode.
      myValueRO = null;
      
      if(this.ValueChanged != null)
      {
        this.ValueChanged(this,args);
      }
    }
    
    private TextBox myEditBox;

    public TextBox EditBox
    {
      get{ return myEditBox; }
      // Moves the mouse enter and leave handlers from the old text box to the new one; those
      // handlers keep myIsMouseInEditBox current.
      set{
        if(myEditBox != null)
        {
          myEditBox.MouseEnter -= new System.EventHandler(this.HandleEditBoxMouseEnter);
          myEditBox.MouseLeave -= new System.EventHandler(this.HandleEditBoxMouseLeave);
          myEditBox = null;
        }
        
        if(value != null)
        {
          myEditBox = value;
          
          myEditBox.MouseEnter += new System.EventHandler(this.HandleEditBoxMouseEnter);
          myEditBox.MouseLeave += new System.EventHandler(this.HandleEditBoxMouseLeave);
        }
      }
    }

    public bool IsAllSelected
    {
      get{
        // Requires an attached text box.
        return (0 == myEditBox.SelectionStart) && (myEditBox.SelectionLength == this.Text.Length);
      }
    }
    
    public void SelectAll()
    {
      // A start of 0 with the largest possible length covers the whole text, whatever its length.
      this.Select(0,int.MaxValue);
    }

    /// <summary>
    /// Field n starts at character n*3 and is two characters long, as SelectField shows; 11 is the
    /// highest caret position kept, and 11/3 = 3 still maps to frames.
    /// </summary>
    const int maxSelectionStart = 11;
    
    protected enum TimecodeField
    {
      Hrs = 0,
      Min = 1,
      Sec = 2,
      Frm = 3
    }
    
    /// <summary>
    /// Clamps the caret to 0..11 and divides by 3. For example, caret 7 gives 7/3 = 2, which is
    /// seconds. A full selection counts as frames.
    /// </summary>
    protected TimecodeField SelectedField
    {
      get{
        if(IsAllSelected)
        {
          return TimecodeField.Frm;
        }
        
        int tmp = this.myEditBox.SelectionStart;
        if(0 > tmp)
        {
          tmp = 0;
        }
        if(maxSelectionStart < tmp)
        {
          tmp = maxSelectionStart;
        }
                
        return (TimecodeField)(tmp / 3);
      }
    }
    
    /// <summary>
    /// Field to the right of the caret, stopping at frames; a full selection gives frames.
    /// </summary>
    protected TimecodeField NextField
    {
      get{
        if(IsAllSelected)
        {
          return TimecodeField.Frm;
        }
        
        TimecodeField currField = this.SelectedField;
        
        if(TimecodeField.Frm == currField)
        {
          return TimecodeField.Frm;
        }
        
        return currField + 1;
      }
    }
    
    /// <summary>
    /// Field to the left of the caret, stopping at hours; a full selection gives hours.
    /// </summary>
    protected TimecodeField PrevField
    {
      get{
        if(IsAllSelected)
        {
          return TimecodeField.Hrs;
        }
        
        TimecodeField currField = this.SelectedField;
        
        if(TimecodeField.Hrs == currField)
        {
          return TimecodeField.Hrs;
        }
        
        return currField - 1;
      }
    }
    
    protected void SelectField()
    {
      this.SelectField(this.SelectedField);
    }
    
    protected void SelectField(TimecodeField field)
    {
      // Selects the field's two digits; for example, minutes are characters 3 and 4.
      this.Select((int)field * 3,2);
    }
    
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated (e);
    }
    
    /// <summary>
    /// Detaching the text box here removes its mouse handlers when the window goes away.
    /// </summary>
    protected override void OnHandleDestroyed(EventArgs e)
    {
      EditBox = null;
      
      base.OnHandleDestroyed (e);
    }
    
    /// <summary>
    /// Steps the field under the caret up by one. If the user has typed, the text is parsed first
    /// so the step applies to what was typed. Text that fails to parse, or no value at all, leaves
    /// everything unchanged. The field is selected again after the text refresh, so repeated clicks
    /// keep stepping the same field.
    /// </summary>
    public override void UpButton ()
    {
      TimecodeField field = this.SelectedField;
      IEditSMPTETimecode tc = myValue;
      
      if(this.myTextIsDirty)
      {
        tc = ParseEditText();
      }
      
      if(tc == null) return;
      
      switch(field)
      {
        case TimecodeField.Hrs:
          tc.AddHours(1);
          break;
          
        case TimecodeField.Min:
          // In drop-frame, minutes go through DropAddMinutes so the frame number stays valid for
          // the new minute.
          if(ValueIsDrop)
            this.DropAddMinutes(tc,1);
          else
            tc.AddMinutes(1);
          break;
          
        case TimecodeField.Sec:
          tc.AddSeconds(1);
          break;
          
        case TimecodeField.Frm:
          tc.AddFrames(1);
          break;
      }
      
      // Parsed text becomes the value; RefreshText then also clears the dirty flag.
      myValue = tc;

      this.RefreshText();
      
      this.SelectField(field);
      
      this.OnValueChanged(EventArgs.Empty);
    }
    
    /// <summary>
    /// Mirror of UpButton using subtraction; drop-frame minutes go through DropAddMinutes with -1.
    /// </summary>
    public override void DownButton ()
    {
      TimecodeField field = SelectedField;
      IEditSMPTETimecode tc = myValue;
      
      if(this.myTextIsDirty)
      {
        tc = ParseEditText();
      }
      
      if(tc == null) return;
      
      switch(field)
      {
        case TimecodeField.Hrs:
          tc.SubtractHours(1);
          break;
          
        case TimecodeField.Min:
          if(ValueIsDrop)
            this.DropAddMinutes(tc,-1);
          else
            tc.SubtractMinutes(1);
          break;
          
        case TimecodeField.Sec:
          tc.SubtractSeconds(1);
          break;
          
        case TimecodeField.Frm:
          tc.SubtractFrames(1);
          break;
      }
      
      myValue = tc;
      
      this.RefreshText();
      
      this.SelectField(field);
      
      this.OnValueChanged(EventArgs.Empty);
    }
    
    /// <summary>
    /// Adds minIncrement minutes to a drop-frame timecode, wrapping within 24 hours and keeping the
    /// seconds. Drop-frame skips frames 0 and 1 at second 0 of every minute not divisible by 10. So
    /// a frame of 2 there is treated as 0 before the step, and any frame below 2 is raised to 2
    /// after it. For example, 00:09:00;02 plus one gives 00:10:00;00, and 00:10:00;00 plus one
    /// gives 00:11:00;02.
    /// </summary>
    private void DropAddMinutes(IEditSMPTETimecode value,int minIncrement)
    {
      uint frames = value.Frames();
      uint seconds = value.Seconds();
      uint min = value.Minutes();
      uint hours = value.Hours();
      
      if(2 == frames && 0 == seconds && 0 != (min % 10))
      {
        frames = 0;
      }
      
      // Adding a full day of 1440 minutes keeps the unsigned sum from wrapping when minIncrement
      // is -1. For example, 00:00 minus one gives (0+1440-1) % 1440 = 1439, which is 23:59.
      min += hours * 60 + 1440;
      min += (uint)minIncrement;
      min %= 1440;
      
      hours = min / 60;
      min %= 60;
      
      if(2 > frames && 0 == seconds && 0 != (min % 10))
      {
        frames = 2;
      }
      
      value.InitFromSettings(SMPTEType.DROP,hours,min,seconds,frames);
    }
    
    /// <summary>
    /// update this.Text from myValue.
    /// </summary>
    protected override void UpdateEditText()
    {
      // A null value gives empty text. The write is done under the text-dirty lock so it is not
      // taken as typing. The dirty flag is cleared in every case, which discards any uncommitted
      // typing.
      string sz = string.Empty;
      
      if(myValue != null)
      {
        myValue.CreateTimecodeString(out sz);
      }
      
      if(!this.Text.Equals(sz))
      {
        using(myIgnoreTextDirty.Lock())
        {
          this.Text = sz;
        }
      }
      
      this.myTextIsDirty = false;
    }
    
    /// <summary>
    /// Turns the text into a new editable timecode of the current type, with empty text read as 0.
    /// A leading + adds the typed amount to the current value, and a leading - subtracts it,
    /// clamped at zero. For example, with a current value of 100 frames, -30 gives 70 and -150
    /// gives 0. If CreateEditFromTimecodeString throws, result stays null and null is returned.
    /// </summary>
    protected IEditSMPTETimecode ParseEditText()
    {
      IEditSMPTETimecode result = null;
      
      try
      {
        bool fPlus = false;
        bool fMinus = false;
        string szValue = this.Text.Trim();
        
        if(string.IsNullOrEmpty(szValue))
        {
          szValue = "0";
        }
        
        if(szValue.StartsWith("+"))
        {
          fPlus = true;
          // TrimStart removes every leading +, so ++5 is read like +5.
          szValue = szValue.TrimStart(new char[]{'+'});
        }
        else if(szValue.StartsWith("-"))
        {
          fMinus = true;
          szValue = szValue.TrimStart(new char[]{'-'});
        }
        
        myCreateTimecode.CreateEditFromTimecodeString(mySMPTEType,szValue,out result);
        
        if(fPlus)
        {
          uint fc = result.ConvertToFrameCount();
          
          // With no current value, + text is taken as an absolute value.
          if(myValue != null)
          {
            fc += myValue.ConvertToFrameCount();
          }
          
          result.UpdateWithFrameCount(fc);
        }
        else if(fMinus)
        {
          uint fc = result.ConvertToFrameCount();
          
          // With no current value, - text gives zero.
          if(myValue == null)
          {
            fc = 0;
          }
          else
          {
            uint fc2 = myValue.ConvertToFrameCount();
            
            // The counts are unsigned, so the subtraction happens only when the current value is
            // larger; otherwise the result is clamped to 0 instead of wrapping.
            if(fc2 > fc)
            {
              fc = fc2 - fc;
            }
            else
            {
              fc = 0;
            }
          }
          
          result.UpdateWithFrameCount(fc);
        }
               
      }
      catch(Exception e)
      {
        DPF(e.ToString());
      }
      
      return result;
    }

    /// <summary>
    /// Commits typed text, but only when the text is dirty and no validation is already running.
    /// Text that fails to parse returns without a refresh, so the typed text and the dirty flag
    /// remain. A parsed value whose BCD differs from myValue replaces it and raises ValueChanged.
    /// Either way, the text is rewritten from the value.
    /// </summary>
    protected override void ValidateEditText()
    {
      if(myIgnoreValidation.Locked) return;
      if(!myTextIsDirty) return;

      using(myIgnoreValidation.Lock())
      {
        IEditSMPTETimecode tc = ParseEditText();
        
        if(tc == null) return;
        
        bool fChanged = false;
        
        if(myValue == null)
        {
          fChanged = true;
        }
        else if(tc.ConvertToBCD() != myValue.ConvertToBCD())
        {
          fChanged = true;
        }
        
        if(fChanged)
        {
          myValue = tc;

          this.RefreshText();
      
          this.OnValueChanged(EventArgs.Empty);
        }
        else
          this.RefreshText();
      }
    }
    
    protected override void OnValidating(System.ComponentModel.CancelEventArgs args)
    {
      base.OnValidating (args);
      
      this.ValidateEditText();
    }
    
    protected void RefreshText()
    {
      this.ChangingText = true;
      this.UpdateEditText();
      this.ChangingText = false;
    }
    
    protected override void OnEnter(EventArgs args)
    {
      base.OnEnter (args);
      
      // Entering selects the whole text so that typing replaces it, but only when a value exists.
      if(myValue != null)
        this.SelectAll();
    }
    
    /// <summary>
    /// Set from the text box's own mouse events, so the control's mouse handlers can tell clicks
    /// inside the text box from clicks elsewhere.
    /// </summary>
    protected bool myIsMouseInEditBox = false;
    
    protected void HandleEditBoxMouseEnter(System.Object sender,System.EventArgs args)
    {
      this.myIsMouseInEditBox = true;
    }
    
    protected void HandleEditBoxMouseLeave(System.Object sender,System.EventArgs args)
    {
      this.myIsMouseInEditBox = false;
    }
    
    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs args)
    {
      if(myIsMouseInEditBox)
      {
        this.OnEditBoxMouseDown(args);
      }

      base.OnMouseDown (args);
    }
    
    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs args)
    {
      if(myIsMouseInEditBox)
      {
        this.OnEditBoxMouseUp(args);
        
        base.OnMouseUp (args);
      }
      else
      {
        this.Controls[0].Refresh();// hack to get various controls to repaint when they're selected.
        
        base.OnMouseUp (args);
        
        this.Controls[0].Refresh();
      }
    }
    
    protected virtual void OnEditBoxMouseDown(MouseEventArgs args)
    {
    }
    
    /// <summary>
    /// A single left click with nothing selected (odd click count) selects the whole field under
    /// the caret; double clicks and drag selections are left as they are.
    /// </summary>
    protected virtual void OnEditBoxMouseUp(MouseEventArgs args)
    {
      if(0 == myEditBox.SelectionLength)
      {
        if(MouseButtons.Left == args.Button)
        {
          if(1 == (args.Clicks % 2))
          {
            this.SelectField();
          }
        }
      }
    }
    
    protected override void OnTextBoxTextChanged(object source, EventArgs args)
    {
      // Only the first change after a refresh marks the text dirty, and writes made while
      // UpdateEditText holds the lock are ignored.
      if(myTextIsDirty) return;
      if(myIgnoreTextDirty.Locked) return;
      
      this.myTextIsDirty = true;
    }
    
    protected bool myControlKeyIsDown = false;
    
    protected override void OnTextBoxKeyDown(object source, KeyEventArgs args)
    {
      // Remembered for OnTextBoxKeyPress, which passes every character through while Control is
      // held.
      myControlKeyIsDown = args.Control;
      
      switch(args.KeyCode)
      {
        case Keys.Return:
          this.ValidateEditText();
          this.SelectAll();
          args.Handled = true;
          break;
          
        case Keys.Right:
          {
            // The target field is read before validating, because ValidateEditText can rewrite the
            // text.
            TimecodeField tcf = this.NextField;
            this.ValidateEditText();
            this.SelectField(tcf);
            args.Handled = true;
          }
          break;
          
        case Keys.Left:
          {
            TimecodeField tcf = this.PrevField;
            this.ValidateEditText();
            this.SelectField(tcf);
            args.Handled = true;
          }
          break;
          
        case Keys.Escape:
          // Escape discards typing by rewriting the text from myValue, which also clears the dirty
          // flag.
          this.RefreshText();
          this.SelectAll();
          args.Handled = true;
          break;
          
        case Keys.Home:
          this.ValidateEditText();
          this.SelectField(TimecodeField.Hrs);
          args.Handled = true;
          break;
          
        case Keys.End:
          this.ValidateEditText();
          this.SelectField(TimecodeField.Frm);
          args.Handled = true;
          break;
          
        default:
          base.OnTextBoxKeyDown (source,args);
          break;
      }
    }
    
    protected override void OnTextBoxKeyPress(object source, KeyPressEventArgs args)
    {
      if(myControlKeyIsDown)
      {
        base.OnTextBoxKeyPress (source,args);
        return;
      }

      // Digits, the separators : ; and ., the signs, backspace, delete and tab reach the base
      // handler; any other character is marked handled and dropped.
      switch(args.KeyChar)
      {
        case '\b':
        case '+':
        case '-':
        case '.':
        case '0':
        case '1':
        case '2':
        case '3':
        case '4':
        case '5':
        case '6':
        case '7':
        case '8':
        case '9':
        case ':':
        case ';':
        case '\u007F':
          base.OnTextBoxKeyPress (source,args);
          break;

        case '\t':
          base.OnTextBoxKeyPress (source,args);
          break;
        
        default:
          args.Handled = true;
          break;
      }
    }
    
    protected override void OnControlAdded(ControlEventArgs args)
    {
      // Any TextBox child that is added becomes EditBox, replacing an earlier one, and removing
      // any TextBox child detaches it.
      if(args.Control is TextBox)
      {
        EditBox = args.Control as TextBox;
      }
      
      base.OnControlAdded(args);
    }
    
    protected override void OnControlRemoved(ControlEventArgs args)
    {
      base.OnControlRemoved(args);
      
      if(args.Control is TextBox)
      {
        EditBox = null;
      }
    }

    /// <summary>
    /// The body is empty, so messages passed here, including parse exceptions, have no effect.
    /// </summary>
    protected void DPF(string fmt,params object[] objects)
    {
    }
  }
}
