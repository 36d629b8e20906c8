using System;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// A transfer file line that TransferFileReader could not read; the message tells the line.
	/// </summary>
	public class TransferFileReaderException : Exception
	{
		public TransferFileReaderException(string message)
			: base(message)
		{
		}
	}
}
