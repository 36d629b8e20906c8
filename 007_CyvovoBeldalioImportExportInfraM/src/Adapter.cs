using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Cyvovo.Core;
using Cyvovo.Core.IO;

using Cyvovo.Beldalio.ImExBeldalio;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    /// <summary>
    /// This is the Adapter class for the XxxReader and XxxWriter classes.
    /// So this is the xx-adapter class if you will
    /// </summary>
    public class Adapter : ImExBeldalioFormatAdapterBase
    {
        #region Abstract members to implement
        public override bool HasReaderUserInterface() 
        { 
            return true; 
        }

        /// <summary>
        /// Indicates whether further adapter supports multiselect files or not
        /// </summary>
        public override bool SupportMultiselect 
        { 
            get { return false; } 
        }

        public override bool CanPreReadCrs() 
        { 
            return false; 
        } // Can the adapter read the coordinate system/crs from the file?

        // Can the adapter read in advance the version of the file?
        public override bool CanPreReadVersion() { return false; }

        // Does the file contain a coordinate system?
        public override bool HasCrsInFile() { return false; }

        // Task matching by name or UniqueID (latter is the normal setting)
        public override bool DoMatchTasksByName() { return false; }

        /// <summary>
        /// Applies default adapter specific options to the provided instance of the common ReadOptions class
        /// </summary>
        /// <returns>An instance of the common ReadOptions class filled with the default adapter specific options</returns>
        public override ImExFormatAdapterOptionsBase CreateReaderOptions(string serializedAdapterOptions = "")
        {
            // Starts from the settings last stored for this format, so a non-blank serialized
            // string passed in replaces only the adapter-specific part of them.
            var options = new ReadOptions();
            options.GetLastReaderSettings(SupportedFormatName);

            if (!String.IsNullOrWhiteSpace(serializedAdapterOptions))
            {
                options.SerializedAdapterSpecificOptions = serializedAdapterOptions;
            }
            return options;
        }

        /// <summary>
        /// Parses the ReadOptions class via an Adapter specific reader UI on converting it into the ReadOptions.AdapterOptions field
        /// </summary>
        /// <param name="options">The instance of the common ReadOptions class, filled with the default settings</param>
        /// <returns>True if the settigs are applied, false if the options are not ReadOptions</returns>
        public override bool ShowReaderUserInterface(ImExFormatAdapterOptionsBase options)
        {
            // Options of any other type are left untouched and reported as not applied.
            var readOptions = options as ReadOptions;
            if (readOptions == null)
            {
                return false;
            }

            // The options has been set or there was a default, so try to read that option's XML and use it to make readerOptions
            if (!String.IsNullOrWhiteSpace(readOptions.SerializedAdapterSpecificOptions))
            {
                // Stored XML is read back first so that the XML written next reflects what was
                // stored.
                XmlToAdapterOptions(readOptions);
            }

            // ... and make XML representation of all options known
            readOptions.SerializedAdapterSpecificOptions = AdapterOptionsToXml(readOptions);
            // Reassigning the parameter has no effect for the caller; the changes reach the caller
            // because readOptions is the same object as options.
            options = readOptions;
            // Storing under SupportedFormatName lets CreateReaderOptions find these settings again
            // on the next import of this format.
            readOptions.StoreReaderSettings(SupportedFormatName);
            return true;
        }

        /// <summary>
        /// Produces a single InfraModelAdapterOptions root element holding one Foo element;
        /// XmlToAdapterOptions reads the same names, so both must be changed together.
        /// </summary>
        private string AdapterOptionsToXml(ReadOptions readerOptions)
        {
            var sw     = new StringWriter();
            var writer = XmlWriter.Create(sw);

            writer.WriteStartElement("InfraModelAdapterOptions");

            writer.WriteElementString("Foo", "bar");

            writer.WriteEndElement(); // InfraModelAdapterOptions

            // Flushing and closing the XmlWriter before reading the StringWriter is needed, or the
            // end tag may still be buffered and the string would be incomplete.
            writer.Flush();
            writer.Close();
            sw.Flush();

            return sw.ToString();
        }

        void XmlToAdapterOptions(ReadOptions readerOptions)
        {
            // Throws on malformed XML; nothing here catches it, so it reaches the caller of
            // ShowReaderUserInterface.
            var reader = XmlReader.Create(new StringReader(readerOptions.SerializedAdapterSpecificOptions));
            var doc    = new XmlDocument();
            doc.Load(reader);
            // A root with any other name is ignored without an error.
            XmlNode root = doc.SelectSingleNode("InfraModelAdapterOptions");

            if (root != null)
            {
                XmlNode node = root.SelectSingleNode("Foo");
                if (node != null && node.InnerText == "bar")
                {
                }
            }
        }
        #endregion

        #region Abstract + virtual members that just need to be defined with constants pr Beldalio Adapter
        /// <summary>
        /// The adapter name, which is shown in the file format adapter list
        /// </summary>
        public override string DisplayName { get { return "InfraModel"; } }

        /// <summary>
        /// Each File Format Adapter has an unique SupportedFormatName that is used to connect an Reader/Writer with an Adapter.
        /// This method is used to get this SupportedFormatName
        /// </summary>
        public override string SupportedFormatName { get { return  "InfraModel"; } }

        /// <summary>
        /// Gets a list of supported file extensions/filters
        /// </summary>
        public override List<string> SupportedExtensions { get { return FormatExtensionsString("xml"); } }
    #endregion

    }
}
