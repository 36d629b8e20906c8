/*
 * Fetches sounding data from the database and passes it, one sounding at a time, to a single
 * shared GeoImageHandler that turns it into diagrams in the drawing. Each public draw method
 * resets or configures that handler before adding images: globals, options, depth axis, diagram
 * type, scale vector and scales. Because of this, draw calls must not interleave on one instance.
 * Map and cross-section drawing clear and draw the handler per sounding, inside try/catch blocks,
 * so a failure drops only that diagram. The other diagram types go through DrawCommonDiagrams,
 * which adds all soundings first and draws them together once a type-specific draw point and
 * scales are set. Soundings whose header fails CheckSoundingTutkDate are skipped on every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VidLibNet;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Base.Drawing;
using System.Globalization;

namespace Cyvovo.Beldalio.SolteVel
{
    class DataDrawHandler
    {
        /// <summary>
        /// Drawing interface shared with gihAcad; diagramDrawError also writes error text through
        /// it.
        /// </summary>
        private AutocadInterface aci;
        /// <summary>
        /// Configured once in the constructor and shared by gihAcad, DrawHeaders and DrawGrainity.
        /// </summary>
        private RenderSettings rs;
        /// <summary>
        /// Single handler reused by every draw method, so its marking dictionaries and settings
        /// persist between calls unless a method resets them.
        /// </summary>
        private GeoImageHandler gihAcad;
        /// <summary>
        /// Invariant format, so coordinates in error messages always use a dot as the decimal
        /// separator.
        /// </summary>
        private static NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;

        /// <summary>
        /// Shows the per-sounding error messages built in the catch blocks.
        /// </summary>
        ErrorHandler eh = new ErrorHandler();

        /// <summary>
        /// Loads the soil type table and its symbol definitions through general.dbOps, then chains
        /// to the two-table constructor.
        /// </summary>
        public DataDrawHandler() : this(general.dbOps.GetSoilTypeTable(), general.dbOps.GetSoilTypeSymbolDefinitions())
        {}

        public DataDrawHandler(DataTable soilTypes, DataTable soilTypeSymbolDefinitions)
        {
            aci = new AutocadInterface();

            // Settings are filled in before GeoImageHandler is built, because the handler receives
            // this same instance.
            rs = new RenderSettings();
            rs.AcadLinetypeGeneration = true;
            rs.HatchScale = 10.0;
            rs.LineTypeScale = 1.0;

            gihAcad = new GeoImageHandler(aci, rs, soilTypes, soilTypeSymbolDefinitions);
            // Errors raised inside the handler are reported through diagramDrawError.
            gihAcad.ErrorEncountered += new GeoImageHandler.ErrorEncounteredEvent(diagramDrawError);
        }

        /// <summary>
        /// Event callback: writes the exception message followed by the extra text str to the
        /// drawing interface's output, then returns true to the handler.
        /// </summary>
        private bool diagramDrawError(string str, Exception e)
        {
            aci.Utility.Write("\nVirhetilanne: " + e.Message + str);
            return true;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal; for example, A'B
        /// becomes A''B. Null stays null.
        /// </summary>
        private static string QuoteSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The polyline, profile, line, point and sheet wrappers differ only in the diagram type
        /// they pass to DrawCommonDiagrams (sheet also passes its insertion point).
        /// </summary>
        public void DrawPolyLineDiagrams(List<SoundingsRow> rows, ref Globals g, NpSOptionsDs npsods)
        {
            DrawCommonDiagrams(rows, ref g, SoundingsDiagramType.polyline, npsods);
        }


        /// <summary>
        /// Draws map diagrams for g.Dia2MapSoundingsRows, grouped by sounding type. When bIs3d is
        /// true and bShowDiagram is false, project and location metadata tables are also loaded and
        /// passed on with each sounding.
        /// </summary>
        public void DrawMapDiagrams(ref Globals g, NpSOptionsDs npsods, bool bIs3d , bool bShowDiagram = true)
        {
            List<SoundingsRow> rows = g.Dia2MapSoundingsRows;
            SoundingTypeSelector st = general.soundingTypes;

            // With DrawOnlyOneScalePerSampleType set, only the first successfully added image
            // determines value ranges. The flag is then cleared for every later sounding and type
            // in this call.
            bool bDetermineValueRanges = true;

            // The marking dictionaries are replaced with empty ones, so markings from an earlier
            // call are not reused.
            gihAcad.snrTextMarkings = new Dictionary<string, List<string>>();
            gihAcad.snrPointIds = new Dictionary<string, string>();
            gihAcad.bLenghtsMarkings = new Dictionary<string, List<double>>();
            gihAcad.yearTextMarkings = new Dictionary<string, List<double>>();

            DataTable projects = null;
            DataTable tableDefinitions = null;

            if (bIs3d && !bShowDiagram)
            {
                // Distinct project names become a quoted comma list for the IN clause; for
                // example, P1 and O'K give 'P1','O''K'.
                var projectNames_ = rows.Select(x => x.Project).Distinct();
                var projectNames = String.Join(",", projectNames_.Select(x => String.Format("'{0}'", QuoteSql(x))));

                projects = general.getDataFromDb.SelectDataTable($@"select * from SO_PROJECT where PROJTUNNUS in ({projectNames})");
                tableDefinitions = general.soundingTypes.DataSet.Tables["SO_TABLE_DEF"];
            }

            // Groups the rows by sounding type key. The text of each query in a group is later
            // inserted as the (project, snr) tuple list of the IN clauses below.
            var soundingQueryList = NpSCad.SoundingRowsToQueryListsByType(rows);

            foreach (var soundingQueryTypeList in soundingQueryList)
            {
                string soundingType = soundingQueryTypeList.Key;
                _ = st.Soundings[soundingType];

                foreach (var SoundingQuery in soundingQueryTypeList.Value)
                {
                    // A failure anywhere in a query group is caught by the outer catch, so the
                    // next query still runs.
                    try
                    {
                        DataSet soundingDataSet = DataBaseOperations.GetSoundingDataSetForDraw(SoundingQuery.ToString(), soundingType, st, g.MapMetadata);
                        DataTable soundingHeader = soundingDataSet.Tables[st.Soundings[soundingType]];
                        
                        DataTable soundingMeasureTable = soundingDataSet.Tables[st.Measurements[soundingType]];

                        // Only the first header row is checked; if it fails the date check, the
                        // whole query group is skipped.
                        if (!GeoImageHandler.CheckSoundingTutkDate(npsods, soundingHeader.Rows[0]))
                        { 
                            continue;
                        }

                        DataTable metadata = null;
                        // Metadata is loaded only for 3D output without a diagram. Otherwise it
                        // stays null, and the per-sounding filter below also returns null.
                        if (bIs3d && !bShowDiagram)
                        {
                            metadata = general.getDataFromDb.SelectDataTable($@"select * from SO_METADATA2LOCATION where (PROJTUNNUS, SNR) in ({SoundingQuery})");
                            
                        }

                        DataTable soGranularity = null;
                        if (soundingDataSet.Tables.Contains("SO_GRANULARITY"))
                        {
                            soGranularity = soundingDataSet.Tables["SO_GRANULARITY"];
                        }

                        DataTable soInterpretation = null;
                        // Interpreted soil types are read from TU_MEASURE for every (project, snr)
                        // pair in this query, whatever the sounding type.
                        if (npsods.Diagram[0].InterpretatedSoilTypes)
                        {
                            soInterpretation =
                                DataBaseOperations.GetDataTableUsingSoColsDef(
                                    "TU_MEASURE", " where (PROJEKTI,SNR) in (" + SoundingQuery + ") ", st);
                        }

                        // The handler is reconfigured for each query group, and map diagrams use
                        // the section diagram type.
                        gihAcad.Dia2Map3D = bIs3d;

                        gihAcad.SetGlobals(ref g);
                        gihAcad.DrawOptions = npsods;
                        gihAcad.DepthAxisMode = GeoImage.Axis.gaINZ;
                        gihAcad.DiagramType = SoundingsDiagramType.section;
                        gihAcad.ScaleVector = new Point3d(2.0, 0.1, 2.0);
                        gihAcad.SetScales(ref g, SoundingsDiagramType.section);

                        // Each header row becomes its own diagram: tables filtered to that snr and
                        // project are built, then the handler is cleared, placed and drawn.
                        foreach (DataRow row in soundingHeader.Rows)
                        {
                            // snr is parsed from the header value's string form. A non-integer
                            // value throws outside the inner try, so the outer catch drops the
                            // rest of the group.
                            int snr = int.Parse(row["snr"].ToString());
                            string projectName = row["projekti"].ToString();

                            // The project name is quoted for DataTable.Select filter syntax, which
                            // also escapes single quotes by doubling them.
                            string projectSql = $"projekti = '{QuoteSql(projectName)}'";

                            string snrSql = "snr = " + snr;
                            string getMMHeightSql = $"{snrSql} AND {projectSql}";

                            try 
                            {
                                // First throws when no input row matches snr, project and type;
                                // the inner catch then reports only this sounding.
                                SoundingsRow row2 = rows.Where(x => x.Snr == snr && x.Project == projectName && x.ID == soundingType).First();
                                // The same snr/project filter picks this sounding's measurements
                                // and interpretation rows. A null interpretation table stays null.
                                DataTable soundingMeasureRow = GetFilteredDataTable(getMMHeightSql, soundingMeasureTable);
                                DataTable soInterpretationRow = GetFilteredDataTable(getMMHeightSql, soInterpretation);

                                // The project and metadata tables are filtered on the column
                                // projtunnus rather than projekti.
                                string projectSqlProjektiTunnus = $"projtunnus = '{QuoteSql(projectName)}'";
                                DataTable projectRow = GetFilteredDataTable(projectSqlProjektiTunnus, projects);
                                DataTable metadataRow = GetFilteredDataTable($"{snrSql} AND {projectSqlProjektiTunnus}", metadata); 
                                
                                gihAcad.Clear();
                                // The draw point's x takes row2.Y, and its y is row2.X lowered by
                                // elevation times the total Y scale. For example, Y=100, X=200,
                                // Z=5 with a total Y scale of 0.2 gives (100, 199, 5).
                                gihAcad.DrawPoint = new Point3d(row2.Y, row2.X - gihAcad.GetTotalScaleVector().Y * row2.Z, row2.Z);
                                // The array holds measurements, interpretation, granularity,
                                // project, table definitions and metadata, in that order.
                                gihAcad.AddGeoImage(row, null, new DataTable[] { soundingMeasureRow, soInterpretationRow, soGranularity, projectRow, tableDefinitions, metadataRow }, row2, bDetermineValueRanges, row2.Snr.ToString(), bIs3d, bShowDiagram);

                                if (bDetermineValueRanges && npsods.Section[0].DrawOnlyOneScalePerSampleType)
                                {
                                    bDetermineValueRanges = false;
                                }

                                // Each sounding is drawn right after being added, and Clear above
                                // empties the handler before the next one.
                                gihAcad.DrawGeoImages(bIs3d);    
                            }
                            catch (Exception e)
                            {
                                eh.ShowMessage("\nVirhetilanne: " + e.Message + "\n" + soundingType + "-diagrammi jäi pois tai on puutteellinen." + "\nProjekti: " + projectName + ", snr: " + snr);
                            }
                         }
                    }
                    catch (Exception e)
                    {
                        eh.ShowMessage("\nVirhetilanne: " + e.Message + "\n" + soundingType + "-diagrammi jäi pois tai on puutteellinen.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the rows of dt that match a DataTable.Select filter as a new table. A null dt
        /// gives null, and no matches gives an empty clone so the schema is kept. The result always
        /// carries dt's TableName.
        /// </summary>
        public static DataTable GetFilteredDataTable(string filter, DataTable dt)
        {
            if (dt == null) { return null; }

            var selectedRows = dt.Select(filter);
            var newData = selectedRows.Any() ? selectedRows.CopyToDataTable() : dt.Clone();
            newData.TableName = dt.TableName;
            return newData;
        }

        /// <summary>
        /// Draws one cross-section diagram per row, each positioned from csp, with stationNumber
        /// passed to the handler.
        /// </summary>
        public void DrawCrossSectionDiagrams(List<SoundingsRow> rows, ref Globals g, CrossSectionProperties csp, NpSOptionsDs npsods, double? stationNumber)
        {
            SoundingTypeSelector st = general.soundingTypes;
            // Stores the minimum Alength per sample type. For example, type A rows with 12.5 and
            // 8.0 give A → 8.0, so only the 8.0 row determines value ranges; rows with equal
            // minima all do.
            Dictionary<string, double> lenghtPerSampleType = new Dictionary<string, double>();
            bool bDetermineValueRanges = true;
            if (npsods.Section[0].DrawOnlyOneScalePerSampleType)
            {
                foreach (SoundingsRow soundingrow in rows)
                {
                    if (!lenghtPerSampleType.ContainsKey(soundingrow.ID))
                        lenghtPerSampleType[soundingrow.ID] = double.MaxValue;
                    if (soundingrow.Alength < lenghtPerSampleType[soundingrow.ID])
                        lenghtPerSampleType[soundingrow.ID] = soundingrow.Alength;
                }
            }

            foreach (SoundingsRow row in rows)            
            {
                try
                {
                    // Data is fetched per row by project and snr, rather than through grouped
                    // queries as in map drawing.
                    DataSet soundingDataSet = DataBaseOperations.GetSoundingDataSetForDraw(row.Project, row.Snr.ToString(), row.ID, st, g.MapMetadata);
                    DataTable soundingHeader = soundingDataSet.Tables[st.Soundings[row.ID]];
                    DataTable soundingMeasureTable = soundingDataSet.Tables[st.Measurements[row.ID]];

                    // A row whose header fails the date check is skipped without drawing.
                    if (!GeoImageHandler.CheckSoundingTutkDate(npsods, soundingHeader.Rows[0]))
                    {
                        continue;
                    }

					DataTable soGranularity = null;
                    if (soundingDataSet.Tables.Contains("SO_GRANULARITY"))
                    {
    					soGranularity = soundingDataSet.Tables["SO_GRANULARITY"];	    					
                    }
                   
                    DataTable soInterpretation = null;

                    if (npsods.Diagram[0].InterpretatedSoilTypes)
                    {
                        // Interpretation is limited to this row's project and snr.
                        soInterpretation = DataBaseOperations.GetDataTableUsingSoColsDef("TU_MEASURE", " where PROJEKTI = '" + QuoteSql(row.Project) + "' and SNR = " + row.Snr.ToString(), st);
                    }
                   
                    // The handler is cleared and fully reconfigured for each row, since its draw
                    // point and scales are set from this row and csp.
                    gihAcad.Clear();
                    gihAcad.StationNumber = stationNumber;
                    gihAcad.SetGlobals(ref g);
                    gihAcad.DrawOptions = npsods;
                    gihAcad.DepthAxisMode = GeoImage.Axis.gaINZ;
                    gihAcad.DiagramType = SoundingsDiagramType.crosssection;
                    gihAcad.ScaleVector = new Point3d(2.0, 0.1, 2.0);                 
                    gihAcad.SetDrawPointAndScalesForCrossSectionDiagram(ref csp, row);

                    if (npsods.Section[0].DrawOnlyOneScalePerSampleType)
                    {
                        bDetermineValueRanges = row.Alength == lenghtPerSampleType[row.ID];
                    }
                    else
                    {
                        bDetermineValueRanges = true;
                    }

                    // Only measurements, interpretation and granularity are passed here; no
                    // project, definition or metadata tables.
                    gihAcad.AddGeoImage(soundingHeader.Rows[0], null, new DataTable[] { soundingMeasureTable, soInterpretation, soGranularity}, row, bDetermineValueRanges, row.Snr.ToString());
                    // Draws just this row's image, using csp for the cross-section layout.
                    gihAcad.DrawGeoImages(null, false, csp);
                }
                catch (Exception e)
                {
                    // The sample type for the message comes from SoundingsTable. For example,
                    // CP_HEADER gives CP, while a name without an underscore after its first
                    // character, such as cpt, gives its first two characters; the result is then
                    // upper-cased.
                    string sampleType = "";
                    if (row.SoundingsTable.IndexOf("_") > 0)
                    {
                        sampleType = row.SoundingsTable.Substring(0, row.SoundingsTable.IndexOf("_"));
                    }
                    else
                    {
                        sampleType = row.SoundingsTable.Substring(0, 2);
                    }
                    // Coordinates are printed with three decimals in invariant format; for
                    // example, 1234.5 becomes 1234.500.
                    eh.ShowMessage("\nVirhetilanne: " + e.Message + "\n" + sampleType.ToUpper() + "-diagrammi jäi pois tai on puutteellinen." + "\nProjekti: " + row.Project + ", snr: " + row.Snr.ToString() + ", (x:" + row.X.ToString("F3", nfi) + ", y:" + row.Y.ToString("F3", nfi) + ", z:" + row.Z.ToString("F3", nfi) + ")");
                }
            }
        }

        public void DrawProfileDiagrams(List<SoundingsRow> rows, ref Globals g, NpSOptionsDs npsods)
        {
            DrawCommonDiagrams(rows, ref g, SoundingsDiagramType.profile, npsods);
        }

        public void DrawLineDiagrams(List<SoundingsRow> rows, ref Globals g, NpSOptionsDs npsods)
        {
            DrawCommonDiagrams(rows, ref g, SoundingsDiagramType.line, npsods);
        }

        public void DrawPointDiagrams(List<SoundingsRow> rows, ref Globals g, NpSOptionsDs npsods)
        {
            DrawCommonDiagrams(rows, ref g, SoundingsDiagramType.point, npsods);
        }

        public void DrawSheetDiagrams(List<SoundingsRow> rows, Point3d insertionPoint, ref Globals g, NpSOptionsDs npsods)
        {
            DrawCommonDiagrams(rows, ref g, SoundingsDiagramType.sheet, npsods, insertionPoint);
        }

        private void DrawCommonDiagrams(List<SoundingsRow> rows, ref Globals g, SoundingsDiagramType type, NpSOptionsDs npsods)
        {
            DrawCommonDiagrams(rows, ref g, type, npsods, null);
        }

        /// <summary>
        /// Adds every row to one handler and draws them together; the type decides how the draw
        /// point and scales are set before drawing. There is no try/catch here, so an exception for
        /// any row leaves this method.
        /// </summary>
        private void DrawCommonDiagrams(List<SoundingsRow> rows, ref Globals g, SoundingsDiagramType type, NpSOptionsDs npsods, Point3d insertionPoint)
        {
            bool bDetermineValueRanges = true;
            gihAcad.snrTextMarkings = new Dictionary<string, List<string>>();
            gihAcad.snrPointIds = new Dictionary<string, string>();
            gihAcad.bLenghtsMarkings = new Dictionary<string, List<double>>();
            gihAcad.yearTextMarkings = new Dictionary<string, List<double>>();

            // The handler is cleared once, before the loop, so all rows accumulate into a single
            // drawing.
            gihAcad.Clear();
            gihAcad.SetGlobals(ref g);
            gihAcad.DrawOptions = npsods;
            gihAcad.DepthAxisMode = GeoImage.Axis.gaINZ;
            gihAcad.DiagramType = type;
            gihAcad.ScaleVector = new Point3d(2.0, 0.1, 2.0);
            gihAcad.SetScales(ref g, type);

            SoundingTypeSelector st = general.soundingTypes;
            Dictionary<string, double> lenghtPerSampleType = new Dictionary<string, double>();            

            if (npsods.Section[0].DrawOnlyOneScalePerSampleType)
            {
                foreach (SoundingsRow soundingrow in rows)
                {
                    if (!lenghtPerSampleType.ContainsKey(soundingrow.ID))
                        lenghtPerSampleType[soundingrow.ID] = double.MaxValue;
                    if (soundingrow.Alength < lenghtPerSampleType[soundingrow.ID])
                        lenghtPerSampleType[soundingrow.ID] = soundingrow.Alength;
                }
            }

            foreach (SoundingsRow row in rows)
            {
                DataSet soundingDataSet = DataBaseOperations.GetSoundingDataSetForDraw(row.Project, row.Snr.ToString(), row.ID, st, g.MapMetadata);
                DataTable soundingHeader = soundingDataSet.Tables[st.Soundings[row.ID]];
                DataTable soundingMeasureTable = soundingDataSet.Tables[st.Measurements[row.ID]];

                if (!GeoImageHandler.CheckSoundingTutkDate(npsods, soundingHeader.Rows[0]))
                {
                    continue;
                }

                // processted is set when any row in the list has ID "tu" and the same Snr as this
                // row; only then is interpretation data loaded.
                bool processted = false;
                foreach(SoundingsRow row1 in rows)
                {
                    if(row1.ID == "tu" && row.Snr == row1.Snr)
                    {
                        processted = true;
                        break;
                    }
                } 

                DataTable soGranularity = null;
                if (soundingDataSet.Tables.Contains("SO_GRANULARITY"))
                {
                    soGranularity = soundingDataSet.Tables["SO_GRANULARITY"];
                }             

                DataTable soInterpretation = null;
                if (npsods.Diagram[0].InterpretatedSoilTypes && processted)
                {
                    soInterpretation = DataBaseOperations.GetDataTableUsingSoColsDef("TU_MEASURE", " where PROJEKTI = '" + QuoteSql(row.Project) + "' and SNR = " + row.Snr.ToString(), st);
                }

                // Same minimum-Alength rule as in cross-section drawing: only a row whose Alength
                // equals its type's minimum determines value ranges.
                if (npsods.Section[0].DrawOnlyOneScalePerSampleType)
                {
                    bDetermineValueRanges = row.Alength == lenghtPerSampleType[row.ID];
                }
                else
                {
                    bDetermineValueRanges = true;
                }

                gihAcad.AddGeoImage(soundingHeader.Rows[0], null, new DataTable[] { soundingMeasureTable, soInterpretation, soGranularity }, row, bDetermineValueRanges, row.Snr.ToString());   

            }
            
            // The total scale is read after all images are added and is used below to shift the
            // draw point by the first row's elevation.
            Point3d totalScale = gihAcad.GetTotalScaleVector();
    
            switch (type)
            {
                case SoundingsDiagramType.point:
                    // All will get the same drawing point
                    // add gihAcad.DepthAxisMode == GeoImage.Axis.gaINZ otherwise if selected KZ Axis 
                    // then points will be drawn slopedly
                    if (rows.Count > 0)
                    {
                        // For example, corner Y 500, first-row Z 10 and a total Y scale of 2 give
                        // a draw point y of 480.
                        if (gihAcad.DepthAxisMode == GeoImage.Axis.gaINZ)
                            gihAcad.DrawPoint = new Point3d(g.PointDiagramsCornerX, g.PointDiagramsCornerY - (rows[0].Z * totalScale.Y), 0.0);
                        else
                            gihAcad.DrawPoint = new Point3d(g.PointDiagramsCornerX, 0.0, g.PointDiagramsCornerY - (rows[0].Z * totalScale.Z));
                    }
                    gihAcad.DrawGeoImages(false);
                    gihAcad.DrawHeaders(rs, ref g);
                    gihAcad.DrawGrainity(rs, ref g);
                    break;

                case SoundingsDiagramType.polyline:
                    // Polyline, line and profile each run their own setup on g before images,
                    // headers and DrawGrainity output are drawn.
                    gihAcad.DrawGridAndSetDrawPointAndScalesForPolyLineDiagram(ref g);
                    gihAcad.DrawGeoImages(false);
                    gihAcad.DrawHeaders(rs, ref g);
                    gihAcad.DrawGrainity(rs, ref g);
                    break;

                case SoundingsDiagramType.line:
                    gihAcad.DrawGridAndSetDrawPointAndScalesForLineDiagram(ref g);
                    gihAcad.DrawGeoImages(false);
                    gihAcad.DrawHeaders(rs, ref g);
                    gihAcad.DrawGrainity(rs, ref g);
                    break;

                case SoundingsDiagramType.profile:
                    gihAcad.SetDrawPointAndScalesForProfileDiagram(ref g);
                    gihAcad.DrawGeoImages(false);
                    gihAcad.DrawHeaders(rs, ref g);
                    gihAcad.DrawGrainity(rs, ref g);
                    break;

                case SoundingsDiagramType.sheet:
                    // Sheet diagrams are placed at insertionPoint, lowered by the first row's Z
                    // times the total Y scale. With a null insertionPoint, DrawPoint is left
                    // unchanged. No headers are drawn for sheets.
                    if (insertionPoint != null)
                    {
                        gihAcad.DrawPoint = new Point3d(insertionPoint.X, insertionPoint.Y - (rows[0].Z * totalScale.Y), 0.0);
                    }
                    gihAcad.DrawGeoImages(false);
                    break;

                default:
                    // Any other type draws only the images, with no headers or DrawGrainity
                    // output.
                    gihAcad.DrawGeoImages(false);
                    break;
            }


        }

       
    }
}
