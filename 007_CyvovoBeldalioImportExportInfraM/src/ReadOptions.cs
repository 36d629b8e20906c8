/*
 * Declares the option type that Reader requires; it adds nothing to ReadOptionsBase.
 */
using log4net;

using Cyvovo.Core.IO;
using Cyvovo.Beldalio.Core;
using Cyvovo.Beldalio.Tools;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    class ReadOptions: ReadOptionsBase
    {
    }
}
