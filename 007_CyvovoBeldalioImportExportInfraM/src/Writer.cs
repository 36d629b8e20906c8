/*
 * Export writer for InfraModel that writes nothing: OnWrite logs an error and returns false for
 * any options.
 */
using log4net;

using Cyvovo.Core.IO;
using Cyvovo.Core.Model;
using Cyvovo.Core.UI.Progress;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    public class Writer : ImExFormatWriterBase
    {
        public override void Dispose()
        {
        }

        public ILog Log => LogManager.GetLogger(GetType().Module.FullyQualifiedName);

        public override bool OnWrite(ImExFormatAdapterOptionsBase imExOptions)
        {
            Log.Error("Writer for InfraModel export hasn't been implemented.");

            return false;
        }
    }
}
