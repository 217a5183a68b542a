namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
    // Mask kinds that MaskDefinition.Create makes and lists for XML; nothing sets or reads any of
    // their settings, so they hold none and leave the image as it is.

    public class BarMask : MaskDefinition
    {
    }

    public class WipeMask : MaskDefinition
    {
    }
}
