using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Solsalix.SyncAxisConfig.Model.Entities;

namespace Solsalix.SyncAxisConfig.Model
{
    /// <summary>Implements the Serializer for configuration types.</summary>
    public static class Serializer
    {
        public static XmlDocument SerializeToXmlDocument(Stream xml)
        {
            XmlDocument doc = null;
            // Reading starts from the beginning regardless of where the caller left the stream.
            xml.Position = 0;

            // Whitespace between elements is dropped so the document holds no formatting nodes.
            var readSettings = new XmlReaderSettings() {IgnoreWhitespace = true};
            using (var reader = XmlReader.Create(xml, readSettings))
            {
                doc = new XmlDocument();
                doc.Load(reader);
            }
            return doc;
        }

        /// <summary>Serializes the given SolsaLix configuration to a stream.</summary>
        /// <param name="configuration">Specifies the configuration that will be serialized.</param>
        /// <param name="serializeDefaultAttributes">Specifies whether attributes with default values will be 
        /// serialized or not.</param>
        /// <returns>Returns a stream that contains the serialized string.</returns>
        public static Stream Serialize(Configuration configuration, bool serializeDefaultAttributes, Action<List<string>> errors = null)
        {
            var validatedStream = new MemoryStream();
            Serialize(validatedStream, configuration, serializeDefaultAttributes, errors);
            return validatedStream;
        }

