/*
 * Wraps drawing geometries (points, poly-arcs, polygons and texts) so each also carries a
 * string-to-string attribute dictionary and a purpose string. Every wrapper can report itself as
 * plain base geometries, with or without Xdata, so callers can hand them on to drawing output.
 * GmlPolygon keeps a closed exterior ring and a list of interior rings, and stamps each ring with
 * the polygon id under a tag key. Its Xdata export turns each ring's attributes into string Xdata
 * under AppName. Clone copies the attribute dictionary, so a clone's entries can change without
 * touching the source.
 */
using System;
using System.Collections.Generic;
using GARNOTRO.Base.Drawing;
using VidLibNet;

namespace Cyvovo.Beldalio.GmlXmlToGarnotro {
  /// <summary>
  /// Common contract for the GML wrappers: attributes, a purpose, and a breakdown into base
  /// geometries optionally paired with Xdata.
  /// </summary>
  public interface IGmlGeometry : ICloneable {
    Dictionary<string, string> GetAttributes();
    void SetAttributes(Dictionary<string, string> data);

    void SetPurpose(string purpose);
    string GetPurpose();

    List<Geometry> GetBaseGeometries();
    List<KeyValuePair<Geometry, List<Xdata>>> GetBaseGeometriesWithXdata();
  }

  public class GmlPoint3d : Point3d, IGmlGeometry {
    private string purpose;
    /// <summary>
    /// SetAttributes stores the caller's dictionary by reference, so later changes the caller makes
    /// to it show through here.
    /// </summary>
    Dictionary<string, string> data;

    public GmlPoint3d() : base() {
      data = new Dictionary<string, string>();
    }

    public GmlPoint3d(Point3d p, string purpose)
      : base(p) {
      data = new Dictionary<string, string>();
      SetPurpose(purpose);
    }

    public Dictionary<string, string> GetAttributes() {
      return data;
    }

    public void SetAttributes(Dictionary<string, string> data) {
      this.data = data;
    }

    public void SetPurpose(string purpose) {
      this.purpose = purpose;
    }
    public string GetPurpose() {
      return purpose;
    }

    public List<Geometry> GetBaseGeometries() {
      List<Geometry> ret = new List<Geometry>();
      ret.Add(this);
      return ret;
    }

    /// <summary>
    /// A point reports an empty Xdata list; its own attribute dictionary is not turned into Xdata.
    /// </summary>
    public List<KeyValuePair<Geometry, List<Xdata>>> GetBaseGeometriesWithXdata() {
      List<KeyValuePair<Geometry, List<Xdata>>> ret = new List<KeyValuePair<Geometry, List<Xdata>>>();
      ret.Add(new KeyValuePair<Geometry, List<Xdata>>(this, new List<Xdata>()));
      return ret;
    }

    public override object Clone() {
      // The base point is cloned first and the dictionary is rebuilt from the entries, so adding
      // or removing keys on the clone leaves this instance alone.
      GmlPoint3d tmp = new GmlPoint3d(((Point3d)base.Clone()), purpose);
      tmp.SetAttributes(new Dictionary<string, string>(data));
      return tmp;
    }
  }


  public class GmlPolyArc : PolyArc, IGmlGeometry {
    private string purpose;
    Dictionary<string, string> data;

    public GmlPolyArc() : base() {
      data = new Dictionary<string, string>();
    }

    public GmlPolyArc(PolyArc p, string purpose)
      : base(p) {
      data = new Dictionary<string, string>();
      SetPurpose(purpose);
    }

    public GmlPolyArc(Arc p, string purpose)
      : base(p) {
      data = new Dictionary<string, string>();
      SetPurpose(purpose);
    }

    public Dictionary<string, string> GetAttributes() {
      return data;
    }

    public void SetAttributes(Dictionary<string, string> data) {
      this.data = data;
    }

    public void SetPurpose(string purpose) {
      this.purpose = purpose;
    }
    public string GetPurpose() {
      return purpose;
    }

