// Stands in for: the host application's installed plug-ins (video and audio effects, transitions, generators,
// compositors) as the node tree IVegasCOM's plug-in members walk: folders per kind, plug-ins with presets.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using CalsaVel.Vegas;

namespace Host.Engine
{
    public class PlugInCatalog
    {
        // node flags as the API reads them
        public const uint Container = 1, Disabled = 2, OFX = 4, Audio = 8, Video = 16;
        // the test-pattern generator the host hands its print-to-tape wizard (stubs/CaptureHost)
        private static readonly Guid TestPatternClassID = new Guid("c83cc3f4-59b2-4017-aa63-d9f4c572c22e");

        public class Node
        {
            public uint ID;
            public string Name, UniqueID = "", Group = "";
            public Guid ClassID;
            public PlugInType Type;
            public uint Flags;
            public List<uint> Children = new List<uint>();
            public List<string> Presets = new List<string>();
        }

        public readonly List<Node> Nodes = new List<Node>();
        private readonly Dictionary<PlugInType, uint> myRoots = new Dictionary<PlugInType, uint>();

        public PlugInCatalog()
        {
            Node root = Folder(null, "Plug-Ins", PlugInType.Root, 0);
            Node audio = Folder(root, "Audio FX", PlugInType.AudioAll, Audio);
            Node video = Folder(root, "Video FX", PlugInType.VideoFilter, Video);
            Node transitions = Folder(root, "Transitions", PlugInType.VideoTransition, Video);
            Node generators = Folder(root, "Media Generators", PlugInType.VideoGenerator, Video);
            Node compositors = Folder(root, "Compositors", PlugInType.Video2to1, Video);
            PlugIn(audio, "Graphic EQ", "EQ", Audio, "Flat", "Bass Boost");
            PlugIn(audio, "Compressor", "Dynamics", Audio, "Default", "Voice");
            PlugIn(audio, "Reverb", "Ambience", Audio, "Small Room", "Hall");
            PlugIn(video, "Brightness and Contrast", "Color", Video | OFX, "Default", "Brighter");
            PlugIn(video, "Gaussian Blur", "Blur", Video | OFX, "Default", "Strong");
            PlugIn(video, "Color Curves", "Color", Video | OFX, "Default");
            // plug-ins the colour grading panel adds by their unique IDs
            Add(video, new Node { Name = "Color Grading", UniqueID = OFXParameterSets.ColorGrading, ClassID = ClassIDOf(OFXParameterSets.ColorGrading), Group = "Color", Type = video.Type, Flags = Video | OFX });
            Add(video, new Node { Name = "Bezier Masking", UniqueID = "{Svfx:beziermasking}", ClassID = ClassIDOf("{Svfx:beziermasking}"), Group = "Mask", Type = video.Type, Flags = Video | OFX });
            Add(video, new Node { Name = "Broadcast Colors", UniqueID = "{Svfx:broadcastcolors}", ClassID = ClassIDOf("{Svfx:broadcastcolors}"), Group = "Color", Type = video.Type, Flags = Video | OFX });
            PlugIn(transitions, "Crossfade", "Dissolve", Video | OFX, "Default");
            PlugIn(transitions, "Push", "Move", Video | OFX, "Left", "Right");
            PlugIn(generators, "Solid Color", "Color", Video | OFX, "Black", "White");
            PlugIn(generators, "Titles and Text", "Text", Video | OFX, "Default");
            Add(generators, new Node { Name = "Test Pattern", UniqueID = "host.videogenerator.testpattern", ClassID = TestPatternClassID, Group = "Test", Type = generators.Type, Flags = Video })
                .Presets.AddRange(new[] { "SMPTE Color Bars", "EBU Color Bars", "Grayscale Ramp", "Black" });
            PlugIn(compositors, "Chroma Keyer", "Key", Video | OFX, "Green Screen", "Blue Screen");
        }

        private static Guid ClassIDOf(string uniqueID)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(uniqueID)));
        }

        private Node Add(Node parent, Node node)
        {
            node.ID = (uint)Nodes.Count;
            Nodes.Add(node);
            parent?.Children.Add(node.ID);
            return node;
        }

        private Node Folder(Node parent, string name, PlugInType type, uint flags)
        {
            Node folder = Add(parent, new Node { Name = name, Type = type, Flags = Container | flags });
            myRoots[type] = folder.ID;
            return folder;
        }

        private void PlugIn(Node folder, string name, string group, uint flags, params string[] presets)
        {
            string uniqueID = "host." + folder.Type.ToString().ToLowerInvariant() + "." + name.Replace(" ", "").ToLowerInvariant();
            Node node = Add(folder, new Node { Name = name, UniqueID = uniqueID, ClassID = ClassIDOf(uniqueID), Group = group, Type = folder.Type, Flags = flags });
            node.Presets.AddRange(presets);
        }

        public Node Get(uint nodeID)
        {
            if (nodeID >= Nodes.Count)
                throw new ArgumentException("no plug-in node " + nodeID);
            return Nodes[(int)nodeID];
        }

        public uint Root(PlugInType type)
        {
            uint id;
            if (!myRoots.TryGetValue(type, out id))
                throw new ArgumentException("no plug-ins of type " + type);
            return id;
        }
    }
}
