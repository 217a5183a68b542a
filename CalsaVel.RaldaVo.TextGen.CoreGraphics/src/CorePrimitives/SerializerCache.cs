/*
 * Keeps one XmlSerializer per type in a shared dictionary. It reads an object from a file, or from
 * an embedded resource named after its owner's namespace, and deep-copies an object by writing and
 * re-reading its XML. Both the reading and the copying call PostDeserialize on the top-level
 * object only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// One XmlSerializer per type. Reads from an embedded resource next to the owner object,
    /// or from a file when there is no owner.
    /// </summary>
    public static class SerializerCache
    {
        private static readonly Dictionary<Type, XmlSerializer> cache = new Dictionary<Type, XmlSerializer>();

        public static XmlSerializer GetSerializer(Type type)
        {
            // The lock guards the shared dictionary, so two threads asking for the same type build
            // and add only one serializer.
            lock (cache)
            {
                XmlSerializer s;
                if (!cache.TryGetValue(type, out s))
                {
                    s = new XmlSerializer(type);
                    cache.Add(type, s);
                }
                return s;
            }
        }

        public static object Deserialize(object owner, string name, Type type)
        {
            // With no owner, name is a file path. Otherwise it is resolved as a resource under the
            // owner type's namespace.
            Stream stream = owner == null
                ? File.OpenRead(name)
                : owner.GetType().Assembly.GetManifestResourceStream(ResManager.ResourcePath(owner, name));
            // GetManifestResourceStream returns null for an unknown name, and this turns that into
            // the same exception a missing file would give.
            if (stream == null)
                throw new FileNotFoundException(name);
            using (stream)
            {
                object o = GetSerializer(type).Deserialize(stream);
                var post = o as IPostDeserialize;
                if (post != null)
                    post.PostDeserialize();
                return o;
            }
        }

        /// <summary>
        /// Copies only what XmlSerializer writes. Fields marked [XmlIgnore], such as
        /// PointD._pointstring, come back with default values.
        /// </summary>
        public static object CloneUsingXmlSerialization(object source)
        {
            XmlSerializer s = GetSerializer(source.GetType());
            using (var ms = new MemoryStream())
            {
                s.Serialize(ms, source);
                // The stream is rewound after writing so Deserialize reads from the first byte.
                ms.Position = 0;
                object o = s.Deserialize(ms);
                var post = o as IPostDeserialize;
                if (post != null)
                    post.PostDeserialize();
                return o;
            }
        }
    }
}