    public List<Geometry> GetBaseGeometries() {
      List<Geometry> ret = new List<Geometry>();
      ret.Add(this);
      return ret;
    }

    public List<KeyValuePair<Geometry, List<Xdata>>> GetBaseGeometriesWithXdata() {
      List<KeyValuePair<Geometry, List<Xdata>>> ret = new List<KeyValuePair<Geometry, List<Xdata>>>();
      ret.Add(new KeyValuePair<Geometry, List<Xdata>>(this, new List<Xdata>()));
      return ret;
    }

    public override object Clone() {
      // Same pattern as the point clone: base geometry cloned, purpose reused, attribute entries
      // copied into a new dictionary.
      GmlPolyArc tmp = new GmlPolyArc(((PolyArc)base.Clone()), purpose);
      tmp.SetAttributes(new Dictionary<string, string>(data));
      return tmp;
    }

    /// <summary>
    /// On an empty polyline `from` is appended first as the start vertex; after that the arc is
    /// built from the chord from→to plus arcCenter and handed to Merge. Always returns 1.
    /// </summary>
    public int Append(Point3d from, Point3d arcCenter, Point3d to) {
      if (this.Count == 0)
        base.Append(from);
      Arc seg = new Arc(new Line(from, to), arcCenter);

      base.Merge(seg, true);
      return 1;
    }

    /// <summary>
    /// Returns the number of points given, which is also the number of Append calls made.
    /// </summary>
    public int Append(List<Point3d> points) {
      foreach (Point3d tmp in points) {
        base.Append(tmp);
      }
      return points.Count;
    }
  }

  public class GmlPolygon : Geometry, IGmlGeometry {
    /// <summary>
    /// Attribute keys whose value is the owning polygon's id, written onto exterior and interior
    /// rings respectively.
    /// </summary>
    public const string PolygonTag = "GML_POLYGON";
    public const string PolygonTagInterior = "GML_POLYGON_INTERIOR";

    /// <summary>
    /// Used as the application name for every Xdata item built in GetBaseGeometriesWithXdata.
    /// </summary>
    public string AppName = "KuntaGml";

    /// <summary>
    /// One shared generator for all polygons; the constructor locks on it because Random is not
    /// thread-safe.
    /// </summary>
    private static readonly Random idGenerator = new Random();

    private string purpose;
    private GmlPolyArc exterior;
    private List<GmlPolyArc> interiors;
    private Dictionary<string, string> data;
    private int polygonId;

    public GmlPolygon() {
      Random r = idGenerator;
      exterior = new GmlPolyArc();
      interiors = new List<GmlPolyArc>();
      lock (r) {
        polygonId = r.Next();
      }
      purpose = "";
      data = new Dictionary<string, string>();
    }

    /// <summary>
    /// The default constructor runs first and draws a random id, which this value then replaces.
    /// </summary>
    public GmlPolygon(int id)
      : this() {
      polygonId = id;
    }

    public Dictionary<string, string> GetAttributes() {
      return data;
    }

    public void SetAttributes(Dictionary<string, string> data) {
      this.data = data;
    }

    public void SetPurpose(string purpose) {
      this.purpose = purpose;
    }
    public string GetPurpose() {
      return purpose;
    }

    /// <summary>
    /// With a valid exterior the polygon itself is added, not the ring; interior rings are added
    /// one by one even when there is no valid exterior.
    /// </summary>
    public List<Geometry> GetBaseGeometries() {
      List<Geometry> ret = new List<Geometry>();
      if (HasExterior())
        ret.Add(this);
      foreach (GmlPolyArc interior in interiors) {
        ret.Add(interior);
      }
      return ret;
    }

