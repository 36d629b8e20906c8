using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using SolteVel.Stabilization.Properties;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// The prompts and view changes that the stabilization tools ask of the drawing editor, and
    /// the window calls that bring the drawing forward while a dialog waits for a pick.
    /// </summary>
    static class clsAcadInteraction
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        private static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The desktop window; IntPtr.Zero where the window library is not there. The window calls
        /// below do nothing then.
        /// </summary>
        public static IntPtr MyGetDesktopWindow()
        {
            try
            {
                return GetDesktopWindow();
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        public static void MyPaintWindow(IntPtr hWnd)
        {
            try
            {
                UpdateWindow(hWnd);
            }
            catch (Exception)
            {
            }
        }

        public static void MySetForegroundWindow(IntPtr hWnd)
        {
            try
            {
                SetForegroundWindow(hWnd);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks for a polyline to be the area outline. Enter or cancel gives null.
        /// </summary>
        public static Polyline selectAreaPolyline(clsTransaction tr)
        {
            PromptEntityOptions peo = new PromptEntityOptions("\n" + Resources.SELECT_POLYLINE);
            peo.SetRejectMessage("\n" + Resources.ERROR_NO_AREA_PLINE);
            peo.AddAllowedClass(typeof(Polyline), true);
            peo.AllowNone = true;
            PromptEntityResult per = tr.Document.Editor.GetEntity(peo);
            if (per.Status != PromptStatus.OK)
            {
                return null;
            }
            return tr.GetObject(per.ObjectId, OpenMode.ForRead) as Polyline;
        }

        /// <summary>
        /// Asks for the line that gives the pattern direction. Cancel gives null.
        /// </summary>
        public static Line selectDirectionPolyline(clsTransaction tr)
        {
            PromptEntityOptions peo = new PromptEntityOptions("\n" + Resources.SPECIFY_DIRECTION);
            peo.SetRejectMessage("\n" + Resources.ERROR_NO_DIRECTION_LINE);
            peo.AddAllowedClass(typeof(Line), true);
            PromptEntityResult per = tr.Document.Editor.GetEntity(peo);
            if (per.Status != PromptStatus.OK)
            {
                return null;
            }
            return tr.GetObject(per.ObjectId, OpenMode.ForRead) as Line;
        }

        /// <summary>
        /// Asks for the position of a manually added column; null when the user ends or cancels.
        /// </summary>
        public static Point3d? addColumnManually(clsTransaction tr)
        {
            PromptPointOptions ppo = new PromptPointOptions("\n" + Resources.PICK_MANUAL_COLUMN_POSITION);
            ppo.AllowNone = true;
            PromptPointResult ppr = tr.Document.Editor.GetPoint(ppo);
            if (ppr.Status != PromptStatus.OK)
            {
                return null;
            }
            return ppr.Value;
        }

        /// <summary>
        /// Asks for an entity and gives the id of its layer; ObjectId.Null when nothing is picked.
        /// </summary>
        public static ObjectId selectObjectToDefinecSurfaceLayer(clsTransaction tr)
        {
            PromptEntityOptions peo = new PromptEntityOptions("\n" + Resources.SELECT_ENTITY_TO_DETECT_LAYER_FROM);
            PromptEntityResult per = tr.Document.Editor.GetEntity(peo);
            if (per.Status != PromptStatus.OK)
            {
                return ObjectId.Null;
            }
            Entity ent = tr.GetObject(per.ObjectId, OpenMode.ForRead) as Entity;
            if (ent == null)
            {
                return ObjectId.Null;
            }
            return ent.LayerId;
        }

        /// <summary>
        /// Sets the current view to show the box from min to max, or, with centerOnly, only moves
        /// the view's centre to the middle of the box and keeps its size.
        /// </summary>
        public static void ZoomWin(clsTransaction tr, Editor ed, Point3d min, Point3d max, bool centerOnly)
        {
            using (ViewTableRecord view = ed.GetCurrentView())
            {
                view.CenterPoint = new Point2d((min.X + max.X) / 2, (min.Y + max.Y) / 2);
                if (!centerOnly)
                {
                    view.Width = max.X - min.X;
                    view.Height = max.Y - min.Y;
                }
                ed.SetCurrentView(view);
            }
        }
    }
}
