// Stand-in for the modelling host's import/export framework that the import readers 005 and 007
// build on: format adapters, readers and writers, their options and progress items. The host's part
// (finding a DLL's adapter, reader and writer, and running them) is done by Host/BeldalioHost.exe.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvovo.Core.IO;
using Cyvovo.Core.Model;
using Cyvovo.Core.UI.Progress;

namespace Cyvovo.Core.Model
{
    /// <summary>
    /// What a reader hands back to the host.
    /// </summary>
    public interface IObjectSet
    {
    }
}

namespace Cyvovo.Core.UI.Progress
{
    public interface IProgressItem
    {
        void StartProcess(long steps);

        void SetMessage(string message);

        void PerformStep();
    }
}

namespace Cyvovo.Core.IO
{
    /// <summary>
    /// Options of one import or export: the file and the progress item the host shows.
    /// </summary>
    public class ImExFormatAdapterOptionsBase
    {
        public FileInfo FileInfo { get; set; }

        public IProgressItem ProgressItem { get; set; }
    }

    public abstract class ImExFormatWriterBase : IDisposable
    {
        public abstract bool OnWrite(ImExFormatAdapterOptionsBase imExOptions);

        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// Where a model's content came from.
    /// </summary>
    public class ImExMetadata
    {
        public string Format { get; set; }

        public string Filename { get; set; }

        public string Version { get; set; }
    }
}

namespace Cyvovo.Beldalio.Tools
{
    /// <summary>
    /// Reader options whose adapter-specific part is kept between sessions, per format name, in
    /// ApplicationData/Cyvovo/Beldalio/ReaderSettings/NAME.xml.
    /// </summary>
    public class ReadOptionsBase : ImExFormatAdapterOptionsBase
    {
        public string SerializedAdapterSpecificOptions { get; set; }

        public void GetLastReaderSettings(string formatName)
        {
            string file = SettingsFile(formatName);
            if (File.Exists(file))
            {
                SerializedAdapterSpecificOptions = File.ReadAllText(file);
            }
        }

        public void StoreReaderSettings(string formatName)
        {
            string file = SettingsFile(formatName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, SerializedAdapterSpecificOptions ?? "");
        }

        private static string SettingsFile(string formatName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Cyvovo", "Beldalio", "ReaderSettings", formatName + ".xml");
        }
    }
}

namespace Cyvovo.Beldalio.ImExBeldalio
{
    /// <summary>
    /// Describes one file format to the host and makes its reader options.
    /// </summary>
    public abstract class ImExBeldalioFormatAdapterBase
    {
        public abstract bool HasReaderUserInterface();

        public abstract bool SupportMultiselect { get; }

        public abstract bool CanPreReadCrs();

        public abstract bool CanPreReadVersion();

        public abstract bool HasCrsInFile();

        public abstract bool DoMatchTasksByName();

        public abstract ImExFormatAdapterOptionsBase CreateReaderOptions(string serializedAdapterOptions = "");

        public abstract bool ShowReaderUserInterface(ImExFormatAdapterOptionsBase options);

        public abstract string DisplayName { get; }

        public abstract string SupportedFormatName { get; }

        public abstract List<string> SupportedExtensions { get; }

        /// <summary>
        /// The extensions of a ';'-separated list, such as "xml;dgm".
        /// </summary>
        protected List<string> FormatExtensionsString(string extensions)
        {
            return extensions.Split(';').Select(e => e.Trim()).ToList();
        }
    }

    /// <summary>
    /// Reads one file into the host's model (<see cref="Model"/>, set by the host).
    /// </summary>
    public abstract class ImExBeldalioFormatReaderBase : IDisposable
    {
        public object Model { get; set; }

        public IObjectSet Read(ImExFormatAdapterOptionsBase options)
        {
            return OnRead(options);
        }

        protected abstract IObjectSet OnRead(ImExFormatAdapterOptionsBase imExOptions);

        public virtual void Dispose()
        {
        }
    }
}
