/*
 * Serializable dialog settings with defaults of a 1024 by 720 size and the "\Media" tab path.
 */
using System;

namespace CalsaVel.Vegas.MediaProperties
{
    [Serializable]
    public class MediaPropertiesSettings
    {
        public int DialogWidth { get; set; } = 1024;

        public int DialogHeight { get; set; } = 720;
        
        public string SelectedTab { get; set; } = @"\Media";
    }
}
