/*
 * Code-behind for the dialog page that calibrates drawing scales. The user picks pairs of points
 * in the active AutoCAD drawing and types the readings they stand for, and the code derives
 * horizontal and vertical scales stored under DigitMain.sDB.SCALES[0]. The click handlers lock the
 * active document and run prompt sequences through PickPoint and GetDistance. yscaleRefPoint and
 * zscaleRefPoint persist between clicks and serve as base points for later picks. They also drive
 * set_settings, which enables the Z button only after a Y calibration and the test button only
 * after a Z calibration. TestLocation then maps picked points back to distance and height using
 * the stored values.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Soundigit;

public partial class UcWpf2 : UserControl
{
    /// <summary>
    /// Each field holds the first point of the last successful calibration. It stays null until
    /// then, which keeps the dependent buttons disabled.
    /// </summary>
    public Point2d? yscaleRefPoint = null;
    public Point2d? zscaleRefPoint = null;

    // Referenssi dll:ään pitää tehdä oikein, jotta alla fokus toimisi
    [DllImport("User32.dll")]
    public static extern int SetForegroundWindow(int hWnd);
    
    AcadLib1 ar2 = new ();
    public UcWpf2()
    {
        InitializeComponent();
    }

    void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        GridDig2.DataContext = DigitMain.sDB;
        set_settings();
    }

    public void set_settings()
    {
        SetZscale.IsEnabled = yscaleRefPoint != null;
        TestLocation.IsEnabled = zscaleRefPoint != null;
        Next2.IsEnabled = true;
    }

    // Yscale:n asetus omalla referenssi pisteellä (Base pointilla) 
    // ja mittaustulosten etäisyyksillä ja syvyyksillä
    bool SetYscaleValue()
    {
        // The previous Y reference is preferred, falling back to the Z one, so the first pick can
        // start from any earlier calibration.
        Point2d? refPoint = yscaleRefPoint != null ? yscaleRefPoint
            : zscaleRefPoint != null ? zscaleRefPoint
            : null;

        Point2d? yRefPoint1 = PickPoint("Osoita diagrammin vaakasuunnan 1. referenssipiste", refPoint);
        if (yRefPoint1 == null)
        {
            return false;
        }

        // The current ScaleStart is offered as the default. A null result aborts before anything
        // in SCALES[0] is changed.
        double? scaleStartValue1 = GetDistance("1. pisteen vaakasuunnan lukema", DigitMain.sDB.SCALES[0].ScaleStart);
        if (scaleStartValue1 == null)
        {
            return false;
        }

        Point2d? yRefPoint2 = PickPoint("Osoita diagrammin vaakasuunnan 2. referenssipiste", yRefPoint1);
        if (yRefPoint2 == null)
        {
            return false;
        }

        double dx = yRefPoint2.Value.X - yRefPoint1.Value.X;
        // Two picks with equal X would divide by zero below, so the calibration is abandoned.
        if (dx == 0)
        {
            return false;
        }

        double? scaleStartValue2 = GetDistance("2. pisteen vaakasuunnan lukema", DigitMain.sDB.SCALES[0].ScaleEnd);
        if (scaleStartValue2 == null)
        {
            return false;
        }

        double dy = scaleStartValue2.Value - scaleStartValue1.Value;

        // The scale is reading change per 1000 drawing units. For example, picks at X=100 and
        // X=150 with readings 0 and 25 give 1000*25/50 = 500, which is stored after rounding with
        // +0.5.
        double Yscale = 1000.0 * (dy / dx);

        // Only the first pick is kept as the reference; TestLocation measures X offsets from
        // RefYPointX.
        DigitMain.sDB.SCALES[0].RefYPointX = yRefPoint1.Value.X;
        DigitMain.sDB.SCALES[0].RefYPointY = yRefPoint1.Value.Y;
        DigitMain.sDB.SCALES[0].Yscale = (int)(Yscale + 0.5);
        DigitMain.sDB.SCALES[0].ScaleStart = scaleStartValue1.Value;
        DigitMain.sDB.SCALES[0].ScaleEnd = scaleStartValue2.Value;
        ScaleStart.Text = scaleStartValue1.ToString()!;
        ScaleEnd.Text = scaleStartValue2.ToString()!;

        // Setting the field before set_settings is what enables the Z button.
        yscaleRefPoint = yRefPoint1;
        ar2.WriteMessage("\nYscaleRefPoint: (" + yscaleRefPoint.Value.X.ToString("F3", DigitMain.NfiAcad) + ", "
                                   + yscaleRefPoint.Value.Y.ToString("F3", DigitMain.NfiAcad) + ")\n");
        set_settings();
        return true;
    }

    // Zscale:n asetus
    private bool SetZscaleValue()
    {
        // Mirrors the Y step but prefers the previous Z reference.
        Point2d? refPoint = zscaleRefPoint != null ? zscaleRefPoint
            : yscaleRefPoint != null ? yscaleRefPoint
            : null;
        Point2d? zRefPoint1 = PickPoint("Osoita 1. korkeuden referenssipiste", refPoint);
        if (zRefPoint1 == null)
        {
            return false;
        }

        double? korkeus1 = GetDistance("1. pisteen korkeuslukema [m]", DigitMain.sDB.SCALES[0].RefKorkeus);
        if (korkeus1 == null)
        {
            return false;
        }

        Point2d? zRefPoint2 = PickPoint("Osoita toinen korkeuspiste", zRefPoint1);
        if (zRefPoint2 == null)
        {
            return false;
        }

        // No default is offered for the second height.
        double? korkeus2 = GetDistance("2. pisteen korkeuslukema [m]");
        if (korkeus2 == null)
        {
            return false;
        }

        // The vertical calibration uses Y differences; equal Y in both picks would divide by zero.
        double dy = zRefPoint2.Value.Y - zRefPoint1.Value.Y;
        if (dy == 0)
        {
            return false;
        }

        double dz = korkeus2.Value - korkeus1.Value;

        // For example, picks at Y=200 and Y=240 with heights 10 and 12 give 1000*2/40 = 50.
        double Zscale = 1000.0 * dz / dy;

        // Unlike the Y step, the first height and the rounded scale are written only to the
        // RefKorkeus and Zscale text boxes, not to SCALES[0] directly.
        DigitMain.sDB.SCALES[0].RefZPointX = zRefPoint1.Value.X;
        DigitMain.sDB.SCALES[0].RefZPointY = zRefPoint1.Value.Y;
        RefKorkeus.Text = korkeus1.ToString();
        this.Zscale.Text = ((int)(Zscale + 0.5)).ToString();
        zscaleRefPoint = zRefPoint1;

        ar2.WriteMessage("\nZscaleRefPoint: (" + zscaleRefPoint.Value.X.ToString("F3", DigitMain.NfiAcad) + ", "
                                   + zscaleRefPoint.Value.Y.ToString("F3", DigitMain.NfiAcad) + ")\n");
        set_settings();
        return true;
    }

    Point2d? PickPoint(string prompt, Point2d? basePoint)
    {
        Document dwg = Application.DocumentManager.MdiActiveDocument;
        if (dwg is null) return null;
        Editor ed = dwg.Editor;
        PromptPointOptions ppo = new("\n" + prompt + " : ");
        ppo.AllowNone = true;
        ppo.UseBasePoint = basePoint != null;
        if (basePoint != null) ppo.BasePoint = new Point3d(basePoint.Value.X, basePoint.Value.Y, 0.0);

        PromptPointResult ppr = ed.GetPoint(ppo);

        // An OK status returns the pick. Enter (None) returns the base point when one was set, so
        // the previous reference can be accepted as is. Any other status, such as Esc, gives null
        // and aborts the caller.
        return ppr.Status == PromptStatus.OK
            ? new Point2d(ppr.Value.X, ppr.Value.Y)
            : ppr.Status == PromptStatus.None && ppo.UseBasePoint ? basePoint : null;
    }

    double? GetDistance(string prompt, double? defaultValue = null)
    {
        Document dwg = Application.DocumentManager.MdiActiveDocument;
        if (dwg is null) return null;
        Editor ed = dwg.Editor;
        PromptDoubleOptions pdo = new("\n" + prompt + " : ");
        // Empty input is allowed only when a default exists; any non-OK status becomes null.
        pdo.AllowNone = defaultValue != null ? true : false;
        if (defaultValue != null) pdo.DefaultValue = defaultValue.Value;

        PromptDoubleResult ppr = ed.GetDouble(pdo);

        return ppr.Status == PromptStatus.OK
            ? (double?)ppr.Value
            : null;
    }

    void SetYscale_Click(object sender, RoutedEventArgs e)
    {
        using (new WindowHideHelper(DigitMain.DigitW))
        {
            Document dwg = Application.DocumentManager.MdiActiveDocument;
            // The lock covers only the prompting. After it is released, SendStringToExecute queues
            // COMMANDLINE to run once AutoCAD is idle, with activation on and echo off.
            using (dwg.LockDocument())
            {
                // The bool result is ignored; a cancelled calibration simply leaves the earlier
                // values in place.
                SetYscaleValue();
            }
            dwg.SendStringToExecute("COMMANDLINE ", true, false, false);
        }
    }

    void SetZscale_Click(object sender, RoutedEventArgs e)
    {
        using (new WindowHideHelper(DigitMain.DigitW))
        {
            Document dwg = Application.DocumentManager.MdiActiveDocument;
            using (dwg.LockDocument())
            {
                SetZscaleValue();
            }
            dwg.SendStringToExecute("COMMANDLINE ", true, false, false);
        }
    }

    void TestLocation_Click(object sender, RoutedEventArgs e)
    {
        using (new WindowHideHelper(DigitMain.DigitW))
        {
            Document dwg = Application.DocumentManager.MdiActiveDocument;
            using (dwg.LockDocument())
            {
#pragma warning disable CS0162 // Unreachable code detected
                const bool isDebug = true;
#pragma warning restore CS0162 // Unreachable code detected
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                PromptPointOptions ppo1 = new("\nOsoita piste: ");
                ppo1.AllowNone = true;
                ppo1.UseBasePoint = false;
                // isDebug is a constant true, so the loop runs until a pick returns a non-OK
                // status, such as Enter or Esc.
                while (isDebug)
                {
                    PromptPointResult ppr1 = ed.GetPoint(ppo1);

                    if (ppr1.Status != PromptStatus.OK)
                    {
                        break;
                    }

                    Point3d pointCoord = new(ppr1.Value.X, ppr1.Value.Y, 0);
                    ar2.WriteMessage("\nPiste : " + pointCoord.X.ToString("F3", DigitMain.NfiAcad)
                        + ","
                        + pointCoord.Y.ToString("F3", DigitMain.NfiAcad));

                    // This inverts the Y calibration. With the example above (ScaleStart 0,
                    // RefYPointX 100, Yscale 500), a pick at X=130 gives 0 + 30*500/1000 = 15.
                    double matka = DigitMain.sDB.SCALES[0].ScaleStart + ((pointCoord.X - DigitMain.sDB.SCALES[0].RefYPointX) * DigitMain.sDB.SCALES[0].Yscale / 1000.0);
                    // Height uses RefKorkeus and RefZPointY in the same way. With the Z example
                    // (RefKorkeus 10, RefZPointY 200, Zscale 50), a pick at Y=220 gives 11.
                    double korkeus = DigitMain.sDB.SCALES[0].RefKorkeus + ((pointCoord.Y - DigitMain.sDB.SCALES[0].RefZPointY) * DigitMain.sDB.SCALES[0].Zscale / 1000.0);
                    ar2.WriteMessage(" <==> " + matka.ToString("F3", DigitMain.NfiAcad)
                        + "," + korkeus.ToString("F3", DigitMain.NfiAcad));
                }
            }
            dwg.SendStringToExecute("COMMANDLINE ", true, false, false);
        }
    }

    private void BtnAllScales_Click(object sender, RoutedEventArgs e)
    {
        using (new WindowHideHelper(DigitMain.DigitW))
        {
            Document dwg = Application.DocumentManager.MdiActiveDocument;
            DocumentLock dLock = dwg.LockDocument();
            // The drawing window is brought to the foreground so that the prompts that follow
            // receive keyboard input.
            SetForegroundWindow((int)(IntPtr)dwg.Window.Handle);
            using (dLock)
            {
                // Both steps always run: a cancelled Y step still leads into the Z prompts, and
                // the button gating in set_settings does not apply here. Unlike the other
                // handlers, no COMMANDLINE is queued.
                SetYscaleValue();
                SetZscaleValue();
            }
        }
    }

    private void Previous2_Click(object sender, RoutedEventArgs e)
    {
        DigitMain.getWinProperties();
        DigitMain.Shift1();
    }

    private void Next2_Click(object sender, RoutedEventArgs e)
    {
        DigitMain.getWinProperties();
        // getWinProperties is called before every page change or hide on this page.
        DigitMain.Shift3(0);
    }

    private void Close2_Click(object sender, RoutedEventArgs e)
    {
        DigitMain.getWinProperties();
        DigitMain.DigitW.Visibility = Visibility.Hidden;
    }    
}
