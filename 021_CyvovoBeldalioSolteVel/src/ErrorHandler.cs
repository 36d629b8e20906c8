/*
 * Shows an error at once in a message box, or queues it silently in a list. Callers later read the
 * queued messages as a separate list and can empty the queue in the same call.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Cyvovo.Beldalio.SolteVel.Common;

namespace Cyvovo.Beldalio.SolteVel
{
    public class ErrorHandler : IErrorHandler
    {
        List<string> errors = new List<string>();
        public TopMostDisabler topMostDisabler;

        public void ShowMessage(string error)
        {
            MessageBox.Show(error);
        }

        public void SilentMessage(string error)
        {
            errors.Add(error);
        }

        public void ClearSilentMessages()
        {
            errors.Clear();
        }

        public List<string> GetSilentMessages()
        {
            // Reads without clearing, so repeated calls return the same accumulated messages.
            return GetSilentMessages(false);
        }

        /// <summary>
        /// Gets available errors messages.
        /// </summary>
        /// <param name="ClearSilentMessages">true to clear list please.</param>
        /// <returns>list of strings</returns>
        public List<string> GetSilentMessages(bool ClearSilentMessages)
        {
            // The copy is taken before any clearing, so the returned list keeps its messages after
            // the queue is emptied.
            var errorsCopy = new List<string>(errors.ToArray());
            if (ClearSilentMessages)
            {
                this.ClearSilentMessages();
            }
            return errorsCopy;
        }
    }
}
