namespace CalsaVel.Capture
{
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

/**
 * This file defines classes that help Windows Forms programmers lay things
 * out in a window.
 *
 * LayoutManager is a base class that declares some useful methods.
 *
 * VerticalPacker arranges a series of controls in a vertical line.
 *
 * HorizontalPacker arranges a series of controls in a horizontal line,
 * squashing the parent if necessary to maintain appropriate separation
 * between the controls.
 *
 * CenteredPacker places a single child in the center of the parent's
 * client area.  If the parent grows or shrinks in size, it automatically
 * moves the child to maintain it in the center.  This is useful for
 * displaying dialogs more nicely.
 */

public class LayoutManager {
  //
  //=== Attributes ============================================================
  //

  protected Control myParent;
  protected ArrayList myKids = new ArrayList();

  public int LeftMargin;
  public int RightMargin;
  public int TopMargin;
  public int BottomMargin;
  public int PadX;
  public int PadY;
  public AnchorStyles SeparatorAnchorStyles;


  //
  //=== Constructors ==========================================================
  //

  /**
   * Construct a LayoutManager, but do not specify a parent to lay out in.
   * If this form of constructor is used, you must set the 'myParent'
   * attribute in any derived class constructors before Pack()ing any child.
   */
  public LayoutManager()
  {
    // Nothing to do
  }

  /**
   * Constructor that initializes the parent and creates a LayoutManager
   * for that form.
   */
  public LayoutManager(Control parent)
  {
    // Every Pack adds to this control's Controls collection, so it must be set before packing.
    myParent = parent;
  }


  //
  //=== Properties and Property Initializers ==================================
  //

  public int MarginX { set { LeftMargin = value; RightMargin = value; } }
  public int MarginY { set { TopMargin = value; BottomMargin = value; } }
  public int Margin  { set { LeftMargin = value;
                             RightMargin = value;
                             TopMargin = value;
                             BottomMargin = value; } }
  public int Pad { set { PadX = value; PadY = value; } }


  //
  //=== Methods ===============================================================
  //

  /**
   * Add a control to layout.
   */
  public virtual void Pack(Control control)
  {
    myParent.Controls.Add(control);
    myKids.Add(control);

    // Separators go between consecutive kids only, never before the first. The anchor style also
    // acts as the switch that turns them on.
    if (SeparatorAnchorStyles != AnchorStyles.None) {
      int kidCount = myKids.Count;
      if (2 <= kidCount) {
        GroupBox separator = new GroupBox();
        // A disabled group box cannot take focus or tab stops.
        separator.Enabled = false;   // Don't steal focus
        separator.Anchor = SeparatorAnchorStyles;
        // The separator is added to the parent's controls but not to myKids, so LastKid and the
        // spacing rules skip it.
        AddSeparator((Control)myKids[kidCount-2],
                     control,
                     separator);
      }
    }
  }

  /**
   * Add one or more controls to layout.
   */
  public virtual void Pack(params Control[] controls)
  {
    foreach (Control control in controls) {
      Pack(control);
    }
  }

  /**
   * Insert a separator.  The derived LayoutManager classes define how
   * this is actually done -- a horizontal line for VerticalPacker or
   * a vertical line for HorizontalPacker, for example.  (This will not
   * do anything unless SeparatorAnchorStyles is set.)
   */
  protected virtual void AddSeparator(Control child1,
                                      Control child2,
                                      Control separator)
  {
  }

  /**
   * True if this LayoutManger has any kids.
   */
  protected bool HasKids { get { return 0 < myKids.Count; } }

  /**
   * LastKid attribute
   */
  protected Control LastKid { get { return (Control)myKids[myKids.Count-1]; } }

  /**
   * Returns the maximum width of the controls in the array.
   */
  protected int MaxWidth(Control[] controls)
  {
    // An empty array gives 0. A null array throws, unlike TotalWidth.
    int maxwidth = 0;

    foreach (Control control in controls) {
      if (maxwidth < control.Width) {
        maxwidth = control.Width;
      }
    }

    return maxwidth;
  }

