/*
 * Converts objects to and from XML with XmlSerializer in two forms. The in-memory string form
 * encodes the XML as UTF-8 and then as Base64. DeSerializeObject reverses exactly that step, so it
 * accepts only strings produced by the Base64 form. The file form writes plain XML, which
 * DeSerializeObjectFromFile reads back. Null or empty inputs return early without touching the
 * serializer.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace EvvoMex.Utilities
{

    public static class FileSerializer
    {
        public static string SerializeObject<T>(this T serializableObject)
        {
            // The serializer is built from the runtime type, not T, so a null object throws
            // NullReferenceException here. The deserializers use typeof(T), so a round trip needs
            // the runtime type and T to agree.
            var serializer = new XmlSerializer(serializableObject.GetType());

            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, serializableObject);

                return Base64Encode(stringWriter.ToString());
            }
        }

        public static void SerializeObject<T>(T serializableObject, string filePathAndName)
        {
            // A null object writes nothing and leaves any existing file untouched.
            if (serializableObject == null) { return; }
            try
            {
                var xml = new XmlDocument();
                var serializer = new XmlSerializer(serializableObject.GetType());
                var fileInfo = new FileInfo(filePathAndName);

                // Creating a directory that already exists does nothing. This step only ensures
                // that missing parent folders exist before the save.
                fileInfo.Directory.Create(); // just to make sure file path exists

                using (var stream = new MemoryStream())
                {
                    serializer.Serialize(stream, serializableObject);
                    // The stream must be rewound, or XmlDocument would start reading at the end of
                    // what was just written and find no content.
                    stream.Position = 0;
                    xml.Load(stream);
                    xml.Save(filePathAndName);
                    stream.Close();
                }

            }
            catch
            {
                throw;
            }
        }

        public static T DeSerializeObject<T>(string serializedObject)
        {
            // default(T) is null for reference types and the zero value for structs.
            if (string.IsNullOrEmpty(serializedObject)) { return default(T); }

            var objectOut = default(T);

            try
            {
                var serializer = new XmlSerializer(typeof(T));


                using (TextReader reader = new StringReader(Base64Decode(serializedObject)))
                {
                    objectOut = (T)serializer.Deserialize(reader);
                }
            }
            catch
            {
                throw;
            }


            return objectOut;
        }

        public static T DeSerializeObjectFromFile<T>(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) { return default(T); }

            var objectOut = default(T);

            try
            {
                // With a null XmlResolver, loading does not fetch external resources such as DTDs
                // or external entities.
                var xmlDocument = new XmlDocument { XmlResolver = null };
                xmlDocument.Load(fileName);

                // The file is reparsed from the in-memory OuterXml, so XmlSerializer reads from
                // text rather than from the file a second time.
                using (var reader = new StringReader(xmlDocument.OuterXml))
                {
                    var serializer = new XmlSerializer(typeof(T));

                    using (var xmlReader = new XmlTextReader(reader) { XmlResolver = null })
                    {
                        objectOut = (T)serializer.Deserialize(xmlReader);
                        xmlReader.Close();
                    }
                    reader.Close();
                }
            }
            catch
            {
                throw;
            }


            return objectOut;
        }

        public static string Base64Encode(string plainText)
        {
            // For example, "hi" becomes the UTF-8 bytes 0x68 0x69, which encode to "aGk=".
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            // Convert.FromBase64String throws FormatException for text that is not valid Base64,
            // such as plain XML.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
