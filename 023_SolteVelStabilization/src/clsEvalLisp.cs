/*
 * Bridges .NET code to AutoLISP and externally defined functions in AutoCAD. Each geo_* wrapper
 * builds a ResultBuffer whose first item is the function name, followed by typed arguments.
 * InvokeLisp passes that buffer to acedInvoke and wraps the native result list as a managed
 * ResultBuffer. The callers then reduce the status and result to a bool, an error string or
 * points. AcadEvalLisp instead evaluates a whole expression string, and test and PrintResbuf show
 * that result on the command line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;

using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.ApplicationServices;

namespace SolteVel.Stabilization
{
    class clsEvalLisp
    {
        /// <summary>
        /// Sets stat to acedInvoke's return code and returns a buffer only when that code is RTNORM
        /// and the result pointer is non-null; every other outcome returns null. If an exception is
        /// thrown before acedInvoke assigns stat, stat keeps the caller's value, and the message is
        /// written to the active editor.
        /// </summary>
        public static ResultBuffer InvokeLisp(ResultBuffer args, ref int stat)
        {
            try
            {
                IntPtr resPtr;
                // The native resbuf chain behind args is read during the call, so args must stay
                // alive until acedInvoke returns.
                stat = acedInvoke(args.UnmanagedObject, out resPtr);
                if (stat == RTNORM && resPtr != IntPtr.Zero)
                {
                    // Passing true makes the managed wrapper own the native list, so disposing the
                    // returned buffer frees it.
                    return (ResultBuffer)DisposableWrapper.Create(typeof(ResultBuffer), resPtr, true);
                }
            }
            catch (System.Exception e)
            {
                acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\r\nCatched an error:" + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns true exactly when the call reports RTNORM; the returned values are not read. Any
        /// exception is swallowed and yields false.
        /// </summary>
        public static bool geo_setdebugoutput(short nMode, short nLevel)
        {
            try
            {

                ResultBuffer args = new ResultBuffer();
                int status = 0;
                args.Add(new TypedValue((int)LispDataType.Text, "geo_setdebugoutput"));
                args.Add(new TypedValue((int)LispDataType.Int16, nMode));
                args.Add(new TypedValue((int)LispDataType.Int16, nLevel));
                ResultBuffer rb;
                rb = InvokeLisp(args, ref status);
                if (status == RTNORM)
                {
                    return true;
                }
                else
                    if (rb != null)
                        rb.Dispose();
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Failure is only reported on the command line, so callers cannot detect it. Any result
        /// buffer is disposed in both cases.
        /// </summary>
        public static void geo_setparameters(double maxDist)
        {
            ResultBuffer args = new ResultBuffer();
            int status = 0;
            args.Add(new TypedValue((int)LispDataType.Text, "geo_setparameters"));
            args.Add(new TypedValue((int)LispDataType.Double, maxDist));

            ResultBuffer rb = InvokeLisp(args, ref status);
            if (status != RTNORM)
            {
                acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("geo_setparameters call failed, may be too old version of dll ?");
            }

            if (rb != null)
                rb.Dispose();

            return;
        }

        // Generate surface from entities found on layer
        public static string geo_getsurface(clsTransaction tr, short index, string layername)
        {
            // Get number of points and connections we have for model space
            int via_points = 0, via_faces = 0, mesh_faces = 0;
            // A count only includes entities whose layer id is valid and whose layer name equals
            // layername exactly, with case-sensitive string comparison.
            foreach (var o in tr.modelSpaceObjects(typeof(DBPoint)))
            {
                var n = o as DBPoint;
                if (n != null)
                    if (n.LayerId.IsValid && n.Layer == layername)
                        via_points++;
            }
            foreach (var o in tr.modelSpaceObjects(typeof(Face)))
            {
                var n = o as Face;
                if (n != null)
                    if (n.LayerId.IsValid && n.Layer == layername)
                        via_faces++;
            }
            foreach (var o in tr.modelSpaceObjects(typeof(PolyFaceMesh)))
            {
                var n = o as PolyFaceMesh;
                if (n != null)
                    if (n.LayerId.IsValid && n.Layer == layername)
                        mesh_faces++;
            }
            // Stops early unless the layer holds at least three points, one face or one polyface
            // mesh. For example, two points and no faces give the error, while two points and one
            // face proceed.
            if (via_points < 3 && via_faces < 1 && mesh_faces < 1)
                return SolteVel.Stabilization.Properties.Resources.ERROR_NOT_ENOUGH_POINTS_ON_TOP_LAYER;

            try
            {
                ResultBuffer args = new ResultBuffer();
                int status = 0;
                args.Add(new TypedValue((int)LispDataType.Text, "geo_getsurface"));
                args.Add(new TypedValue((int)LispDataType.Int16, index));
                args.Add(new TypedValue((int)LispDataType.Text, layername));
                ResultBuffer rb;
                rb = InvokeLisp(args, ref status);
                // An empty string means success; any non-empty return is an error message. A null
                // result despite RTNORM prints a note and then falls through to the generic error.
                if (status == RTNORM)
                {
                    if (rb == null)
                    {
                        acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\r\nNull returned.");
                    }
                    else
                        return "";
                }
                else
                    if (rb != null)
                        rb.Dispose();
            }
            catch (System.Exception)
            {

            }

            return "Error creating surfaces.";
        }


        /// <summary>
        /// The caller supplies the full argument list, function name included. The return value is
        /// the number of 3D points found in the result. Only the first two are stored, into pt1 and
        /// pt2, so the count can exceed two. It returns 0 on failure or a null result.
        /// </summary>
        public static int test_geo_interpolatepointFaster(ResultBuffer args, ref Point3d pt1, ref Point3d pt2)
        {
            // Send the request:
            try
            {
                int status = 0;
                ResultBuffer rb;
                rb = InvokeLisp(args, ref status);
                if (status == RTNORM)
                {

                    if (rb == null)
                        return 0;
                    else
                    {
                        int i = 0;
                        var enu = rb.GetEnumerator();
                        while (enu.MoveNext())
                        {
                            var tv = enu.Current;
                            // Items of other types are skipped without advancing i. For example, a
                            // result holding a point a, a short, then points b and c returns 3
                            // with pt1 = a and pt2 = b.
                            if ((int)tv.TypeCode == RT3DPOINT)
                            {
                                var p = (Point3d)tv.Value;
                                switch (i)
                                {
                                    case 0: pt1 = p; break;
                                    case 1: pt2 = p; break;
                                }
                                i++;
                            }
                        }
                        return i;
                    }
                }
                else
                    if (rb != null)
                        rb.Dispose();
            }
            catch (System.Exception)
            {
            }
            return 0;
        }
        /// <summary>
        /// Appends every 3D point in the result to out_points without clearing it, so the caller
        /// must pass an existing list. Returns true on RTNORM with a non-null result even if no
        /// points were found.
        /// </summary>
        public static bool test_geo_interpolatepoint(int nOne, int nTwo, Point3d point, ref List<Point3d> out_points)
        {
            try
            {
                ResultBuffer args = new ResultBuffer();
                int status = 0;
                args.Add(new TypedValue((int)LispDataType.Text, "geo_interpolatepoint"));
                args.Add(new TypedValue((int)LispDataType.Int32, nOne));
                args.Add(new TypedValue((int)LispDataType.Int32, nTwo));
                args.Add(new TypedValue((int)LispDataType.Point3d, point));
                ResultBuffer rb;
                rb = InvokeLisp(args, ref status);
                if (status == RTNORM)
                {

                    if (rb == null)
                        return false;
                    else
                    {
                        var enu = rb.GetEnumerator();
                        while (enu.MoveNext())
                        {
                            var tv = enu.Current;
                            if ((int)tv.TypeCode == RT3DPOINT)
                            {
                                var p = (Point3d)tv.Value;
                                out_points.Add(p);
                            }
                        }
                        return true;
                    }
                }
                else
                    if (rb != null)
                        rb.Dispose();
            }
            catch (System.Exception)
            {
               
            }
            return false;
        }

        public static void test()
        {
            var prs = acadApp.DocumentManager.MdiActiveDocument.Editor.GetString("\nEnter lisp expression: ");
            // RTNORM has the same value as PromptStatus.OK, so this accepts only a normally
            // completed prompt; an empty string is then ignored.
            if (prs.Status == (PromptStatus)RTNORM)
            {
                if (prs.StringResult != "")
                {
                    var rb = AcadEvalLisp(prs.StringResult);
                    if (rb != null)
                    {
                        PrintResbuf(rb);
                    }
                    else
                        acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nError in evaluation");
                }
            }
        }

        /// <summary>
        /// The status code from acedEvaluateLisp is ignored; success is judged only by a non-null
        /// result pointer. If wrapping that pointer throws, the exception is swallowed and null is
        /// returned.
        /// </summary>
        public static ResultBuffer AcadEvalLisp(string arg)
        {
            IntPtr pLangS;
            acedEvaluateLisp(arg, out pLangS);

            if (pLangS != IntPtr.Zero)
            {
                try
                {
                    return DisposableWrapper.Create(typeof(ResultBuffer), pLangS, true) as ResultBuffer;
                }
                catch
                { }
            }
            else
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Maps result type codes to their constant names for display. Unknown codes fall back to
        /// their number, so 5100 prints as "5100".
        /// </summary>
        public static string getTypeCodeString(int nCode)
        {
            switch (nCode)
            {
                case RTNONE: return "RTNONE";
                case RTREAL: return "RTREAL";
                case RTPOINT: return "RTPOINT";
                case RTSHORT: return "RTSHORT";
                case RTANG: return "RTANG";
                case RTSTR: return "RTSTR";
                case RTENAME: return "RTENAME";
                case RTPICKS: return "RTPICKS";
                case RTORINT: return "RTORINT";
                case RT3DPOINT: return "RT3DPOINT";
                case RTLONG: return "RTLONG";
                case RTVOID: return "RTVOID";
                case RTLB: return "RTLB";
                case RTLE: return "RTLE";
                case RTDOTE: return "RTDOTE";
                case RTNIL: return "RTNIL";
                case RTDXF0: return "RTDXF0";
                case RTT: return "RTT";
                case RTRESBUF: return "RTRESBUF";
                default: return nCode.ToString();
            }
        }

        /// <summary>
        /// Collects every item into one string, as its bracketed type name followed by its value,
        /// and writes that string once before a closing marker line.
        /// </summary>
        public static void PrintResbuf(ResultBuffer rb)
        {
            string s = "\nRESULTS";

            // Step over each value...
            var rbArray = rb.GetEnumerator();
            while (rbArray.MoveNext())
            {
                var tv = rbArray.Current;
                s += "\n[" + getTypeCodeString(tv.TypeCode) + "] " + Convert.ToString(tv.Value);
                s += "\n";
            }
            acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(s);
            acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n--Done-----------------------");
        }

        /// <summary>
        /// Result type codes as they appear in TypedValue.TypeCode of returned buffers.
        /// </summary>
        public const int RTNONE = 5000;
        public const int RTREAL = 5001;
        public const int RTPOINT = 5002;
        public const int RTSHORT = 5003;
        public const int RTANG = 5004;
        public const int RTSTR = 5005;
        public const int RTENAME = 5006;
        public const int RTPICKS = 5007;
        public const int RTORINT = 5008;
        public const int RT3DPOINT = 5009;
        public const int RTLONG = 5010;
        public const int RTVOID = 5014;
        public const int RTLB = 5016;
        public const int RTLE = 5017;
        public const int RTDOTE = 5018;
        public const int RTNIL = 5019;
        public const int RTDXF0 = 5020;
        public const int RTT = 5021;
        public const int RTRESBUF = 5023;
        /// <summary>
        /// Status codes returned by acedInvoke and acedEvaluateLisp; only RTNORM means success.
        /// </summary>
        public const int RTNORM = 5100;
        public const int RTERROR = -5001;
        public const int RTCAN = -5002;
        public const int RTREJ = -5003;
        public const int RTFAIL = -5004;
        public const int RTKWORD = -5005;
        public const int RTINPUTTRUNCATED = -5008;
        /// <summary>
        /// Both native entry points below are loaded from this library.
        /// </summary>
        const string _fileName = "accore.dll";

        /// <summary>
        /// CharSet.Unicode passes the expression as a wide string. The native function allocates
        /// the result list and returns it through the out pointer.
        /// </summary>
        [DllImport(_fileName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedEvaluateLisp@@YAHPEB_WAEAPEAUresbuf@@@Z")]
        [SuppressUnmanagedCodeSecurity]
        static extern int acedEvaluateLisp(string lispLine, out IntPtr result);


        /// <summary>
        /// Takes the native resbuf list behind a ResultBuffer and returns the called function's
        /// result list through the out pointer.
        /// </summary>
        [DllImport(_fileName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "acedInvoke")]
        [SuppressUnmanagedCodeSecurity]
        static extern int acedInvoke(IntPtr args, out IntPtr result);


    }
}