  /**
   * Returns the maximum height of the controls in the array.
   */
  protected int MaxHeight(Control[] controls)
  {
    int maxheight = 0;

    foreach (Control control in controls) {
      if (maxheight < control.Height) {
        maxheight = control.Height;
      }
    }

    return maxheight;
  }

  /**
   * Returns the total width of the controls, plus the amount of space
   * being added by the PadX.
   */
  protected int TotalWidth(Control[] controls)
  {
    if (controls == null) {
      return 0;
    }

    int count = controls.Length;
    int total;

    if (count == 0) {
      return 0;
    }
    else {
      // The gaps count only between controls, so n controls add n-1 pads. Example: widths 75 and
      // 75 with PadX 4 give 154.
      total = (count - 1) * PadX;

      foreach (Control control in controls) {
        total += control.Width;
      }

      return total;
    }
  }

  /**
   * Returns the total height of the controls, plus the amount of space
   * being added by the PadY.
   */
  protected int TotalHeight(Control[] controls)
  {
    if (controls == null) {
      return 0;
    }

    int count = controls.Length;
    int total;

    if (count == 0) {
      return 0;
    }
    else {
      total = (count - 1) * PadY;

      foreach (Control control in controls) {
        total += control.Height;
      }

      return total;
    }
  }
}


/**
 * VerticalPacker arranges a series of controls in a vertical line.
 * Yup, that's all.
 */
public class VerticalPacker : LayoutManager {
    //
    //=== Constructors ==========================================================
    //

    /**
     * Constructor that initializes the parent and creates a LayoutManager
     * for that form.
     */
    public VerticalPacker(Control parent)
        : base(parent)
    {
        // Nothing to do
    }


    //
    //=== Attributes ============================================================
    //

    public HorizontalAlignment Alignment = HorizontalAlignment.Center;
    public bool FillWidth;
    public bool FillHeight;

    //
    //=== Methods ===============================================================
    //

    /**
     * Adds the control to be managed by the VerticalPacker, positioning
     * it below any previously packed controls.
     */
    public override void Pack(Control control)
    {
        Rectangle pb = myParent.ClientRectangle;
        int x, y, width, height;

        if (FillWidth) {
        width = pb.Width - (LeftMargin + RightMargin);
        }
        else {
        width = control.Width;
        }

        if (HasKids) {
        y = LastKid.Bottom + PadY;
        }
        else {
        y = TopMargin;
        }

        // FillHeight stretches this control down to the bottom margin, so any control packed after
        // it starts below the client area.
        if (FillHeight) {
            height = pb.Bottom - BottomMargin - y;
        }
        else {
            height = control.Height;
        }

        switch (Alignment) {
        case HorizontalAlignment.Left:
            x = pb.Left + LeftMargin;
            break;
        case HorizontalAlignment.Right:
            x = pb.Right - RightMargin - width;
            break;
        default:
        case HorizontalAlignment.Center:
            // Centring works within the space between the margins. Integer halving can shift odd
            // sizes left by one pixel.
            int usablespace = pb.Right - RightMargin - (pb.Left + LeftMargin);
            x = pb.Left + LeftMargin + usablespace / 2 - width / 2;
            break;
        }

        control.Location = new Point(x, y);
        control.Size = new Size(width, height);
        base.Pack(control);
    }

    /**
     * Adds a separator to the specified child pair, after placing the
     * separator properly.
     */
    protected override void AddSeparator(Control child1,
                                         Control child2,
                                         Control separator)
    {
    Size psize;
    int x, y;

    psize = myParent.ClientSize;
    psize.Width -= 4;
    psize.Height = 2;
    separator.Size = psize;

    x = 2;
    // A 2-pixel line, inset 2 pixels on each side, centred in the PadY gap below child1.
    y = child1.Bottom + PadY / 2 - 1;
    separator.Location = new Point(x, y);

    myParent.Controls.Add(separator);
    }
}


/**
 * Places components horizontally next to each other.
 */
public class HorizontalPacker : LayoutManager {
    //
    //=== Constructors ==========================================================
    //

