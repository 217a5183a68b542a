/*
 * Writes and reads one object as XML at a given path. Both methods catch and discard every
 * exception, so callers see no error; Load calls onSuccess only after deserialization succeeds.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CalsaVel.Vegas.MediaProperties
{
    class XmlSerializer<T> where T : new()
    {
        public static void Save(string path, T data)
        {
            try
            {
                var dirPath = new FileInfo(path).Directory.FullName;
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                // Inside this generic class the non-generic name resolves to
                // System.Xml.Serialization.XmlSerializer, not to this type.
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // StreamWriter replaces any existing file at the path.
                using (var stream = new StreamWriter(path))
                {
                    serializer.Serialize(stream, data);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void Load(string path, Action<T> onSuccess)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (var file = new StreamReader(path))
                {
                    T data = (T)serializer.Deserialize(file);
                    onSuccess(data);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
