using System.Windows;
using System.Windows.Media.TextFormatting;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary.MetaText
{
  // This is a minimal implementation of the TextParagraphProperties.  Obviously, 
  // if your formatting requires text markers, you will want to implement this class
  // and return the text marker properties for the NativeFormatter.

  public class MetaTextParagraphProperties : TextParagraphProperties
  {
    #region ctor
    /// <summary>
    /// Holds a fixed set of paragraph settings for the text formatter; nothing is validated or
    /// changed after construction, so a caller that needs different settings builds a new instance.
    /// </summary>
    public MetaTextParagraphProperties(TextRunProperties defaultProperties, TextAlignment alignment,
      bool firstLine, FlowDirection direction, double indent, double lineHeight, TextWrapping wrapping)
    {
      // Stored as given; a null here reaches the formatter, which reads the default run style from
      // this property.
      this.defaultProperties = defaultProperties;
      this.alignment = alignment;
      this.firstLine = firstLine;
      this.direction = direction;
      this.indent = indent;
      // In WPF a value of zero or NaN lets the formatter derive the height from the font.
      this.lineHeight = lineHeight;
      this.wrapping = wrapping;
    }
    #endregion

    #region Other overrides
    /// <summary>
    ///  Default TextRunProperties
    /// </summary>
    public override TextRunProperties DefaultTextRunProperties { get { return defaultProperties; } }
    /// <summary>
    /// Tells the formatter whether the line being formatted starts the paragraph, which is where
    /// Indent applies.
    /// </summary>
    public override bool FirstLineInParagraph { get { return firstLine; } }
    /// <summary>
    ///  Reading Direction
    /// </summary>
    public override FlowDirection FlowDirection { get { return direction; } }
    /// <summary>
    ///  The amount of line indentation
    /// </summary>
    public override double Indent { get { return indent; } }
    /// <summary>
    ///  Line Height
    /// </summary>
    public override double LineHeight { get { return lineHeight; } }
    /// <summary>
    ///  TextAlignment
    /// </summary>
    public override TextAlignment TextAlignment { get { return alignment; } }    
    #endregion

    #region Text marker and wrapping overrides
    // used for list bullets etc; not used here
    public override TextMarkerProperties TextMarkerProperties { get { return null; } }
    /// <summary>
    /// Passed through unchanged; the formatter decides where lines break, this only selects the
    /// wrapping mode.
    /// </summary>
    public override TextWrapping TextWrapping { get { return wrapping; } }
    #endregion

    #region Private member variables

    private TextRunProperties defaultProperties;
    private TextAlignment alignment;
    private bool firstLine;
    private FlowDirection direction;
    private double indent;
    private double lineHeight;
    private TextWrapping wrapping;

    #endregion
  }
} 