    /**
     * Constructor that gets a LayoutManager based on the specified control.
     */
    public HorizontalPacker(Control parent)
        : base(parent)
    {
        // Nothing special to do
    }


    //
    //=== Methods ===============================================================
    //

    /**
     * Adds the control, positioning it to the right of any previously
     * packed controls.  Resizes the parent if necessary to prevent overlaps
     * of controls.
     */
    public override void Pack(Control control)
    {
        Rectangle pb = myParent.ClientRectangle;
        int width = control.Width;
        int height = control.Height;

        // The first control starts PadX from the left and ignores LeftMargin. Later ones start
        // PadX after the previous control's right edge.
        int x = PadX;   // The default is to left-justify
        int y;

        if (HasKids) {
            Control lastkid = LastKid;
            x = (lastkid.Right + PadX);
        }

        // If the control would pass the right edge, the client area is widened to fit it plus a
        // trailing PadX. pb is re-read so the centring below uses the new size.
        if (x + width > pb.Width) {
            Size psize = myParent.ClientSize;
            psize.Width = x + width + PadX;
            myParent.ClientSize = psize;
            pb = myParent.ClientRectangle;
        }

        // Vertically center the child in the parent
        y = pb.Top + pb.Height/2 - height/2;

        // If the control is too tall to centre with PadY clearance, the client height is set to
        // the control's height plus 2*PadY. This can shrink a parent sized for an earlier, taller
        // control, and pb is not re-read here.
        if (y < pb.Top + PadY) {
            Size psize = myParent.ClientSize;
            psize.Height = height + 2 * PadY;
            myParent.ClientSize = psize;
            y = pb.Top + PadY;
        }

        control.Location = new Point(x, y);
        base.Pack(control);
    }

    /**
     * Adds a separator to the specified child pair, after placing the
     * separator properly.
     */
    protected override void AddSeparator(Control child1,
                                         Control child2,
                                         Control separator)
    {
        Size psize;
        int x, y;

        psize = myParent.ClientSize;
        psize.Width = 2;
        psize.Height -= 4;
        separator.Size = psize;

        // The separator is 2 pixels wide, centred in the PadX gap and 2 pixels in from the top. It
        // is sized to the client height at the time, so a parent grown later is not followed.
        x = child1.Right + PadX/2 - 1;
        y = 2;
        separator.Location = new Point(x, y);

        myParent.Controls.Add(separator);
    }
}


/**
 * Places components in a grid with a specified number of columns (and an
 * infinite number of rows).
 */
public class GridPacker : LayoutManager
{
    //
    //=== Constructors ==========================================================
    //

    public GridPacker(Control parent)
        : base(parent)
    { }


    //
    //=== Attributes ============================================================
    //

    private int[] myColWidths;
    private int myCurrentRow;
    private int myCurrentCol;
    private int myCurrentRowHeight;

    // A table to keep track of and enforce consistancy in the row
    // heights across the entire table.
    private ArrayList myRowHeights = new ArrayList();


    //
    //=== Properties ============================================================
    //

    public bool FillWidth = true;
    public bool FillHeight = true;
    public int RowHeight = -1;


    //
    //=== Methods ===============================================================
    //

