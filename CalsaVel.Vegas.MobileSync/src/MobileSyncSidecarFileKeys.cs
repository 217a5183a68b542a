/*
 * Supplies fixed key strings, each through a static getter that returns a literal, so every caller
 * shares one set of names that cannot be reassigned.
 */
using System;

namespace CalsaVel.Vegas.MobileSync


{
    internal class MobileSyncSidecarFileKeys
    {
        public static String FileUniqueId { get { return "FileUniqueId"; } }
        public static String MobileSyncClip { get { return "MobileSyncClip"; } }
        public static String EntireProject { get { return "EntireProject"; } }
        public static String StartFrame { get { return "StartFrame"; } }
        public static String EndFrame { get { return "EndFrame"; } }
        public static String StartNanos { get { return "StartNanos"; } }
        public static String EndNanos { get { return "EndNanos"; } }
        public static String StartTimecodeString { get { return "StartTimecodeString"; } }
        public static String EndTimecodeString { get { return "EndTimecodeString"; } }
        public static String ParentProjectPath { get { return "ParentProjectPath"; } }
        public static String ThumbnailFilename { get { return "ThumbnailFilename"; } }
        public static String VideoFilename { get { return "VideoFilename"; } }
        public static String ProjectLastModifiedDateTime { get { return "ProjectLastModifiedDateTime"; } }
        public static String VideoFileLastModifiedDateTime { get { return "VideoFileLastModifiedDateTime"; } }
        /// <summary>
        /// These four values are lowercase and differ from their property names, while each key
        /// above returns exactly its own property name; editing any value changes the text that
        /// every caller gets.
        /// </summary>
        public static String MarkerList { get { return "markerList"; } }
        public static String Marker { get { return "marker"; } }
        public static String OffsetAttribute { get { return "offset"; } }
        public static String TextAttribute { get { return "text"; } }
    }
}
