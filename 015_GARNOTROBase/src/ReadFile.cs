/*
 * Registers an AutoCAD command that opens ReadFileForm as a modal WPF window owned by the AutoCAD
 * main window.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace GARNOTRO.Base
{
    public class ReadFile
    {
        [CommandMethod("VNNPFVP_ReadFile")]
        public static void ReadNewFile()
        {
            ReadFileForm rff = new ReadFileForm();
            System.Windows.Window readFileWindow = rff;

            Application.ShowModalWindow(Application.MainWindow.Handle, readFileWindow, false);
        }
    }
}
