/*
 * Describes transition effects and loads the named sets of them offered for a slideshow. A
 * transition pairs an effect class ID with a preset index, and a set groups transitions with pan
 * and zoom flags and can pick one at random. ReadFromXml reads a transitions-list file through
 * nested readers for the list, each set and each transition. It maps transition names to class IDs
 * through SlideshowConstants.TransitionDict, and a missing file yields built-in sets instead. Sets
 * are equal, hashed and ordered by Name alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CalsaVel.Vegas.Slideshow
{
    /// <summary>
    /// Equality and hashing use the class ID and preset only, so two transitions that differ only
    /// in PresetName are equal.
    /// </summary>
    class SlideshowTransition
    {
        Guid _classID;
        int _preset;
        string _presetName;
        /// <summary>
        /// The preset name defaults to an empty string.
        /// </summary>
        public SlideshowTransition(Guid classID, int preset) : this(classID, preset, String.Empty)
        { }
        public SlideshowTransition(Guid classID, int preset, String presetName)
        {
            _classID = classID;
            _preset = preset;
            _presetName = presetName;
        }

        public Guid ClassID
        {
            get { return _classID; }
        }

        /// <summary>
        /// Guid.ToString() gives the hyphenated 32-digit form in lower case; this upper-cases it
        /// and wraps it in braces.
        /// </summary>
        public String GetUniqueID()
        {
            return "{" + ClassID.ToString().ToUpper() + "}";
        }
        public int Preset
        {
            get { return _preset; }
        }
        public string PresetName
        {
            get { return _presetName; }
        }



        public override bool Equals(object obj)
        {
            if (obj == this) { return true; }
            if (obj == null)
            {
                return false;
            }
            if (!(obj is SlideshowTransition))
            {
                return false;
            }
            SlideshowTransition o = obj as SlideshowTransition;

            return ClassID == o.ClassID && Preset == o.Preset;
        }

        /// <summary>
        /// Combines the same two fields Equals compares, so equal transitions always share a hash
        /// code.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 13;
            result = result * 7 + ClassID.GetHashCode();
            result = result * 7 + Preset.GetHashCode();
            return result;
        }

    }
    /// <summary>
    /// Element names of the transitions-list file read by ReadFromXml and its helpers.
    /// </summary>
    class TransitionsXml
    {
        // Transition List Xml 
        public const String ROOT = "transitions-list";
        public const String SET = "transition-set";
        public const String NAME = "name";
        public const String PAN = "pan";
        public const String ZOOM = "zoom";
        public const String TRANSITION = "transition";
        public const String TRANSITION_NAME = "transition-name";
        public const String PRESET = "preset-index";
        public const String PRESET_NAME = "preset-name";
    }

    class SlideshowTransitionSet : IComparable
    {
        private List<SlideshowTransition> _transitions;
        public String Name { get; set; }

        /// <summary>
        /// Derived from the list count and has no setter, so a set gains transitions only through
        /// Transitions.Add.
        /// </summary>
        public bool HasTransitions
        {
            get { return _transitions.Count > 0; }
        }
        public bool HasPan { get; set; }
        public bool HasZoom { get; set; }
        public List<SlideshowTransition> Transitions { get { return _transitions; } }

        public SlideshowTransitionSet()
            : this("Untitled")
        { }

        public SlideshowTransitionSet(String name)
            : this(name, false, false)
        { }

        /// <summary>
        /// Each set has its own Random instance for GetRandomTransition.
        /// </summary>
        Random _random = new Random();

        public SlideshowTransitionSet(String name, bool hasPan, bool hasZoom)
        {
            HasPan = hasPan;
            HasZoom = hasZoom;
            Name = name;

            _transitions = new List<SlideshowTransition>();
        }

        /// <summary>
        /// True when either pan or zoom is on.
        /// </summary>
        public bool CropToFill()
        {
            return HasPan || HasZoom;
        }

        /// <summary>
        /// Returns null for a set with no transitions, such as each built-in set; otherwise
        /// Next(Count) picks an index from 0 to Count-1 with equal chance.
        /// </summary>
        public SlideshowTransition GetRandomTransition()
        {
            SlideshowTransition randomTran = null;
            if (HasTransitions)
            {
                randomTran = Transitions[_random.Next(Transitions.Count)];
            }
            return randomTran;
        }

        public override string ToString()
        {
            return Name;
        }

        #region Equality

        /// <summary>
        /// Equality rests on Name alone, so two sets with the same name but different flags or
        /// transitions are equal; GetHashCode also uses Name, keeping the two consistent. Name must
        /// not be null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this) { return true; }
            if (obj == null)
            {
                return false;
            }
            if (!(obj is SlideshowTransitionSet))
            {
                return false;
            }
            return MembersEqual((SlideshowTransitionSet)obj);
        }

        private bool MembersEqual(SlideshowTransitionSet effect)
        {
           return Name.Equals(effect.Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders by Name with the current culture's string comparison; any other argument, null
        /// included, throws ArgumentException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {

            SlideshowTransitionSet p2 = obj as SlideshowTransitionSet;
            if (p2 != null)
            {
                return this.Name.CompareTo(p2.Name);
            }
            else
            {
                throw new ArgumentException("object to compare to was not a SlideshowTransitionSet");
            }
        }
        #endregion

        /// <summary>
        /// A missing file yields five built-in sets with no transitions; an existing file with no
        /// root element yields an empty list.
        /// </summary>
        public static List<SlideshowTransitionSet> ReadFromXml(String path)
        {
            List<SlideshowTransitionSet> effectsList = new List<SlideshowTransitionSet>();

            // An existing file with a transitions-list root is read in full; a file without that
            // root leaves the list empty.
            if (File.Exists(path))
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    XmlReaderSettings rs = new XmlReaderSettings();
                    rs.IgnoreComments = true;
                    rs.IgnoreWhitespace = true;
                    using (XmlReader reader = XmlReader.Create(fs, rs))
                    {
                        while (reader.Read())
                        {
                            if (XmlNodeType.Element == reader.NodeType && TransitionsXml.ROOT == reader.Name)
                            {
                                // ReadTransitionsListTree reads to the end of the document, so
                                // this loop ends right after it returns.
                                effectsList = ReadTransitionsListTree(reader);
                            }
                        }
                    }
                }
            }
            else
            {
                // provide easy hard coded defaults
                effectsList.Add(new SlideshowTransitionSet(SlideshowModule.LRZ("Fades"), false, false));
                // The two flags are pan then zoom, giving all four combinations with fades plus
                // the Random set below.
                effectsList.Add(new SlideshowTransitionSet(SlideshowModule.LRZ("FadesPan"), true, false));
                effectsList.Add(new SlideshowTransitionSet(SlideshowModule.LRZ("FadesZoom"), false, true));
                effectsList.Add(new SlideshowTransitionSet(SlideshowModule.LRZ("FadesPanZoom"), true, true));
                // the set the hard-coded default settings name
                effectsList.Add(new SlideshowTransitionSet(SlideshowModule.LRZ("Random"), false, false));
            }

            return effectsList;
        }

        /// <summary>
        /// Collects every transition-set element after the root until the end of the document;
        /// other elements are passed over.
        /// </summary>
        private static List<SlideshowTransitionSet> ReadTransitionsListTree(XmlReader reader)
        {
            List<SlideshowTransitionSet> sets = new List<SlideshowTransitionSet>();
            while (reader.Read())
            {
                if (XmlNodeType.Element == reader.NodeType && TransitionsXml.SET == reader.Name)
                {
                    sets.Add(ReadTransitionSetTree(reader));
                }
            }
            return sets;
        }

        /// <summary>
        /// Starts from an "Untitled" set with no flags and reads until this set's end tag. The name
        /// text is used as a resource key for LRZ, which returns the key itself when no string
        /// exists.
        /// </summary>
        private static SlideshowTransitionSet ReadTransitionSetTree(XmlReader reader)
        {
            SlideshowTransitionSet effectSet = new SlideshowTransitionSet();
            while (reader.Read())
            {
                if (XmlNodeType.Element == reader.NodeType)
                {
                    if (TransitionsXml.NAME == reader.Name)
                    {
                        reader.Read();
                        effectSet.Name = SlideshowModule.LRZ(reader.Value);
                        reader.Read();
                    }
                    else if (TransitionsXml.PAN == reader.Name)
                    {
                        bool hasPan = XmlHelpers.ReadElementAsBool(reader);
                        effectSet.HasPan = hasPan;
                    }
                    else if (TransitionsXml.ZOOM == reader.Name)
                    {
                        bool hasZoom = XmlHelpers.ReadElementAsBool(reader);
                        effectSet.HasZoom = hasZoom;
                    }
                    else if (TransitionsXml.TRANSITION == reader.Name)
                    {
                        // A transition whose name is not in TransitionDict comes back null and is
                        // left out.
                        SlideshowTransition transition = ReadTransitionTree(reader);
                        if (transition != null)
                        {
                            effectSet.Transitions.Add(transition);
                        }
                    }
                }
                else if (XmlNodeType.EndElement == reader.NodeType
                    && TransitionsXml.SET == reader.Name)
                {
                    break;
                }
            }
            return effectSet;
        }

        /// <summary>
        /// Reads up to the transition end tag. A missing preset-index element leaves preset at -1,
        /// while one whose text does not parse gives 0 through ReadElementAsInt.
        /// </summary>
        private static SlideshowTransition ReadTransitionTree(XmlReader reader)
        {
            Guid tranID = Guid.Empty;
            int preset = -1;
            string presetName = String.Empty;
            while (reader.Read())
            {
                if (XmlNodeType.Element == reader.NodeType)
                {
                    if (TransitionsXml.TRANSITION_NAME == reader.Name)
                    {
                        reader.Read();
                        if (SlideshowConstants.TransitionDict.ContainsKey(reader.Value))
                        {
                            tranID = SlideshowConstants.TransitionDict[reader.Value];
                        }
                        reader.Read();
                    }
                    else if (TransitionsXml.PRESET == reader.Name)
                    {
                        preset = XmlHelpers.ReadElementAsInt(reader);
                    }
                    else if (TransitionsXml.PRESET_NAME == reader.Name)
                    {
                        reader.Read();
                        presetName = reader.Value;
                        reader.Read();
                    }
                }
                else if (XmlNodeType.EndElement == reader.NodeType && TransitionsXml.TRANSITION == reader.Name)
                {
                    break;
                }
            }

            // Guid.Empty means no known transition name was read, so no transition is built.
            if(tranID != Guid.Empty)
            {
                return new SlideshowTransition(tranID, preset, presetName);
            }
            else
            {
                return null;
            }
        }
    }
}