    public void SetColWidths(params int[] value)
    {
        // Column widths may only change at the start of a row, because CurrentLeft and
        // CurrentWidth index into them for the row in progress.
        if (myCurrentCol != 0) {
            throw new ArgumentException();
        }
        // The caller's array is stored and the wildcard entry is written into it, so the caller
        // sees the change.
        myColWidths = value;

        // verify consistancy
        Size size = myParent.ClientSize;
        int wildcardindex = -1;
        int requiredArea = LeftMargin + RightMargin;
        for (int i = 0; i < myColWidths.Length; i++) {
            int width = myColWidths[i];
            requiredArea += width;
            // A zero width marks the one wildcard column that takes the leftover width. A second
            // zero throws.
            if (width == 0) {
                if (0 <= wildcardindex) {
                    throw new ArgumentException();
                }
                wildcardindex = i;
            }
        }
        // Example: margins 6+6, widths {80, 0, 60}, PadX 4 give 12 + 140 + 8 = 160. A client width
        // of 300 leaves 140 for the wildcard.
        requiredArea += PadX * (myColWidths.Length - 1);

        //
        // Can't set column widths as preferred
        //
        if (requiredArea > size.Width) {
            // When the fixed columns do not fit, the widths are kept as given and any wildcard
            // stays 0 wide.
            return;
        }

        //
        // Give the wildcard column whatever width remains of the client
        // width.
        //
        if (0 <= wildcardindex) {
            int wildwidth = size.Width - requiredArea;
            myColWidths[wildcardindex] = wildwidth;
        }
    }

    private int CurrentLeft()
    {
        int currentLeft = LeftMargin;
        for (int i = 0; i < myCurrentCol; i++) {
            currentLeft += myColWidths[i];
            currentLeft += PadX;
        }
        return currentLeft;
    }

    private int CurrentTop()
    {
        int currentTop = TopMargin;
        foreach(int rowHeight in myRowHeights) {
            currentTop += rowHeight;
            currentTop += PadY;
        }
        return currentTop;
    }

    /// <summary>
    /// Spanning n columns also covers the n-1 gaps between them. Example: widths 80 and 140 with
    /// PadX 4 give 224.
    /// </summary>
    private int CurrentWidth(Control control, int colspan)
    {
        int last = myCurrentCol + colspan;
        int colwidth = (colspan - 1) * PadX;   // Add in spanned separators

        for (int i = myCurrentCol; i < last; i++) {
            colwidth += myColWidths[i];
        }

        return colwidth;
    }

    private int CurrentHeight(Control control)
    {
        // A negative RowHeight (the default -1) means each control keeps its own height; zero or
        // more forces that height on every cell.
        if (0 > RowHeight) {
            return control.Height;
        }
        else {
            return RowHeight;
        }
    }

    /**
     * Adds the control to the grid, positioning it to the right of any
     * previously packed controls.  Resizes the grid's parent if necessary to
     * prevent overlaps of controls.
     */
    public override void Pack(Control control)
    {
        Pack(control, 1, FillWidth, FillHeight, ContentAlignment.TopLeft);
    }

    /**
     * Adds the control to the grid, positioning it to the right of any
     * previously packed controls, and in such a way that it spans the
     * number of columns specified by the 'colspan' parameter.
     *
     * Resizes the grid's parent if necessary to prevent overlaps of
     * controls.
     */
    public void Pack(Control control, int colspan)
    {
        Pack(control, colspan, FillWidth, FillHeight, ContentAlignment.TopLeft);
    }

    public void Pack(Control control, int colspan,
                     bool fillWidth, bool fillHeight)
    {
        Pack(control, colspan, fillWidth, fillHeight, ContentAlignment.TopLeft);
    }

