/*
 * Holds the single shared settings object and leaves file access to subscribers: Load and Save
 * only raise their events, and Reset swaps in defaults.
 */
using System;

namespace CalsaVel.Vegas.MediaProperties
{
    public static class Persistence
    {
        public static MediaPropertiesSettings Settings { get; set; } = new MediaPropertiesSettings();
        public static event Action LoadTriggered;
        public static event Action SaveTriggered;

        public static void Load()
        {
            LoadTriggered?.Invoke();
        }

        public static void Save()
        {
            SaveTriggered?.Invoke();
        }

        public static void Reset()
        {
            Settings = new MediaPropertiesSettings();
        }
    }
}
