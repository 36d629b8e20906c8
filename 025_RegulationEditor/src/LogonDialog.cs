namespace RegulationEditor
{
  /// <summary>
  /// Asks for the user name, password, database and text language (the logon fields of the
  /// regulation-library logon dialog; no library is asked for).
  /// </summary>
  public class LogonDialog : NPRegulationLibraryEditor.LogonDialogLib
  {
  }
}