    /// <summary>
    /// Rejects a colspan that would run past the last column; SetColWidths must have been called
    /// first, or myColWidths is null.
    /// </summary>
    public void Pack(Control control, int colspan,
                     bool fillWidth, bool fillHeight,
                     ContentAlignment alignment)
    {
        int last = myCurrentCol + colspan;

        if (last > myColWidths.Length) {
            throw new ArgumentException();
        }

        Rectangle cellrect = new Rectangle(CurrentLeft(),
                               CurrentTop(),
                               CurrentWidth(control, colspan),
                               CurrentHeight(control));

        // With both fills on, the control takes the whole cell. Otherwise each axis not filled
        // keeps the control's own size, and the alignment places it inside the cell.
        if (!fillWidth || !fillHeight) {
            int x, y, width, height;

            if (fillWidth) {
                width = cellrect.Width;
            } else {
                width = control.Width;
            }

            if (fillHeight) {
                height = cellrect.Height;
            } else {
                height = control.Height;
            }

            switch(alignment) {
            case ContentAlignment.TopLeft:
            case ContentAlignment.MiddleLeft:
            case ContentAlignment.BottomLeft:
                x = cellrect.Left;
                break;
            case ContentAlignment.TopRight:
            case ContentAlignment.MiddleRight:
            case ContentAlignment.BottomRight:
                // Right alignment leaves the spare width on the left. A control wider than the
                // cell gives a negative offset and sticks out on the left.
                x = cellrect.Left + (cellrect.Width - width);
                break;
            default:
                x = cellrect.Left + (cellrect.Width - width)/2;
                break;
            }

            switch(alignment) {
            case ContentAlignment.TopLeft:
            case ContentAlignment.TopCenter:
            case ContentAlignment.TopRight:
                y = cellrect.Top;
                break;
            case ContentAlignment.BottomLeft:
            case ContentAlignment.BottomCenter:
            case ContentAlignment.BottomRight:
                y = cellrect.Top + (cellrect.Height - height);
                break;
            default:
                y = cellrect.Top + (cellrect.Height - height)/2;
                break;
            }
            cellrect = new Rectangle(x, y, width, height);
        }

        //
        // Update grid layout statistics if required
        //
        if (cellrect.Height > myCurrentRowHeight) {
            myCurrentRowHeight = cellrect.Height;
        }

        control.Bounds = cellrect;

        //
        // Update the column number and row number
        //
        if (last == myColWidths.Length) {
            myCurrentCol = 0;
            myCurrentRow++;

            myRowHeights.Add(myCurrentRowHeight);
            myCurrentRowHeight = 0;
        } else {
            myCurrentCol = last;
        }

        base.Pack(control);
    }
}


/**
 * CenteredPacker handles a *single* child.  It positions the child in
 * the center of the parent client area, and adjusts its position whenever
 * the parent window resizes to keep the child centered.
 */
public class CenteredPacker : LayoutManager {
    //
    //=== Constructors ==========================================================
    //

    public CenteredPacker(Control parent)
        : base(parent)
    { }


    //
    //=== Methods ===============================================================
    //

    /**
     * Adds the control -- which must be the very first one -- and positions
     * it in the center of its parent's client area.
     */
    public override void Pack(Control control)
    {
        // Only one child is allowed. A second Pack throws before any handlers are attached.
        if (myKids.Count != 0) {
            throw new ArgumentException();
        }

        // Centred before the base call adds it to myKids, because the no-argument UpdateLayout
        // needs a kid to act on.
        UpdateLayout(control);

        //
        // Register handlers to keep the plug centered
        //
        myParent.SizeChanged +=new EventHandler(HandleParentSizeChanged);
        control.SizeChanged += new EventHandler(HandleChildSizeChanged);

        base.Pack(control);
    }

    /**
     * Handles the resize events that this object registers with its parent
     * form  (via Pack(child)).
     */
    public void HandleParentSizeChanged(Object sender, EventArgs args)
    {
        UpdateLayout();
    }

    /**
     * Handles the resize events that this object registers with the child
     * form, if there is one  (via Pack(child)).  Just calls UpdateLayout().
     */
    public void HandleChildSizeChanged(Object sender, EventArgs args)
    {
        UpdateLayout();
    }

    /**
     * Centers the last (and presumably only) kid packed.
     */
    protected void UpdateLayout()
    {
        if (HasKids) {
            UpdateLayout(LastKid);
        }
    }

