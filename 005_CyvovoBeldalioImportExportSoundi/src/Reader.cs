/*
 * Reads an Infra soundings file for the import adapter. OnRead needs the model to be a
 * QuadriModel. It takes an empty feature set from the model's project, adds the file to the
 * model's metadata, and has SoundingsImporter fill the set. It returns null for any other model
 * type, or when an exception is thrown (the message is logged as fatal); otherwise it returns the
 * filled set.
 */
using System;
using System.IO;

using log4net;

using Cyvovo.Core.IO;
using Cyvovo.Core.Model;
using Cyvovo.Beldalio.Core;
using Cyvovo.Beldalio.ImExBeldalio;

namespace Cyvovo.Beldalio.ImportExport.Soundings
{
    /// <summary>
    /// Imports the soundings of an Infra transfer file into the model.
    /// </summary>
    public class Reader : ImExBeldalioFormatReaderBase
    {
        public override void Dispose()
        {
        }

        public ILog Log
        {
            // The logger is named after the module's file path and is looked up again on each
            // access.
            get { return LogManager.GetLogger(GetType().Module.FullyQualifiedName); }
        }

        protected override IObjectSet OnRead(ImExFormatAdapterOptionsBase imExOptions)
        {
            Log.Info("Starting soundings import.");
            QuadriModel quadri = Model as QuadriModel;
            if (quadri == null)
            {
                return null;
            }
            QuadriFeatureSet model = quadri.Project.GetEmptyFeatureSet();
            string filepath = imExOptions.FileInfo.FullName;

            try
            {
                Log.Info("Reading soundings file: " + filepath);
                // The metadata is added before the import, so it stays in the model even if the
                // import then throws.
                quadri.MetaData.Add(GetMetaData(imExOptions.FileInfo));
                new SoundingsImporter(Log).Import(filepath, model);
            }
            catch (Exception e)
            {
                Log.Fatal(e.Message);
                return null;
            }
            Log.Info("Done soundings import.");
            return model;
        }

        private static ImExMetadata GetMetaData(FileInfo fileInfo)
        {
            return new ImExMetadata
            {
                Format = "Soundings",
                Filename = fileInfo.FullName,
                Version = "1.0"
            };
        }
    }
}
