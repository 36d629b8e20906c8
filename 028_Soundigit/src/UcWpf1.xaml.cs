/*
 * Code-behind for the dialog page where the user picks a file. It binds GridDig1 to DigitMain.sDB
 * and enables Next only while Common[0].FileName is non-empty. Close and Next both call
 * DigitMain.getWinProperties first; Close then hides DigitW, and Next calls Shift2.
 */
using System.Windows;
using System.Windows.Controls;

namespace Soundigit;

public partial class UcWpf1 : UserControl
{
    public UcWpf1()
    {
        InitializeComponent();
    }

    void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        GridDig1.DataContext = DigitMain.sDB;
        chkNext1();
    }

    void chkNext1()
    {
        Next1.IsEnabled = DigitMain.sDB.Common[0].FileName != string.Empty;
    }

    private void Close1_Click(object sender, RoutedEventArgs e)
    {
        DigitMain.getWinProperties();
        DigitMain.DigitW.Visibility = Visibility.Hidden;
    }

    private void Next1_Click(object sender, RoutedEventArgs e)
    {
        DigitMain.getWinProperties();
        DigitMain.Shift2();
    }

    private void Browse_Click(object sender, RoutedEventArgs e)
    {
        // OverwritePrompt is turned off, so an existing file can be chosen without a confirmation
        // prompt. A file name that is already set seeds the dialog's name and folder.
        System.Windows.Forms.SaveFileDialog dlg = new()
        {
            Filter = "Beldalio Soundings files (*.npinf) | *.npinf|SQD files (*.sqd)|*.SQD"
        };
        string fn = DigitMain.sDB.Common[0].FileName;
        dlg.OverwritePrompt = false;

        if (fn != string.Empty)
        {
            dlg.FileName = System.IO.Path.GetFileName(fn);
            dlg.InitialDirectory = System.IO.Path.GetDirectoryName(fn);
        }
        // Cancelling leaves FileName, the text box and Next untouched.
        if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return;
        }

        // The chained assignment updates the model and the text box together, and chkNext1 then
        // re-evaluates Next.
        filename.Text = DigitMain.sDB.Common[0].FileName = dlg.FileName;

        chkNext1();
    }

    private void OldFormat_Click(object sender, RoutedEventArgs e)
    {
        // Only the label text changes here; OldFormat's checked state picks which format name is
        // shown.
        FOverno.Text = OldFormat.IsChecked == true
            ? "Infra-Model 1.0"
            : "Infra-Model 2.1";
    }
}