        /// <summary>Serializes the given SolsaLix configuration to a string.</summary>
        /// <param name="configuration">Specifies the configuration that will be serialized.</param>
        /// <param name="serializeDefaultAttributes">Specifies whether attributes with default values will be 
        /// serialized or not.</param>
        /// <returns>Returns the serialized string.</returns>
        public static string SerializeToString(Configuration configuration, bool serializeDefaultAttributes)
        {
            using (var reader = new StreamReader(Serialize(configuration, serializeDefaultAttributes, null)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Serializes the given SolsaLix configuration to the given stream.</summary>
        /// <param name="stream">Specifies the stream that will be used to write the serialized xml.</param>
        /// <param name="configuration">Specifies the configuration that will be serialized.</param>
        /// <param name="serializeDefaultAttributes">Specifies whether attributes with default values will be 
        /// serialized or not.</param>
        public static void Serialize(Stream stream, Configuration configuration, bool serializeDefaultAttributes, Action<List<string>> errors = null)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // The configuration namespace is bound to the cfg prefix in the output.
            ns.Add("cfg", "syncAXIS");
            ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            var typesWithDefaultValues = GetModelTypes();
            // With the flag set the cached serializer with removed defaults is used, so properties
            // carrying a DefaultValue are written even when they equal it.
            var serializer = serializeDefaultAttributes
                ? XmlSerializerIgnoringDefaultValuesKey.Create(typeof (Configuration), typesWithDefaultValues, true)
                    .GetSerializer()
                : new XmlSerializer(typeof (Configuration));
            serializer.Serialize(stream, configuration, ns);

            stream.Flush();
            // The stream is rewound so validation, and afterwards the caller, read from the start.
            stream.Position = 0;

            if (errors != null)
            {
                // Validation only runs when a callback is given, and the callback is only called
                // when the list is not empty.
                var errorsList = ValidateScheme(stream);
                stream.Position = 0;
                if (errorsList.Any()) errors(errorsList);
            }
        }
        private static List<Type> modelTypes;

        private static List<Type> GetModelTypes()
        {
            // The list is built once from every public concrete class in the Configuration
            // namespace and then reused.
            if (modelTypes == null)
            {
                modelTypes = typeof (Configuration).Assembly.GetTypes()
                                                   .Where(x => x.Namespace == typeof (Configuration).Namespace)
                                                   .Where(x => x.IsPublic && x.IsClass && ! x.IsAbstract).ToList();
            }

            return modelTypes;
        }

        /// <summary>
        /// Versions are in upgrade order; each neighbouring pair can have one migration step, so a
        /// new version is appended at the end.
        /// </summary>
        private static readonly List<string> versions = new List<string>
                                                           {
                                                               "1.0",
                                                               "1.1",
                                                               "1.2",
                                                               "1.3",
                                                               "1.4",
                                                               "1.5",
                                                               "1.6",
                                                               "1.7",
                                                               "1.8",
                                                           };

        /// <summary>Deserializes the SolsaLix configuration from the given string.</summary>
        /// <param name="xml">Specifies the xml string that will be deserialized.</param>
        /// <returns>Returns a configuration instance.</returns>
        public static Configuration Deserialize(string xml)
        {
            // serialize string to a stream
            var stream = new MemoryStream();
            // Disposing the writer also closes the memory stream, so deserialization has to finish
            // inside this block.
            using (var sw = new StreamWriter(stream))
            {
                sw.Write(xml);
                sw.Flush();
                stream.Position = 0;
                return Deserialize(stream);
            }
        }

        /// <summary>Deserializes the SolsaLix configuration from the given stream.</summary>
        /// <param name="stream">Specifies the stream that will be used to deserialize the xml.</param>
        /// <returns>Returns a configuration instance.</returns>
        public static Configuration Deserialize(Stream stream)
        {
            var serializer = new XmlSerializer(typeof (Configuration));
            return ConvertToNewest(serializer.Deserialize(stream) as Configuration, stream);
        }

        public static Configuration ConvertToNewest(Configuration configuration, Stream stream)
        {
            if (configuration != null && stream != null)
            {
                // The migration reads the raw XML again from the start, since the first
                // deserialization consumed the stream.
                stream.Position = 0;
                var previousVersion = configuration.Version;
                int index = versions.IndexOf(previousVersion);
                var isMigrated = false;
                // Steps run from the file's version up to the last listed one, e.g. "1.6" runs
                // 1.6-1.7 and then 1.7-1.8; an unlisted or newest version runs no step.
                while (index >= 0 && index < versions.Count - 1)
                {
                    stream = Convert(versions[index], versions[index + 1], stream);
                    index++;
                    isMigrated = true;
                }
                // Only a migrated document is deserialized again; otherwise the first result is
                // returned as it is.
                if(isMigrated)
                {
                    var serializer = new XmlSerializer(typeof(Configuration));
                    configuration = serializer.Deserialize(stream) as Configuration;
                    configuration.IsMigrated = true;
                    configuration.PreviousVersion = previousVersion;
                }
            }

            return configuration;
        }

        private static Stream Convert(string versionFrom, string versionTo, Stream stream)
        {
            var name = "Solsalix.SyncAxisConfig.Model.Scheme.Migration." + versionFrom + "-" + versionTo + ".xslt";
            using (var str = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            {
                // A missing transform for a step leaves the XML unchanged and the chain continues
                // with the next step.
                if (str == null) return stream;
                var xml = XDocument.Load(stream);
                var resultMemoryStream = new MemoryStream();
                var resultXmlWriter = XmlWriter.Create(resultMemoryStream);
                var trans = new XslCompiledTransform();
                // The stylesheet may use the document function but not embedded script.
                var transSettings = new XsltSettings(true, false);
                trans.Load(XmlReader.Create(new StreamReader(str)), transSettings, null);
                trans.Transform(xml.CreateReader(), resultXmlWriter);
                resultXmlWriter.Flush();
                resultMemoryStream.Position = 0;

                return resultMemoryStream;
            }
        }

        /// <summary>Returns the assembly directory.</summary>
        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a URI, so it is unescaped before being turned into a directory path.
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                var path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>Validates the given xml stream to the scheme of SolsaLix configurations.</summary>
        /// <param name="xml">Specifies the xml stream.</param>
        /// <returns>Returns a list of errors, which was detected during validation.</returns>
        public static List<string> ValidateScheme(Stream xml)
        {
            try
            {
                var readSettings = new XmlReaderSettings();

                var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Solsalix.SyncAxisConfig.Model.Scheme.syncAXISConfigSchema.xsd"));
                // The schema is registered for the syncAXIS namespace, the one the serializer
                // binds to the cfg prefix.
                readSettings.Schemas.Add("syncAXIS", XmlReader.Create(sr));
                readSettings.ValidationType = ValidationType.Schema;
                var errors = new List<string>();
                readSettings.ValidationEventHandler += (sender, e) =>
                {
                    if (e.Severity == XmlSeverityType.Warning) errors.Add("Warning: " + e.Message);
                    else if (e.Severity == XmlSeverityType.Error) errors.Add("Error: " + e.Message);
                };
                
                // Reading to the end makes the validating reader report every warning and error
                // through the handler.
                XmlReader reader = XmlReader.Create(xml, readSettings);
                while (reader.Read()) ;

                return errors;
            }
            catch (Exception x)
            {
                return new List<string>{"Could not validate the scheme because of an unexcpeted exception: " + x.Message};
            }
        }
    }
}
