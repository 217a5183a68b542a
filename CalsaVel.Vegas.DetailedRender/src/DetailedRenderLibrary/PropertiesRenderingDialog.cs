namespace CalsaVel.Vegas.DetailedRenderLibrary
{
    /// <summary>
    /// Flags that record which sections of the render dialog are expanded and which actions the
    /// user has taken.
    /// </summary>
    public class PropertiesRenderingDialog
    {
        //  EstimatedProperties Extended params
        public bool isEstimatedPropertiesExtended { get; set; }

        //  Performance Properties Extended params
        public bool isPerformanceExtended { get; set; }

        //  Options Properties Extended params
        public bool isOptionsExtended { get; set; }

        public bool isOpenFileClicked { get; set; }

        public bool isCloseDialogClicked { get; set; }
    }
}
