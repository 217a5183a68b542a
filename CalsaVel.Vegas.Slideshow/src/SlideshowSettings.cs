/*
 * Saves the slideshow settings as an XML defaults file and reads them back, falling back to
 * built-in values when no file is given or found. The writer emits one element per setting under a
 * settings root, with the effect's name and flags nested in an effects element. XmlHelpers turns
 * each value into text by its type: timecodes as nanoseconds and the length setting as an integer.
 * The reader matches elements by name, so order does not matter and unknown elements are passed
 * over. Values that fail to parse become zero or false, except the length setting, which keeps its
 * prior value.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace CalsaVel.Vegas.Slideshow
{
    /// <summary>
    /// Element names shared by the writer and the reader below; renaming one stops existing
    /// defaults files from restoring that value.
    /// </summary>
    static class XmlElementNames
    {
        internal static string SETTINGS = "settings";
        internal static string EFFECT = "effects";
        internal static string EFFECT_NAME = "effectName";
        internal static string EFFECT_TRANSITIONS = "hasTransitions";
        internal static string EFFECT_PAN = "hasPan";
        internal static string EFFECT_ZOOM = "hasZoom";
        internal static string START_AT_CURSOR = "startAtCursor";
        internal static string START_AT_POSITION = "startAtPosition";
        internal static string LENGTH_SETTING = "lengthSetting";
        internal static string TOTAL_SLIDESHOW_LENGTH = "totalSlideshowLength";
        internal static string SECS_PER_SLIDE = "secsPerSlide";
        internal static string SECS_OF_OVERLAP = "secsOfOverlap";
    }

    static class DefaultSettings
    {
        private const String INDENT_CHARS = "    ";

        /// <summary>
        /// With no path, this always gives the built-in defaults.
        /// </summary>
        internal static SlideshowSettings GetDefaults(Project project)
        {
            return GetDefaults(project, null);
        }

        internal static SlideshowSettings GetDefaults(Project project, String path)
        {
            SlideshowSettings defaultSettings;
            // A null or missing path gives the built-in values. An existing file is read, and any
            // setting it lacks keeps what the SlideshowSettings constructor gave.
            if (path != null && File.Exists(path))
            {
                defaultSettings = ReadSettingsFromXML(project, path);
            }
            else
            {
                defaultSettings = GetHardcodedDefaultSettings(project);
            }
            
            return defaultSettings;
        }

        /// <summary>
        /// Creates or overwrites the file at path. Each value goes through WriteElementValue with
        /// its runtime type, which WriteValue must recognise; an unrecognised type is written as an
        /// empty element.
        /// </summary>
        internal static void SaveAsNewDefaults(String path, SlideshowSettings settings)
        {
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            ws.IndentChars = INDENT_CHARS;
            using (XmlWriter writer = XmlWriter.Create(path, ws))
            {
                writer.WriteStartElement(XmlElementNames.SETTINGS);
                XmlHelpers.WriteElementValue(writer, XmlElementNames.START_AT_CURSOR, settings.StartAtCursor, settings.StartAtCursor.GetType());
                XmlHelpers.WriteElementValue(writer, XmlElementNames.START_AT_POSITION, settings.SlideshowStartTimecode, settings.SlideshowStartTimecode.GetType());
                XmlHelpers.WriteElementValue(writer, XmlElementNames.LENGTH_SETTING, settings.LengthSetting, settings.LengthSetting.GetType());
                XmlHelpers.WriteElementValue(writer, XmlElementNames.SECS_PER_SLIDE, settings.SecsPerSlide, settings.SecsPerSlide.GetType());
                XmlHelpers.WriteElementValue(writer, XmlElementNames.TOTAL_SLIDESHOW_LENGTH, settings.TotalSlideshowLength, settings.TotalSlideshowLength.GetType());

                // The effect set is nested as its name in plain text plus three flags. On reading,
                // only the name, pan and zoom are restored, since HasTransitions is computed and
                // has no setter.
                writer.WriteStartElement(XmlElementNames.EFFECT);
                writer.WriteElementString(XmlElementNames.EFFECT_NAME, settings.Effects.Name);
                XmlHelpers.WriteElementValue(writer, XmlElementNames.EFFECT_TRANSITIONS, settings.Effects.HasTransitions, settings.Effects.HasTransitions.GetType());
                XmlHelpers.WriteElementValue(writer, XmlElementNames.EFFECT_PAN, settings.Effects.HasPan, settings.Effects.HasPan.GetType());
                XmlHelpers.WriteElementValue(writer, XmlElementNames.EFFECT_ZOOM, settings.Effects.HasZoom, settings.Effects.HasPan.GetType());
                writer.WriteEndElement();

                // SecsOfOverlap is written after the effects element; this position is harmless
                // because the reader matches elements by name.
                XmlHelpers.WriteElementValue(writer, XmlElementNames.SECS_OF_OVERLAP, settings.SecsOfOverlap, settings.SecsOfOverlap.GetType());

                writer.WriteEndElement();
                writer.Flush();
            }
        }

        /// <summary>
        /// The effect set is named by the localized "Random" key, which matches the last built-in
        /// set ReadFromXml offers when the transitions file is missing. Sets compare equal by name,
        /// so the two match. Start is 0 s and total length is 60 s, both converted to project
        /// timecodes.
        /// </summary>
        private static SlideshowSettings GetHardcodedDefaultSettings(Project project)
        {
            SlideshowSettings defaultSettings = new SlideshowSettings(project);

            defaultSettings.Effects = new SlideshowTransitionSet(SlideshowModule.LRZ("Random"), false, false);
            defaultSettings.StartAtCursor = true;
            defaultSettings.SlideshowStartTimecode = ProjectTimecode.FromSeconds(project, 0.0);
            defaultSettings.LengthSetting = SlideshowConstants.DEFAULT_LENGTH_SETTING;
            defaultSettings.TotalSlideshowLength = ProjectTimecode.FromSeconds(project, 60.0);
            defaultSettings.SecsPerSlide = 3.0;
            defaultSettings.SecsOfOverlap = 1.0;

            return defaultSettings;
        }

        private static SlideshowSettings ReadSettingsFromXML(Project project, String path)
        {
            SlideshowSettings actualSettings = new SlideshowSettings(project);

            // Unlike GetDefaults, this throws FileNotFoundException for a missing file instead of
            // returning defaults.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(String.Format("File not found ({0})", path));
            }

            using (FileStream fs = File.OpenRead(path))
            {
                XmlReaderSettings rs = new XmlReaderSettings();
                rs.IgnoreComments = true;
                rs.IgnoreWhitespace = true;
                using (XmlReader reader = XmlReader.Create(fs, rs))
                {
                    // MoveToContent lands on the root settings element, and the loop's first Read
                    // steps into its children; elements at any depth are matched by name.
                    reader.MoveToContent();
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                
                                // The root needs no handling; its children are met as the loop
                                // continues.
                                if (reader.Name == XmlElementNames.SETTINGS)
                                {
                                	
                                }
                                else if (reader.Name == XmlElementNames.EFFECT)
                                {
                                    // ReadSubtree hands the effects element to the helper, whose
                                    // reads advance this reader too. The helper stops at the first
                                    // name it does not know, normally the effects end tag, and the
                                    // next Read here moves past it.
                                    actualSettings.Effects = XmlHelpers.ReadElementContentAsEffectSet(reader.ReadSubtree());
                                }
                                else if (reader.Name == XmlElementNames.START_AT_CURSOR)
                                {
                                    actualSettings.StartAtCursor = XmlHelpers.ReadElementAsBool(reader);
                                }
                                else if (reader.Name == XmlElementNames.START_AT_POSITION)
                                {
                                    actualSettings.SlideshowStartTimecode = XmlHelpers.ReadElementAsTimecode(project, reader);
                                }
                                else if (reader.Name == XmlElementNames.LENGTH_SETTING)
                                {
                                    // This is read inline because the parsed integer is cast to
                                    // the enum. Text that fails to parse leaves the current
                                    // setting, and any integer is accepted, whether or not the
                                    // enum defines it.
                                    reader.Read();
                                    Int32 ls;
                                    if (Int32.TryParse(reader.Value, out ls))
                                    {
                                        actualSettings.LengthSetting = (SlideshowLengthSetting)ls;
                                    }
                                    reader.Read();
                                }
                                else if (reader.Name == XmlElementNames.TOTAL_SLIDESHOW_LENGTH)
                                {
                                    actualSettings.TotalSlideshowLength = XmlHelpers.ReadElementAsTimecode(project, reader);
                                }
                                else if (reader.Name == XmlElementNames.SECS_PER_SLIDE)
                                {
                                    actualSettings.SecsPerSlide = XmlHelpers.ReadElementAsDouble(reader);
                                }
                                else if (reader.Name == XmlElementNames.SECS_OF_OVERLAP)
                                {
                                    actualSettings.SecsOfOverlap = XmlHelpers.ReadElementAsDouble(reader);
                                }
                                break;
                        }
                    }
                }
            }

            return actualSettings;
        }
    }

    class XmlHelpers
    {
        /// <summary>
        /// Expects the reader on a start tag that holds one text node: the first Read moves onto
        /// the text, the second onto the end tag, and the caller's next Read moves past it. Parsing
        /// uses the invariant culture, matching what XmlWriter.WriteValue writes, so "2.5" reads
        /// the same in any locale; text that fails gives 0.
        /// </summary>
        internal static double ReadElementAsDouble(XmlReader reader)
        {
            reader.Read();
            double d;
            double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            reader.Read();
            return d;
        }

        /// <summary>
        /// Same two-step pattern, but it parses with the current culture; failure gives 0.
        /// </summary>
        internal static int ReadElementAsInt(XmlReader reader)
        {
            reader.Read();
            int i;
            int.TryParse(reader.Value, out i);
            reader.Read();
            return i;
        }

        /// <summary>
        /// The text is a nanosecond count, as WriteValue stores Timecode.Nanos; non-numeric text
        /// gives a zero timecode for the project.
        /// </summary>
        internal static Timecode ReadElementAsTimecode(Project project, XmlReader reader)
        {
            reader.Read();
            Timecode t = ProjectTimecode.FromNanos(project, 0L);
            Int64 val;
            if (Int64.TryParse(reader.Value, out val))
            {
                t = ProjectTimecode.FromNanos(project, val);
            }
            reader.Read();
            return t;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, as XmlWriter writes them;
        /// anything else gives false.
        /// </summary>
        internal static bool ReadElementAsBool(XmlReader reader)
        {
            reader.Read();
            bool b;
            bool.TryParse(reader.Value, out b);
            reader.Read();
            return b;
        }

        /// <summary>
        /// Takes a subtree reader positioned before the effects element and copies name, pan and
        /// zoom into a new set with no transitions. The loop stops at the first name it does not
        /// recognise, usually the effects end tag, so an unknown child ends the read early and
        /// later flags keep their defaults.
        /// </summary>
        internal static SlideshowTransitionSet ReadElementContentAsEffectSet(XmlReader reader)
        {
            reader.MoveToContent();
            SlideshowTransitionSet effectSet = new SlideshowTransitionSet();
            while (reader.Read())
            {
                if (reader.Name == XmlElementNames.EFFECT_NAME)
                {
                    reader.Read();
                    String name = reader.Value;
                    effectSet.Name = name;
                    reader.Read();
                }
                else if (reader.Name == XmlElementNames.EFFECT_TRANSITIONS)
                {
                    // Called to move the reader past the element; HasTransitions is computed from
                    // the transition list, so the value is not applied.
                    bool hasTransitions = XmlHelpers.ReadElementAsBool(reader);
                }
                else if (reader.Name == XmlElementNames.EFFECT_PAN)
                {
                    bool hasPan = XmlHelpers.ReadElementAsBool(reader);
                    effectSet.HasPan = hasPan;
                }
                else if (reader.Name == XmlElementNames.EFFECT_ZOOM)
                {
                    bool hasZoom = XmlHelpers.ReadElementAsBool(reader);
                    effectSet.HasZoom = hasZoom;
                }
                else
                {
                    break;
                }
            }
            return effectSet;
        }

        internal static void WriteElementValue(XmlWriter writer, String name, Object value, Type valueType)
        {
            writer.WriteStartElement(name);
            WriteValue(writer, value, valueType);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Dispatches on the type passed in, not on the value itself. Only these four types produce
        /// text, and the length setting is unboxed to its integer value so ReadSettingsFromXML can
        /// parse it back.
        /// </summary>
        internal static void WriteValue(XmlWriter writer, Object value, Type valueType)
        {
            if (valueType == typeof(bool))
            {
                writer.WriteValue((bool)value);
            }
            else if (valueType == typeof(Double))
            {
                writer.WriteValue((Double)value);
            }
            else if (valueType == typeof(Timecode))
            {
                // Nanos is the number ReadElementAsTimecode parses back into a timecode.
                writer.WriteValue(((Timecode)value).Nanos);
            }
            else if (valueType == typeof(SlideshowLengthSetting))
            {
                writer.WriteValue((int)value);
            }
        }
    }
}
