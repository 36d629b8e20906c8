using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace NetworkMap
{
  /// <summary>
  /// Shows the progress of a long read or draw on the host's progress meter, and tells the caller
  /// to stop once the user has pressed Esc.
  /// </summary>
  internal class LongOperationManager : IDisposable
  {
    private ProgressMeter m_meter = new ProgressMeter();
    private string m_message;
    private bool m_isStarted;
    private bool m_isUserBreak;

    internal LongOperationManager(string message)
    {
      m_message = message;
    }

    internal void SetTotalOperations(int totalOperations)
    {
      m_meter.SetLimit(totalOperations);
      m_meter.Start(m_message);
      m_isStarted = true;
    }

    /// <summary>
    /// One operation done. False once the user has broken the run; the caller then stops.
    /// </summary>
    internal bool Tick()
    {
      if (m_isUserBreak || HostApplicationServices.Current.UserBreak())
      {
        m_isUserBreak = true;
        return false;
      }

      m_meter.MeterProgress();
      return true;
    }

    public void Dispose()
    {
      if (m_isStarted)
        m_meter.Stop();
      m_isStarted = false;
      m_meter.Dispose();
    }
  }
}