    /**
     * Centers the specified child.  Adds appropriate margins so that it
     * fits within the form.
     */
    protected void UpdateLayout(Control control)
    {
        // Centres within the client area less the margins. A child larger than that area gets a
        // negative offset.
        Rectangle area = myParent.ClientRectangle;
        area.X += LeftMargin;
        area.Y += TopMargin;
        area.Width -= LeftMargin + RightMargin;
        area.Height -= TopMargin + BottomMargin;

        control.Location = new Point(area.Left + area.Width/2 - control.Width/2,
                                     area.Top + area.Height/2 - control.Height/2);
    }
}


/**
 * DialogButtonPacker places a series of components across the bottom of a
 * window.  This is useful for implementing standard dialogs, but is
 * pretty specialized.
 */
public class DialogButtonPacker : LayoutManager {
    //
    //=== Constructors ==========================================================
    //

    public DialogButtonPacker(Control parent)
        : base(parent)
    {
        // Defaults for dialog buttons: 6 on every margin and 4 between buttons. PadY keeps its
        // zero default.
        Margin = 6;
        PadX = 4;
    }


    //
    //=== Methods ===============================================================
    //

    public override void Pack(params Control[] buttons)
    {
        // Lays the whole group out as one block: the left edge is the right margin minus the total
        // width, so the last button ends RightMargin from the edge. Example: client width 300,
        // RightMargin 6, two 75-wide buttons with PadX 4 give x = 300 - 6 - 154 = 140.
        Rectangle currentpb = myParent.ClientRectangle;
        int x, y;

        x = currentpb.Right;
        x -= RightMargin;
        x -= TotalWidth(buttons);

        // The block is bottom-aligned on the tallest button; shorter buttons share the same top,
        // so their bottoms sit higher.
        y = currentpb.Bottom;
        y -= BottomMargin;
        y -= MaxHeight(buttons);

        foreach (Control button in buttons) {
            button.Location = new Point(x, y);
            x += button.Width + PadX;
            // The base call adds the button to the parent and to myKids after it has been placed.
            base.Pack(button);
        }
    }

    public override void Pack(Control button)
    {
        // Wraps the single button in an array so it goes through the array overload, which places
        // it flush with the bottom-right margin.
        Pack(new Control[] {button});
    }
}


/**
* This class is a layer over the .Net ResourceManager api. In addition to the functionality
* offered by the ResourceManager it also provides a method to specify a CultureInfo object
* to be used in looking up resources. The method is SetLCID(int lcidNew). The lcidNew needs
* to be of a valid culture culture LCID.
*
* To provide localization capability place the satellite dll in the directory indicated
* by the culture name.
*/
public class RC
{
  #region Methods

  /// <summary>
  /// Sets the lcid.
  /// Doesn't do any locale checking and it is a simple implemetation.
  /// </summary>
  /// <param name="lcid">The lcid.</param>
  public static void SetLCID(int lcid)
  {
    // Affects every later lookup in the process, because the culture is static. An invalid or
    // unsupported lcid throws from CultureInfo.
    theCultureInfo = new System.Globalization.CultureInfo(lcid);
  }
  public static object Load(string rezName)
  {
    // Returns null when no object has that name.
    object result = theResourceManager.GetObject(rezName,
      theCultureInfo);
    return result;
  }
  public static string LRZ(string rezName)
  {
    string result = theResourceManager.GetString(rezName,
      theCultureInfo);

    // A missing resource returns its key, so untranslated text shows the key instead of null.
    if (result == null) return rezName;

    return result;
  }
  #endregion Methods

  #region Static Data Members

  /// <summary>
  /// Resources come from the base name "CalsaVel.Capture" in this assembly, or its satellite
  /// assemblies for the chosen culture.
  /// </summary>
  protected static System.Resources.ResourceManager theResourceManager =
    new System.Resources.ResourceManager("CalsaVel.Capture", System.Reflection.Assembly.GetExecutingAssembly());

  /// <summary>
  /// Taken once, when the class is initialised. Later changes to CurrentUICulture are not seen
  /// unless SetLCID is called.
  /// </summary>
  protected static System.Globalization.CultureInfo theCultureInfo =
    System.Globalization.CultureInfo.CurrentUICulture;

  #endregion Static Data Members
}


} // namespace CalsaVel.Capture
