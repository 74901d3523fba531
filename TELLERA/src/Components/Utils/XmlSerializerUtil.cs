/*
 * Saves an object of type T to an XML file and loads one back, building an XmlSerializer for T on
 * each call.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace TELLERA.Components.Utils
{
    public static class XmlSerializerUtil
    {
        public static void SerializeToFile<T>(T value, string fileName)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // StreamWriter replaces any existing file at this path rather than appending to it.
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, value);
            }
        }

        public static T DeserializeFromFile<T>(string fileName)
        {
            // A missing file is reported before anything is opened. A file whose XML doesn't match
            // T fails inside Deserialize instead.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("fileName");
            }

            using (FileStream stream = File.OpenRead(fileName))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
