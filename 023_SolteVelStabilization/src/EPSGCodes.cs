/*
 * Declares part of the internal partial class EPSGCodes, with a public parameterless constructor.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using AcadDb = Autodesk.AutoCAD.DatabaseServices;
using SolteVel.Stabilization;

namespace SolteVel.Stabilization
{
    internal partial class EPSGCodes
    {
        /// <summary>
        /// The body is empty, so this constructor performs no setup of its own.
        /// </summary>
        public EPSGCodes()
        {
        }
    }
}
