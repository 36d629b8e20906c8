/*
 * Models one stabilization area in an AutoCAD drawing: a boundary polyline, an optional MText
 * label with the area code, an optional direction line, two layer references and a set of pattern
 * and size parameters. The links between these objects live in extended data. The area polyline
 * carries the HANDLE record, and the linked objects carry HANDLE_OWNER pointing back to the area's
 * handle. getAreasFromDrawing rebuilds every area from that data, WriteXdata saves one area back,
 * and the erase and update methods find linked objects by matching HANDLE_OWNER. Most methods open
 * their own clsTransaction; the select and create methods work inside the caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using SolteVel.Stabilization.Properties;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// Holds the state of one area between drawing reads and writes. Object links are kept as
    /// ObjectIds and turned into handle strings only when the extended data is written or compared.
    /// </summary>
    public class clsStabilization
    {
        #region externals
        /// <summary>
        /// P/Invoke declaration of the native acedGrDraw entry point exported by acad.exe, taking
        /// two points as double arrays, a color index and a highlight flag.
        /// </summary>
        [DllImport("acad.exe", EntryPoint = "acedGrDraw")]
        public static extern int acedGrDraw(double[] ptFrom, double[] ptTo, int col, int hl);
        #endregion

        #region vars
        /// <summary>
        /// Column circles placed automatically for this area, keyed by circle handle;
        /// getAreasFromDrawing fills it when asked to read column data.
        /// </summary>
        public Dictionary<clsCircleHandle, clsColumnData> dictAutomaticColumnData =
            new Dictionary<clsCircleHandle, clsColumnData>();
        /// <summary>
        /// Column circles whose MANUALLY_ADDED extended data is non-empty, kept apart from the
        /// automatic ones.
        /// </summary>
        public Dictionary<clsCircleHandle, clsColumnData> dictManualColumnData = new Dictionary<clsCircleHandle, clsColumnData>();
        /// <summary>
        /// Raw column count text; the ColumnCount getter turns null into "".
        /// </summary>
        private string _columnCount = "";
        /// <summary>
        /// The boundary polyline; its handle is this area's identity and the HANDLE_OWNER value of
        /// every linked object.
        /// </summary>
        private ObjectId _idAreaPolyline = ObjectId.Null;
        private ObjectId _idAreaCodeMtext = ObjectId.Null;
        private ObjectId _idDirectionLine = ObjectId.Null;
        #endregion

        #region props
        public double Area { get; set; }

        /// <summary>
        /// The getter never returns null, so callers such as getNextAreaCode can read Length
        /// without a null check.
        /// </summary>
        public string AreaCode { get { return _areacode == null ? "" : _areacode; } set { _areacode = value; } }
        private string _areacode = "";
        
        public string ColumnCount { get { return String.IsNullOrEmpty(_columnCount) ? "" : _columnCount; } set { _columnCount = value; } }

        public bool Visibility { get; set; }
        public bool Show3D { get; set; }

        /// <summary>
        /// Starts true so a freshly built area counts as needing an update, until the loading
        /// constructor overwrites it from stored data.
        /// </summary>
        public bool Dirty { get { return _dirty; } set { _dirty = value; } }
        private bool _dirty = true;
        
        public string Error { get; set; }

        /// <summary>
        /// Nullable so a value that was never entered stays null through a save and reload, rather
        /// than becoming 0.
        /// </summary>
        public double? Diameter { get; set; }
        public double? ShearStrength { get; set; }
        public double? AdjustHeightBtm { get; set; }
        public double? AdjustHeightTop { get; set; }

        /// <summary>
        /// Pattern dimensions, saved and read under the A_FLOAT to D_FLOAT keys.
        /// </summary>
        public double? A { get; set; }
        public double? B { get; set; }
        public double? C { get; set; }
        public double? D { get; set; }
        
        public clsConst.eStablizationPattern Pattern { get; set; }


        private ObjectId _idToplayer = ObjectId.Null;
        private ObjectId _idBottomLayer = ObjectId.Null;

        #endregion

        #region constructor

        /// <summary>
        /// Used for a new area that is not yet in the drawing; all object ids stay Null until the
        /// select methods fill them.
        /// </summary>
        public clsStabilization()
        {
            Dirty = true;
            Visibility = true;
        }

        /// <summary>
        /// Rebuilds an area from values read out of extended data. Handles are resolved to
        /// ObjectIds in a short transaction of its own. Nullable flags count as true only when they
        /// are exactly true, so a missing flag gives false here.
        /// </summary>
        public clsStabilization(double dArea, string sColumnCount, bool? bDirty_, string sAreaPolylineHandle,
            string sAreaCodeMtextHandle, string sDirectionPolylineHandle, bool? visible_, bool? show3d_, string areacode,
            string sTopLayerHandle, string sBottomLayerHandle, string sPattern, double? Diameter_, double? ShearStrength_, 
            double? AdjustHeightBtm_, double? AdjustHeightTop_, double? A_, double? B_, double? C_, double? D_)
        {
            Area = dArea;
            ColumnCount = sColumnCount;
            
            using (var tr = new clsTransaction())
            {
                _idAreaPolyline = tr.GetObjectId(sAreaPolylineHandle);
                _idAreaCodeMtext = tr.GetObjectId(sAreaCodeMtextHandle);
                _idDirectionLine = tr.GetObjectId(sDirectionPolylineHandle);

                _idToplayer = tr.GetObjectId(sTopLayerHandle);
                _idBottomLayer = tr.GetObjectId(sBottomLayerHandle);
            }

            // Unlike the default constructor, a stored dirty flag of null or false leaves the area
            // clean.
            Dirty = bDirty_ == true;
            Visibility = visible_ == true;
            Show3D = show3d_ == true;
            AreaCode = areacode;

            this.Diameter = Diameter_;
            this.ShearStrength = ShearStrength_;
            this.AdjustHeightTop = AdjustHeightTop_;
            this.AdjustHeightBtm = AdjustHeightBtm_;

            this.A = A_;
            this.B = B_;
            this.C = C_;
            this.D = D_;

            // Matches the stored text against the enum member names, ignoring case, so "KSQUARE"
            // and "kSquare" both give kSquare. A null, empty or unknown name leaves Pattern at the
            // enum's default value.
            if (!String.IsNullOrEmpty(sPattern))
            {
                var sPatternLower = sPattern.ToLower();
                if (sPatternLower == clsConst.eStablizationPattern.kSquare.ToString().ToLower())
                {
                    this.Pattern = clsConst.eStablizationPattern.kSquare;
                }
                else if (sPatternLower == clsConst.eStablizationPattern.kRectangle.ToString().ToLower())
                {
                    this.Pattern = clsConst.eStablizationPattern.kRectangle;
                }
                else if (sPatternLower == clsConst.eStablizationPattern.kTriangle.ToString().ToLower())
                {
                    this.Pattern = clsConst.eStablizationPattern.kTriangle;
                }
                else if (sPatternLower == clsConst.eStablizationPattern.kTriangleIsoSceles.ToString().ToLower())
                {
                    this.Pattern = clsConst.eStablizationPattern.kTriangleIsoSceles;
                }
                else if (sPatternLower == clsConst.eStablizationPattern.kLamella.ToString().ToLower())
                {
                    this.Pattern = clsConst.eStablizationPattern.kLamella;
                }
                else if (sPatternLower == clsConst.eStablizationPattern.kStencil.ToString().ToLower())
                {
                    this.Pattern = clsConst.eStablizationPattern.kStencil;
                }
                else if (sPatternLower == clsConst.eStablizationPattern.kNotSelected.ToString().ToLower())
                {
                    this.Pattern = clsConst.eStablizationPattern.kNotSelected;
                }
            }
        }
        /// <summary>
        /// Same as the string-pattern constructor, but takes the pattern as an enum. It passes null
        /// for the pattern text so the chain skips parsing, then assigns the given value.
        /// </summary>
        public clsStabilization(double dArea, string sColumnCount, bool? bDirty_, string sAreaPolylineHandle,
            string sAreaCodeMtextHandle, string sDirectionPolylineHandle, bool? visible_, bool? show3d_, string areacode,
            string sTopLayerHandle, string sBottomLayerHandle, clsConst.eStablizationPattern pattern, double? Diameter_, double? ShearStrength_,
            double? AdjustHeightBtm_, double? AdjustHeightTop_, double? A_, double? B_, double? C_, double? D_)
            : this(dArea, sColumnCount, bDirty_, sAreaPolylineHandle, sAreaCodeMtextHandle, sDirectionPolylineHandle,
            visible_, show3d_,
            areacode, sTopLayerHandle, sBottomLayerHandle, null, Diameter_, ShearStrength_, AdjustHeightBtm_,
            AdjustHeightTop_,A_,B_,C_,D_)
        {
            this.Pattern = pattern;
        }
        #endregion


        /// <summary>
        /// Passes the caller's transaction through to the shared interaction helper and returns the
        /// picked point, or null.
        /// </summary>
        public Point3d? addColumnManually(clsTransaction tr)
        {
            return clsAcadInteraction.addColumnManually(tr);
        }


        /// <summary>
        /// Zooms the active view to the bounding box of the area polyline, or only centers on it
        /// when centeronly is true. The method does nothing if the polyline no longer opens as a
        /// Polyline. Any exception is swallowed, so a failed zoom leaves the view unchanged.
        /// </summary>
        public void ZoomTo(bool centeronly)
        {
            try
            {
                using (var tr = new clsTransaction())
                {
                    var oArea = tr.GetObject(_idAreaPolyline) as Polyline;
                    if (oArea == null)
                        return;

                    if (oArea.Bounds != null)
                    {
                        clsAcadInteraction.ZoomWin(tr, tr.Document.Editor, oArea.Bounds.Value.MinPoint,
                            oArea.Bounds.Value.MaxPoint, centeronly);
                        // Commits only when a zoom happened; otherwise the transaction is disposed
                        // without a commit.
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Same as ZoomTo(true): centers the view on the area polyline's bounds and ignores
        /// failures.
        /// </summary>
        public void ZoomCenterTo()
        {
            try
            {
                using (var tr = new clsTransaction())
                {
                    var oArea = tr.GetObject(_idAreaPolyline) as Polyline;
                    if (oArea == null)
                        return;

                    if (oArea.Bounds != null)
                    {
                        clsAcadInteraction.ZoomWin(tr, tr.Document.Editor, oArea.Bounds.Value.MinPoint,
                            oArea.Bounds.Value.MaxPoint, true);
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Suggests the next free area code by splitting off the trailing digits and counting up
        /// past every code in lstUsedCodes. For example, "B12" with "B13" already used gives "B14".
        /// A code with no trailing digits, an all-digit code or an empty code is returned
        /// unchanged.
        /// </summary>
        public string getNextAreaCode(List<string> lstUsedCodes)
        {
            string sResult = AreaCode;
            string prefix = "";
            string postfix = "";


            // Walks backwards to the last non-digit character. The prefix runs up to and including
            // it, and the postfix is the digit run after it.
            for (int i = AreaCode.Length; i > 0; i--)
            {
                char c = AreaCode[i - 1];
                if (c < '0' || c > '9')
                {
                    prefix = AreaCode.Substring(0, i);
                    if (i >= AreaCode.Length)
                    {
                        //we are at the end of the string so no digit at the end
                        break;
                    }
                    postfix = AreaCode.Substring(i);
                    break;
                }
            }
            // An all-digit code never meets a non-digit, so postfix stays "" and the code is
            // returned unchanged.
            if (postfix != "")
            {
                // Leading zeros are lost when the number is rebuilt, so "A07" becomes "A8". A
                // digit run too large for Int32 makes Convert.ToInt32 throw.
                int num = Convert.ToInt32(postfix);

                // Each step builds the next number, so the first candidate is always one higher
                // than the current code, even if the current code is free.
                do
                {
                    sResult = prefix + (num + 1).ToString();
                    num++;
                } while (lstUsedCodes.Contains(sResult));
            }

            return sResult;
        }

        /// <summary>
        /// Maps the pattern to its localized display text. kStencil and any other value not listed
        /// give "".
        /// </summary>
        public string getPatternName()
        {
            switch (this.Pattern)
            {
                case clsConst.eStablizationPattern.kSquare:
                    return Resources.PATTERN_SQUARE;
                case clsConst.eStablizationPattern.kRectangle:
                    return Resources.PATTERN_RECTANGLE;
                case clsConst.eStablizationPattern.kTriangle:
                    return Resources.PATTERN_TRIANGLE;
                case clsConst.eStablizationPattern.kTriangleIsoSceles:
                    return Resources.PATTERN_TRIANGLE_ISOSCELES;
                case clsConst.eStablizationPattern.kLamella:
                    return Resources.PATTERN_LAMELLA;
                case clsConst.eStablizationPattern.kNotSelected:
                    return Resources.PATTERN_NOTSELECTED;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reverse of getPatternName, matched exactly against the localized strings. A name that
        /// matches none of them leaves Pattern unchanged.
        /// </summary>
        public void setPatternName(string name)
        {
            if (name == Resources.PATTERN_SQUARE)
            {
                Pattern = clsConst.eStablizationPattern.kSquare;
            }
            else if (name == Resources.PATTERN_RECTANGLE)
            {
                Pattern = clsConst.eStablizationPattern.kRectangle;
            }
            else if (name == Resources.PATTERN_TRIANGLE)
            {
                Pattern = clsConst.eStablizationPattern.kTriangle;
            }
            else if (name == Resources.PATTERN_TRIANGLE_ISOSCELES)
            {
                Pattern = clsConst.eStablizationPattern.kTriangleIsoSceles;
            }
            else if (name == Resources.PATTERN_LAMELLA)
            {
                Pattern = clsConst.eStablizationPattern.kLamella;
            }
            else if (name == Resources.PATTERN_NOTSELECTED)
            {
                Pattern = clsConst.eStablizationPattern.kNotSelected;
            }
        }

        public ObjectId getBottomLayerID()
        {
            return _idBottomLayer;
        }


        /// <summary>
        /// Opens the stored bottom layer id and returns its layer name, or "" when the id no longer
        /// resolves to a LayerTableRecord.
        /// </summary>
        public string getBottomLayerName()
        {
            using (var tr = new clsTransaction())
            {
                var oLayer = tr.GetObject(_idBottomLayer) as LayerTableRecord;
                if (oLayer != null)
                {
                    return oLayer.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Finds a layer by name, ignoring case, and stores its id. If no layer matches, the
        /// previous id is kept. Every record is checked, so the last match would win.
        /// </summary>
        public void setBottomLayerName(string name)
        {
            using (var tr = new clsTransaction())
            {
                var recs = tr.layerTableRecords();
                foreach (LayerTableRecord rec in recs)
                {
                    if (rec.Name.ToLower() == name.ToLower())
                    {
                        _idBottomLayer = rec.ObjectId;
                    }
                }
            }
        }

        public string getTopLayerName()
        {
            using (var tr = new clsTransaction())
            {
                var oLayer = tr.GetObject(_idToplayer) as LayerTableRecord;
                if (oLayer != null)
                {
                    return oLayer.Name;
                }
            }
            return "";
        }

        public ObjectId getTopLayerID()
        {
            return _idToplayer;
        }

        /// <summary>
        /// Same name lookup as setBottomLayerName, for the top layer.
        /// </summary>
        public void setTopLayerName(string name)
        {
            using (var tr = new clsTransaction())
            {
                var recs = tr.layerTableRecords();
                foreach (LayerTableRecord rec in recs)
                {
                    if (rec.Name.ToLower() == name.ToLower())
                    {
                        _idToplayer = rec.ObjectId;
                    }
                }
            }
        }

        public void drawToDwg()
        {
        }

        /// <summary>
        /// Reads the current area from the polyline itself, not the cached Area property. It
        /// returns 0 when the id is invalid or no longer opens as a Polyline.
        /// </summary>
        public double getArea()
        {
            double dArea = 0;
            if (!_idAreaPolyline.IsValid)
            {
                return 0;
            }

            using (var tr = new clsTransaction())
            {
                var oPline = tr.GetObject(_idAreaPolyline) as Polyline;

                if (oPline != null)
                {
                    dArea = oPline.Area;
                }
            }
            return dArea;
        }

        /// <summary>
        /// Gives the handle string used as HANDLE_OWNER in linked objects, or "" when no polyline
        /// is set. An empty result then matches only objects whose owner text is empty.
        /// </summary>
        public string getAreaHandle()
        {
            if (!_idAreaPolyline.IsValid)
            {
                return "";
            }
            return _idAreaPolyline.Handle.ToString();
        }

        public string getAreaMtextHandle()
        {
            if (!_idAreaCodeMtext.IsValid)
            {
                return "";
            }

            return _idAreaCodeMtext.Handle.ToString();
        }

        /// <summary>
        /// Returns a clone of the direction line, so the caller gets a copy that is not in the
        /// database and can still be used after this transaction is disposed. It returns null when
        /// the id is invalid or is not a Line.
        /// </summary>
        public Line getDirectionLine()
        {
            if (!_idDirectionLine.IsValid)
            {
                return null;
            }
            Line oLine;
            using (var tr = new clsTransaction())
            {
                var oOpened = tr.GetObject(_idDirectionLine, OpenMode.ForRead) as Line;
                oLine = oOpened == null ? null : (Line)oOpened.Clone();
            }
            return oLine;
        }

        /// <summary>
        /// Each of these three helpers passes one of this area's objects to HilightEntity. The
        /// caller keeps the returned id and passes it back next time, so the previous highlight is
        /// cleared.
        /// </summary>
        public ObjectId HilightAreaPolyline(ObjectId idToUnhilight)
        {
            return HilightEntity(idToUnhilight, _idAreaPolyline);
        }

        public ObjectId HilightAreaLine(ObjectId idToUnhilight)
        {
            return HilightEntity(idToUnhilight, _idDirectionLine);
        }

        public ObjectId HilightMtext(ObjectId idToUnhilight)
        {
            return HilightEntity(idToUnhilight, _idAreaCodeMtext);
        }

        /// <summary>
        /// Moves the highlight from one object to another and returns the id now highlighted. It
        /// returns ObjectId.Null when the new id is invalid or not an Entity.
        /// </summary>
        public ObjectId HilightEntity(ObjectId idToUnhilight, ObjectId idToHilight)
        {
            //dont do anything if the same object selected again
            if (idToHilight.Equals(idToUnhilight))
            {
                // Returning early avoids unhighlighting and re-highlighting the same object, which
                // would cause a visible flicker.
                return idToHilight;
            }

            ObjectId idResult = ObjectId.Null;
            using (var tr = new clsTransaction())
            {
                if (idToUnhilight.IsValid)
                {
                    // Only a Polyline is unhighlighted here. Any other entity type passed as
                    // idToUnhilight keeps its highlight, even though any Entity can be highlighted
                    // below.
                    var oPline = tr.GetObject(idToUnhilight, OpenMode.ForWrite) as Polyline;
                    if (oPline != null)
                    {
                        oPline.Unhighlight();
                    }
                }
                if (idToHilight.IsValid)
                {
                    var oPline2 = tr.GetObject(idToHilight, OpenMode.ForWrite) as Entity;
                    if (oPline2 != null)
                    {
                        oPline2.Highlight();
                        idResult = idToHilight;
                    }
                }

                // Commits before refreshing the screen so the changed highlight state is written
                // before the editor redraws.
                tr.Commit();

                if (tr.Document != null && tr.Document.Editor!=null)
                    tr.Document.Editor.UpdateScreen();
            }
            return idResult;
        }

        public void setAreaForStabilization(ObjectId areaPline)
        {
            _idAreaPolyline = areaPline;
        }
        /// <summary>
        /// Prompts until the user picks a polyline that is not already some area's boundary, which
        /// means it has no HANDLE extended data. It stores that polyline as this area's boundary.
        /// Cancelling returns null and leaves the previous id in place. The method writes no
        /// extended data itself; that happens later in WriteXdata.
        /// </summary>
        public Polyline selectAreaForStabilization(clsTransaction tr)
        {
            if (tr.Document == null)
                return null;

            Polyline selectedPolyline = null;

            while (null == selectedPolyline)
            {
                selectedPolyline = clsAcadInteraction.selectAreaPolyline(tr);
                if (null == selectedPolyline)
                {
                    return null;
                }

                var dictResult = clsXdata.XDataGet(tr, selectedPolyline.ObjectId);
                if (dictResult.valueObject("HANDLE") != null)
                {
                    tr.Document.Editor.WriteMessage(Resources.THE_OBJECT_IS_ALREADY_IN_USE_FOR_ANOTHER_AREA);
                    selectedPolyline = null;
                }
            }

            _idAreaPolyline = selectedPolyline.ObjectId;
            return selectedPolyline;
        }

        public void setDirectionForStabilization(ObjectId directionLine)
        {
            _idDirectionLine = directionLine;
        }

        /// <summary>
        /// Prompts for a direction line that belongs to no area. A line carrying either HANDLE or
        /// HANDLE_DIRECTION is refused with a message, and the prompt repeats. The accepted line is
        /// tagged with its own handle and with this area as owner. The area polyline must be set
        /// before this call; otherwise HANDLE_OWNER is written as "".
        /// </summary>
        public bool selectDirectionForStabilization(clsTransaction tr)
        {
            if (tr.Document == null)
                return false;

            Line selectedLine = null;

            while (null == selectedLine)
            {
                selectedLine = clsAcadInteraction.selectDirectionPolyline(tr);
                if (null == selectedLine)
                {
                    return false;
                }

                var dictResult = clsXdata.XDataGet(tr, selectedLine.ObjectId);
                if (dictResult.valueObject("HANDLE") != null || dictResult.valueObject("HANDLE_DIRECTION") != null)
                {
                    tr.Document.Editor.WriteMessage(Resources.OBJECT_RESERVED_FOR_OTHER_AREA);
                    selectedLine = null;
                }
            }

            clsXdataList oList = new clsXdataList();

            oList.addKeyValuePair("HANDLE_DIRECTION", selectedLine.Handle.ToString());
            oList.addKeyValuePair("HANDLE_OWNER", this.getAreaHandle());

            // Tagging the line here means a later call, even from another area, will refuse it.
            clsXdata.XDataAdd(tr, selectedLine.ObjectId, oList);

            _idDirectionLine = selectedLine.ObjectId;
            return true;
        }

        /// <summary>
        /// Asks for a point and places an MText there showing AreaCode. It uses the "Legend" text
        /// style when the drawing has one. It links the text both ways: HANDLE_OWNER on the text,
        /// and HANDLE_AREACODE on the area polyline. It returns false if the point prompt is not
        /// OK. Nothing is committed here, so the caller's transaction decides whether the text is
        /// kept.
        /// </summary>
        public bool createAreaText(clsTransaction tr)
        {
            tr.WriteMessage("\r\n" + Resources.SPECIFYING_AREACODE_LOCATION + "\r\n");
            PromptPointOptions ppo = new PromptPointOptions(Resources.SELECT_AREACODE_LOCATION);
            PromptPointResult ppr = tr.Document.Editor.GetPoint(ppo);
            if (ppr.Status == PromptStatus.OK)
            {
                tr.WriteMessage("\r\n");
                var newMtext = new MText();
                newMtext.Location = ppr.Value;
                newMtext.Contents = this.AreaCode;
                var idTextStyleLegend = tr.getTextStyleIdByName("Legend");
                if (idTextStyleLegend.IsValid)
                {
                    newMtext.TextStyleId = idTextStyleLegend;
                }

                // The text must be added to model space before it has a valid ObjectId to attach
                // extended data to and to record on the area.
                tr.AddToModelSpace(newMtext);

                var oList = new clsXdataList();

                if (_idAreaPolyline.IsValid)
                {
                    oList.addKeyValuePair("HANDLE_OWNER", _idAreaPolyline.Handle.ToString());
                }
                clsXdata.XDataAdd(tr, newMtext.ObjectId, oList);


                if (newMtext.ObjectId.IsValid)
                {
                    this._idAreaCodeMtext = newMtext.ObjectId;
                    // Adds the HANDLE_AREACODE key to the polyline's existing extended data and
                    // writes the whole record back, rather than starting a new record.
                    var oData = clsXdata.XDataGet(tr, this._idAreaPolyline);
                    if (oData != null)
                    {
                        oData.addKeyValuePair("HANDLE_AREACODE", newMtext.ObjectId.Handle.ToString());
                        clsXdata.XDataAdd(tr, this._idAreaPolyline, oData);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the whole state of this area as extended data on the area polyline in its own
        /// committed transaction. getAreasFromDrawing reads these keys back. HANDLE is written as
        /// the polyline's own handle; that is how later reads recognize the polyline as an area
        /// boundary.
        /// </summary>
        public void WriteXdata()
        {
            using (var tr = new clsTransaction())
            {
                var oList = new clsXdataList();

                oList.addKeyValuePair("DIRTY", Dirty);

                oList.addKeyValuePair("HANDLE", this._idAreaPolyline.Handle.ToString());
                oList.addKeyValuePair("HANDLE_AREACODE", this._idAreaCodeMtext.Handle.ToString());
                oList.addKeyValuePair("HANDLE_DIRECTION", this._idDirectionLine.Handle.ToString());
                
                oList.addKeyValuePair("SHOW3D", this.Show3D);
                oList.addKeyValuePair("VISIBLE", this.Visibility);
                
                oList.addKeyValuePair("AREACODE", this.AreaCode);
                oList.addKeyValuePair("HANDLEBOTTOMLAYER", this._idBottomLayer.Handle.ToString());
                oList.addKeyValuePair("HANDLETOPLAYER", this._idToplayer.Handle.ToString());

                // Stored as the enum member name, which the string constructor parses back
                // ignoring case.
                oList.addKeyValuePair("PATTERN", Pattern.ToString());

            // Nullable values are passed as they are, so a missing value can come back as null on
            // reload through the "as double?" reads.
            oList.addKeyValuePair("DIAMETER_FLOAT", Diameter);
                oList.addKeyValuePair("SHEARSTRENGTH_FLOAT", ShearStrength);
                oList.addKeyValuePair("ADJUSTHEIGHT_BTM_FLOAT", AdjustHeightBtm);
                oList.addKeyValuePair("ADJUSTHEIGHT_TOP_FLOAT", AdjustHeightTop);

                oList.addKeyValuePair("A_FLOAT", A);
                oList.addKeyValuePair("B_FLOAT", B);
                oList.addKeyValuePair("C_FLOAT", C);
                oList.addKeyValuePair("D_FLOAT", D);
                
                clsXdata.XDataAdd(tr, this._idAreaPolyline, oList);
                tr.Commit();
            }
        }

        /// <summary>
        /// Re-points every model-space object of the given type from one owner handle to another by
        /// rewriting its HANDLE_OWNER. For example, objects owned by "2A3" become owned by "2B7"
        /// when called with those two handles. Objects with another owner or no extended data are
        /// left alone. A null handle makes the call do nothing.
        /// </summary>
        public void updateLinkedObjects(clsTransaction tr, Type theType, string sOldHandle, string sNewHandle)
        {
            if (sOldHandle == null)
                return;
            if (sNewHandle == null)
                return;

            foreach (var obj in tr.modelSpaceObjects(theType, OpenMode.ForWrite, true))
            {
                var oData = clsXdata.XDataGet(tr, obj.ObjectId);
                if (oData != null)
                {
                    var s = oData.valueObject("HANDLE_OWNER");
                    if (s != null && s is string && (string)s == sOldHandle)
                    {
                        oData.addKeyValuePair("HANDLE_OWNER", sNewHandle);
                        clsXdata.XDataAdd(tr, obj.ObjectId, oData);
                    }
                }
            }
        }

        /// <summary>
        /// Erases every model-space object of the given type whose HANDLE_OWNER equals handleOwner.
        /// Objects marked as manually added survive unless the settings say to remove them. A
        /// MANUALLY_ADDED value of "false", or a missing or non-string value, counts as automatic,
        /// so that object is always erased.
        /// </summary>
        private void eraseLinkedObjects(clsTransaction tr, clsSettings oSettings, Type type, string handleOwner)
        {
            foreach (var obj in tr.modelSpaceObjects(type, OpenMode.ForWrite, true))
            {
                var oData = clsXdata.XDataGet(tr, obj.ObjectId);
                if (oData != null)
                {
                    var s = oData.valueObject("HANDLE_OWNER");
                    if (s != null && s is string && (string)s == handleOwner)
                    {
                        object oIsManuallyAdded = oData.valueObject("MANUALLY_ADDED");
                        string s2 = "";
                        if (oIsManuallyAdded != null && oIsManuallyAdded is string)
                        {
                            s2 =oIsManuallyAdded as string;
                            if (s2== "false")
                            {
                                // Turning "false" into null lets the single IsNullOrEmpty check
                                // below treat it the same as a missing flag.
                                s2 = null;
                            }
                        }

                        if (String.IsNullOrEmpty(s2) || oSettings.RemoveManuallyAddedColumnsWhenUpdating)
                        {
                            obj.Erase();    
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Erases the polylines whose HANDLE entry equals this area's handle, which is the area
        /// boundary carrying the record written by WriteXdata.
        /// </summary>
        public void eraseOwnerPolyline(clsTransaction tr, clsSettings oSettings)
        {
            var target = this.getAreaHandle();

            foreach (var obj in tr.modelSpaceObjects(typeof(Polyline), OpenMode.ForWrite, true))
            {
                var oData = clsXdata.XDataGet(tr, obj.ObjectId);
                if (oData != null)
                {
                    var s = oData.valueObject("HANDLE");
                    if (s != null && s is string && (string)s == target)
                    {
                        obj.Erase();
                    }
                }
            }
        }
        /// <summary>
        /// Each of these wrappers erases one type of object owned by this area, through
        /// eraseLinkedObjects and the same manual-column rule.
        /// </summary>
        public void eraseLinkedDirectionLines(clsTransaction tr, clsSettings oSettings)
        {
            eraseLinkedObjects(tr, oSettings, typeof(Line), this.getAreaHandle());
        }
        public void eraseLinkedAreaTexts(clsTransaction tr, clsSettings oSettings)
        {
            eraseLinkedObjects(tr, oSettings, typeof(MText), this.getAreaHandle());
        }
        public void eraseLinkedSolids(clsTransaction tr, clsSettings oSettings)
        {
            eraseLinkedObjects(tr, oSettings, typeof(Solid3d), this.getAreaHandle());
        }
        /// <summary>
        /// Targets MText like eraseLinkedAreaTexts and erases the same owned texts.
        /// </summary>
        public void eraseLinkedTexts(clsTransaction tr, clsSettings oSettings)
        {
            eraseLinkedObjects(tr, oSettings, typeof(MText), this.getAreaHandle());
        }
        public void eraseLinkedCircles(clsTransaction tr, clsSettings oSettings)
        {
            eraseLinkedObjects(tr, oSettings, typeof(Circle), this.getAreaHandle());
        }


        /// <summary>
        /// Rebuilds all areas stored in the drawing. It first maps area-code texts to their owners,
        /// then builds one area per polyline whose HANDLE entry equals its own handle. If asked, it
        /// then attaches column circles to their owners. Finally it keys each area by its area code
        /// in a sorted list. Everything is opened read-only, and the transaction ends without a
        /// commit.
        /// </summary>
        public static SortedList<string, clsStabilization> getAreasFromDrawing(bool readColumnData)
        {
            var result = new Dictionary<string, clsStabilization>();
            int areaCount = 0;

            using (var tr = new clsTransaction())
            {
                // owner handle as key, handle of the area code text as value
                var dictAreaCode = new Dictionary<string, string>();

                // Collects texts that carry a HANDLE entry, keeping only the first one found for
                // each owner value.
                foreach (var obj in tr.modelSpaceObjects(typeof(MText), OpenMode.ForRead, true))
                {
                    var s = clsXdata.XDataGet(tr, obj.ObjectId).valueObject("HANDLE");
                    if (s != null && s is string)
                    {
                        var owner = (string)s;
                        if (!dictAreaCode.ContainsKey(owner))
                        {
                            dictAreaCode.Add(owner, obj.ObjectId.Handle.ToString());
                        }
                    }
                }

                foreach (var obj in tr.modelSpaceObjects(typeof(Polyline), OpenMode.ForRead, true))
                {
                    // Reads one entry per key from the polyline's extended data. Polylines without
                    // area data produce null values here, and the HANDLE check below skips them.
                    var oPline = obj as Polyline;

                    var oData = clsXdata.XDataGet(tr, oPline.ObjectId);
                    // An absent value, or one that is not a short, gives null, and null != 0 is
                    // true. So DIRTY, VISIBLE and SHOW3D read as true unless a short 0 is stored.
                    bool? dirty = oData.valueObject("DIRTY") as short? != 0;
                    var handle = oData.valueObject("HANDLE") as string;
                    var handle_areacode = oData.valueObject("HANDLE_AREACODE") as string;
                    // Only an empty string triggers the fallback lookup in the text map; a missing
                    // key gives null and skips it.
                    if (handle_areacode == "")
                    {
                        //could not find the areacode from acad so try here
                        if (dictAreaCode.ContainsKey(oPline.ObjectId.ToString()))
                        {
                            handle_areacode = dictAreaCode[oPline.ObjectId.ToString()];
                        }
                    }
                    double area = oPline.Area;
                    string handle_direction = oData.valueObject("HANDLE_DIRECTION") as string;

                    string columnCount = oData.valueObject("COLUMN_COUNT") as string;
                    bool? visible = oData.valueObject("VISIBLE") as short? != 0;
                    bool? show3d = oData.valueObject("SHOW3D") as short? != 0;
                    string areaCode = oData.valueObject("AREACODE") as string;

                    string handletopLayer = oData.valueObject("HANDLETOPLAYER") as string;
                    string handleBottomLayer = oData.valueObject("HANDLEBOTTOMLAYER") as string;

                    string pattern = oData.valueObject("PATTERN") as string;
                    double? dDiameter = oData.valueObject("DIAMETER_FLOAT") as double?;
                    double? dShearStrength = oData.valueObject("SHEARSTRENGTH_FLOAT") as double?;
                    double? dAdjustHeightBtm = oData.valueObject("ADJUSTHEIGHT_BTM_FLOAT") as double?;
                    double? dAdjustHeightTop = oData.valueObject("ADJUSTHEIGHT_TOP_FLOAT") as double?;

                    double? A = oData.valueObject("A_FLOAT") as double?;
                    double? B = oData.valueObject("B_FLOAT") as double?;
                    double? C = oData.valueObject("C_FLOAT") as double?;
                    double? D = oData.valueObject("D_FLOAT") as double?;

                    if (!String.IsNullOrEmpty(handle))
                    {
                        // A polyline whose stored HANDLE names a different object is not treated
                        // as an area. Because each polyline's own handle is unique, result.Add
                        // cannot meet the same key twice.
                        if (handle == oPline.Handle.ToString())
                        {
                            var oNewArea = new clsStabilization(area, columnCount, dirty, handle, handle_areacode,
                                handle_direction,
                                visible, show3d, areaCode, handletopLayer, handleBottomLayer, pattern,
                                dDiameter, dShearStrength, 
                                dAdjustHeightBtm, dAdjustHeightTop,
                                A,B,C,D
                                );
                            areaCount++;
                            result.Add(handle, oNewArea);
                        }
                    }
                }

                if (readColumnData)
                {
                    // Column circles are linked to an area by HANDLE_OWNER. Their height is top Z
                    // minus bottom Z, so a circle with tops at 12.5 and bottoms at 2.5 records a
                    // height of 10. Circles whose owner is not a loaded area are ignored.
                    foreach (var obj in tr.modelSpaceEntities(typeof(Circle)))
                    {
                        var oCircle = (Circle) obj;

                        var oData = clsXdata.XDataGet(tr, oCircle);
                        var totalCount = oData.count();
                        if (totalCount != 0)
                        {
                            string owner = oData.valueString("HANDLE_OWNER");
                            if (!String.IsNullOrEmpty(owner))
                            {
                                double dZTop = oData.valueDouble("COLUMN_TOP_Z");
                                double dZBottom = oData.valueDouble("COLUMN_BOTTOM_Z");

                                double dAreaOfCircle = oCircle.Area;

                                string sManuallyAdded = oData.valueString("MANUALLY_ADDED");


                                var colunmdata = new clsColumnData((dZTop - dZBottom), dAreaOfCircle);

                                if (result.ContainsKey(owner))
                                {
                                    var area = result[owner];
                                    // Any non-empty MANUALLY_ADDED text, including "false", puts
                                    // the circle in the manual dictionary here.
                                    if (String.IsNullOrEmpty(sManuallyAdded))
                                    {
                                        area.dictAutomaticColumnData.Add(
                                            new clsCircleHandle(oCircle.Handle.ToString()), colunmdata);
                                    }
                                    else
                                    {
                                        area.dictManualColumnData.Add(new clsCircleHandle(oCircle.Handle.ToString()),
                                            colunmdata);
                                    }
                                }
                            }
                        }
                    }
                }

                // The sorted list needs unique keys. An area with no code gets a random GUID key,
                // and a repeated code gets a number appended. For example, three areas coded "A"
                // are keyed "A", "A1" and "A2".
                var sortedResult = new SortedList<string, clsStabilization>();

                foreach (var area in result.Values)
                {
                    string sAreaCode = area.AreaCode;

                    if (String.IsNullOrEmpty(sAreaCode))
                    {
                        //give least important random value
                        sAreaCode = System.Guid.NewGuid().ToString();
                    }
                    else
                    {
                        int iLoop = 1;
                        // Keeps counting when the suffixed key is also taken, for example when an
                        // area is really coded "A1". The Int32 guard switches to a GUID before the
                        // counter could overflow.
                        while (sortedResult.ContainsKey(sAreaCode))
                        {
                            sAreaCode = area.AreaCode + iLoop.ToString();
                            iLoop++;

                            //to prevent an endless loop
                            if (iLoop >= Int32.MaxValue)
                            {
                                sAreaCode = System.Guid.NewGuid().ToString();
                                break;
                            }
                        }
                    }
                    sortedResult.Add(sAreaCode, area);
                }
                return sortedResult;
            }
        }

    }
}
