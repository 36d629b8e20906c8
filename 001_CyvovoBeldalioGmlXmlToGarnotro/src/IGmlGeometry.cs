/*
 * Common contract for the GML geometry types: clonable, with string attributes, a purpose tag and
 * conversion to base geometries, optionally paired with Xdata.
 */
using System;
using System.Collections.Generic;
using VidLibNet;

namespace Cyvovo.Beldalio.GmlXmlToGarnotro
{
    public interface IGmlGeometry : ICloneable
    {
        Dictionary<string, string> GetAttributes();
        void SetAttributes(Dictionary<string, string> data);

        List<Geometry> GetBaseGeometries();
        List<KeyValuePair<Geometry, List<GARNOTRO.Base.Drawing.Xdata>>> GetBaseGeometriesWithXdata();
        void SetPurpose(string purpose);
        string GetPurpose();
    }

}