    public List<KeyValuePair<Geometry, List<Xdata>>> GetBaseGeometriesWithXdata() {
      List<KeyValuePair<Geometry, List<Xdata>>> ret = new List<KeyValuePair<Geometry, List<Xdata>>>();
      List<Xdata> xdataList;
      // Without a valid exterior the result is empty and interiors are skipped, unlike
      // GetBaseGeometries.
      if (HasExterior()) {
        xdataList = new List<Xdata>();
        //add all name-value pairs as Xdata
        foreach (KeyValuePair<string, string> pair in exterior.GetAttributes()) {
          xdataList.Add(new Xdata(AppName, pair.Key, Xdata.Types.String, pair.Value));
        }
        ret.Add(new KeyValuePair<Geometry, List<Xdata>>(exterior, xdataList));
      } else
        return ret;

      foreach (GmlPolyArc interior in interiors) {
        xdataList = new List<Xdata>();
        //add all name-value pairs as Xdata
        foreach (KeyValuePair<string, string> pair in interior.GetAttributes()) {
          xdataList.Add(new Xdata(AppName, pair.Key, Xdata.Types.String, pair.Value));
        }
        ret.Add(new KeyValuePair<Geometry, List<Xdata>>(interior, xdataList));
      }
      return ret;
    }

    public object Clone() {
      // The copy gets a new random id, but rings re-added through AddExterior/AddInterior already
      // hold a tag key, so they keep the source polygon's id value.
      GmlPolygon tmp = new GmlPolygon();
      // An exterior that fails HasExterior is not copied, so the clone keeps its fresh empty ring.
      if (HasExterior())
        tmp.AddExterior(exterior);
      if (HasInteriors())
        tmp.AddInterior(interiors);
      tmp.SetAttributes(new Dictionary<string, string>(data));
      tmp.SetPurpose(purpose);
      return tmp;

    }

    public GmlPolyArc Exterior {
      get { return exterior; }
    }

    public List<GmlPolyArc> Interiors {
      get { return interiors; }
    }

