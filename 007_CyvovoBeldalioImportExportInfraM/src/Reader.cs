/*
 * Imports an InfraModel file into an empty feature set of the current QuadriModel project. OnRead
 * first checks that the model is a QuadriModel and the options are ReadOptions, returning null
 * otherwise. It then records format metadata on the model and hands the file path and progress
 * item to InfraModelImporter, which fills the feature set. Any exception while reading is logged
 * as fatal and makes the result null.
 */
using System;
using System.IO;

using log4net;

using Cyvovo.Core.IO;
using Cyvovo.Core.Model;
using Cyvovo.Core.UI.Progress;
using Cyvovo.Beldalio.Core;
using Cyvovo.Beldalio.ImExBeldalio;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    public class Reader : ImExBeldalioFormatReaderBase
    {
        public override void Dispose()
        {
        }

        public ILog Log
        {
            // The logger is looked up on each access and is named after the full path of this
            // type's module.
            get { return LogManager.GetLogger(GetType().Module.FullyQualifiedName); }
        }

        protected override IObjectSet OnRead(ImExFormatAdapterOptionsBase imExOptions)
        {
            Log.Info("Starting InfraModel import.");
            QuadriModel quadri = Model as QuadriModel;
            ReadOptions options = imExOptions as ReadOptions;
            if (quadri == null || options == null)
            {
                return null;
            }
            quadri.GetTypeRegistryId();
            QuadriProject project = quadri.Project;
            QuadriFeatureSet model = project.GetEmptyFeatureSet();
            project.GetCompleteFeatureTypeSet();
            string filepath = imExOptions.FileInfo.FullName;

            try
            {
                Log.Info("Reading InfraModel file: " + filepath);

                // The metadata is added before the import runs, so it stays on the model even when
                // the import then throws and null is returned.
                ImExMetadata metadata = GetMetaData(options.FileInfo);
                quadri.MetaData.Add(metadata);
                IProgressItem progressItem = imExOptions.ProgressItem;
                InfraModelImporter importer = new InfraModelImporter(Log, progressItem);
                importer.Import(filepath, model);
            }
            catch (Exception e)
            {
                Log.Fatal(e.Message);
                return null;
            }
            Log.Info("Done InfraModel import.");
            // The result is the feature set that the importer filled.
            return model;
        }

        private static ImExMetadata GetMetaData(FileInfo fileInfo)
        {
            return new ImExMetadata
            {
                Format = "InfraModel",
                Filename = fileInfo.FullName,
                Version = "1.0"
            };
        }
    }
}
