using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace GARNOTRO.Base
{
    internal partial class AcadDrawer
    {
    }
}