    /// <summary>
    /// The ring is cloned and closed before it is stored, so the caller's instance is never kept or
    /// modified. The id tag is added only if missing. A ring with 2 or fewer vertices after closing
    /// returns 0 and leaves the current exterior in place.
    /// </summary>
    public int AddExterior(GmlPolyArc ext) {
      GmlPolyArc tmp = (GmlPolyArc)ext.Clone();
      tmp.MakeClosed();
      if (!tmp.GetAttributes().ContainsKey(PolygonTag))
        tmp.GetAttributes().Add(PolygonTag, polygonId.ToString());
      if (tmp.Count > 2) {
        exterior = tmp;
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Same rules as AddExterior, using the interior tag. Accepted rings are appended, so repeated
    /// calls add duplicates.
    /// </summary>
    public int AddInterior(GmlPolyArc interior) {
      GmlPolyArc tmp = (GmlPolyArc)interior.Clone();
      tmp.MakeClosed();
      if (!tmp.GetAttributes().ContainsKey(PolygonTagInterior))
        tmp.GetAttributes().Add(PolygonTagInterior, polygonId.ToString());
      if (tmp.Count > 2) {
        interiors.Add(tmp);
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Returns how many of the given rings were accepted; rejected ones count 0.
    /// </summary>
    public int AddInterior(List<GmlPolyArc> interiors) {
      int cnt = 0;
      foreach (GmlPolyArc interior in interiors) {
        cnt += AddInterior(interior);
      }
      return cnt;
    }

    /// <summary>
    /// Replaces the list instead of clearing it, so a list obtained earlier from Interiors keeps
    /// its old rings.
    /// </summary>
    public void ClearInterior() {
      interiors = new List<GmlPolyArc>();
    }

    /// <summary>
    /// A ring needs more than 3 vertices, or exactly 3 when the polygon is complex. For example, 3
    /// vertices with no interiors and no curves gives false, while the same ring with one interior
    /// gives true. The null check comes first because IsComplex reads exterior.HasCurves.
    /// </summary>
    public bool HasExterior() {
      if ((object)exterior != null)
        if (exterior.Count > 3 || (exterior.Count > 2 && IsComplex()))
          return true;
      return false;
    }

    public bool HasInteriors() {
      if (interiors.Count > 0)
        return true;
      return false;
    }

    /// <summary>
    /// Complex means at least one interior ring or any curved segment in the exterior.
    /// </summary>
    public bool IsComplex() {
      if (HasInteriors())
        return true;
      if (exterior.HasCurves)
        return true;
      return false;
    }

    public int Id {
      get {
        return polygonId;
      }
    }
    
    /// <summary>
    /// Applies the elevation to the exterior, when it is set, and to every interior ring; the
    /// polygon itself holds no coordinates.
    /// </summary>
    public override void SetZ(double z) {
      if (exterior != null)
        exterior.SetZ(z);
      foreach (GmlPolyArc pa in interiors) {
        pa.SetZ(z);
      }
    }
  }

  /// <summary>
  /// Text entity with GML attributes, a purpose, a block tag and a flag recording whether rotation
  /// came from properties.
  /// </summary>
  public class GmlText : AttributeText, IGmlGeometry {
    private string purpose;
    string blockTag;
    private bool rotationSetFromProperties;
    private Dictionary<string, string> data;

    public GmlText(string text, Point3d drawPoint, double height)
      : base(text, drawPoint, height) {
      data = new Dictionary<string, string>();
      purpose = "";
      blockTag = "";
      rotationSetFromProperties = false;
      // New text defaults to bottom-left justification, with the alignment point equal to the draw
      // point.
      base.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.BottomLeft;
      base.AlignmentPoint = drawPoint;
    }

    public GmlText(GARNOTRO.Base.Drawing.Entity.Text t)
      : base(t.TextString, t.InsertionPoint, t.Height) {
      data = new Dictionary<string, string>();
      purpose = "";
      blockTag = "";
      rotationSetFromProperties = false;
      base.Rotation = t.Rotation;
      base.Justify = t.Justify;
      // Falls back to the insertion point when the source text has no alignment point.
      base.AlignmentPoint = t.AlignmentPoint ?? t.InsertionPoint;
    }

    public Dictionary<string, string> GetAttributes() {
      return data;
    }

    public void SetAttributes(Dictionary<string, string> data) {
      this.data = data;
    }

    public void SetPurpose(string purpose) {
      this.purpose = purpose;
    }
    public string GetPurpose() {
      return purpose;
    }

    public string BlockTag {
      get {
        return blockTag;
      }
      set {
        blockTag = value;
      }
    }

    public List<Geometry> GetBaseGeometries() {
      List<Geometry> ret = new List<Geometry>();
      ret.Add(this);
      return ret;
    }

    public List<KeyValuePair<Geometry, List<Xdata>>> GetBaseGeometriesWithXdata() {
      List<KeyValuePair<Geometry, List<Xdata>>> ret = new List<KeyValuePair<Geometry, List<Xdata>>>();
      ret.Add(new KeyValuePair<Geometry, List<Xdata>>(this, new List<Xdata>()));
      return ret;
    }

    public object Clone() {
      // Rebuilt through the public constructor, then every other property is copied over, which
      // overrides the defaults the constructor set.
      GmlText tmp = new GmlText(this.TextString, this.InsertionPoint, this.Height);
      tmp.purpose = this.purpose;
      tmp.blockTag = this.blockTag;
      tmp.AlignmentPoint = this.AlignmentPoint;
      tmp.Justify = this.Justify;
      tmp.rotationSetFromProperties = this.rotationSetFromProperties;
      tmp.Rotation = this.Rotation;
      tmp.WidthFactor = this.WidthFactor;
      tmp.SetAttributes(new Dictionary<string, string>(data));
      return tmp;
    }

    /// <summary>
    /// Only stored and copied by Clone here; nothing in this class reads it to change rotation.
    /// </summary>
    public bool RotationSetFromProperties {
      get {
        return rotationSetFromProperties;
      }
      set {
        rotationSetFromProperties = value;
      }
    }
  }
}
