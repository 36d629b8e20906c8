// Stand-in for the road sign application that runs beside the CAD host: its traffic sign plate
// entity (a sign code at a point, with the code of the layer the sign belongs to) and the Lisp
// function milerex_garnotro_get_rs_data that tells a plate's data. Load it with NETLOAD before a
// drawing holding plates is opened.
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace GarnotroRoadSigns
{
    [DxfName("TRAFFIC SIGN PLATE")]
    public class TrafficSignPlate : Entity
    {
        private Point3d position;
        private string signCode = "";
        private string layerCode = "";

        public Point3d Position { get => position; set => position = value; }
        public string SignCode { get => signCode; set => signCode = value ?? ""; }
        public string LayerCode { get => layerCode; set => layerCode = value ?? ""; }

        internal override Point3d? NearestPoint(Point3d p) => position;
    }

    public class RoadSignFunctions
    {
        /// <summary>
        /// (milerex_garnotro_get_rs_data ename): for a sign plate the list (type handle x y z layer-code
        /// sign-code "X=x, Y=y"), nil for anything else.
        /// </summary>
        [LispFunction("milerex_garnotro_get_rs_data")]
        public ResultBuffer GetRoadSignData(ResultBuffer args)
        {
            var values = args?.AsArray();
            if (values == null || values.Length == 0 || !(values[0].Value is ObjectId id)) return null;
            using (var tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                if (!(tr.GetObject(id, OpenMode.ForRead) is TrafficSignPlate plate)) return null;
                var p = plate.Position;
                return new ResultBuffer(Text(plate.GetRXClass().DxfName), Text(plate.Handle.ToString()), Text(F(p.X)), Text(F(p.Y)), Text(F(p.Z)),
                    Text(plate.LayerCode), Text(plate.SignCode), Text("X=" + F(p.X) + ", Y=" + F(p.Y)));
            }
        }

        private static TypedValue Text(string s) => new TypedValue((int)LispDataType.Text, s);

        private static string F(double d) => d.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
