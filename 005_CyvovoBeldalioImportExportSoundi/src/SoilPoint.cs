using Cyvovo.Core.Math;

namespace Cyvovo.Beldalio.ImportExport.Soundings
{
    /// <summary>
    /// A sketch symbol of a sounding: a soil layer, the method or the termination, at its point,
    /// with a line down to the layer's end where it has one.
    /// </summary>
    internal class SoilPoint
    {
        public SoilPoint(string soilCode, string soilCodeAttributeName, Point3D symbolPt)
        {
            SoilCode = soilCode;
            SoilCodeAttributeName = soilCodeAttributeName;
            SymbolPt = symbolPt;
        }

        public string SoilCode { get; }

        public string SoilCodeAttributeName { get; }

        public string MethodCode { get; set; }

        public Point3D SymbolPt { get; }

        public Point3D? LineEndPt { get; set; }
    }
}
