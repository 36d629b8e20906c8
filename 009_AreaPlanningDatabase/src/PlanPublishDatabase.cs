/*
 * Writes plan data from the active AutoCAD drawing into Oracle tables in two modes: publish, whose
 * table, sequence and SRID codes end in "P", and design. A header row is written first, through
 * PublishPlanInfo or SavePlanInfo, and that step sets planDbId. planDbId then keys every object
 * row, so the header must be saved before any object table. UpdateObjectTable reads each selected
 * entity and builds its columns according to the table name. It matches rows to existing ones by
 * position: it updates, then inserts, then deletes the surplus. Each operation replaces the shared
 * cmd with a new command bound to its own Oracle transaction, and the helpers run on that command.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Oracle.ManagedDataAccess.Client;
using System.Windows.Forms;
using System.Collections.Generic;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices.Core; 

namespace AreaPlanningDatabase
{
  public class PlanPublishDatabase : PlanDatabase
  {
    /// <summary>
    /// Adds border type codes to the inherited borderTypes map, and several codes share one name.
    /// When publishing, UpdateObjectTable looks a border's code up here to fill BORDERNAME. A code
    /// not in the map keeps the hyperlink description or the regulation code instead.
    /// </summary>
    public PlanPublishDatabase() : base() 
    {
      borderTypes["840"] = "Korttelin raja";
      borderTypes["890"] = "Tontin raja";
      borderTypes["850"] = "Alueenosan raja";
      borderTypes["860"] = "Ohjeellisen alueen raja";
      borderTypes["900"] = "Rakennusalan raja";
      borderTypes["902"] = "Alueenosan raja";
      borderTypes["903"] = "Alueenosan raja";
      borderTypes["904"] = "Ohjeellisen alueen raja";
      borderTypes["905"] = "Ohjeellisen alueen raja";
      borderTypes["830"] = "Kunnanosan raja";
    }
    
    /// <summary>
    /// Counts the current plan's rows in tableName. It returns -1 when no plan id is set yet or the
    /// query throws, and UpdateObjectTable then deletes all of the plan's rows in that table first.
    /// The table name is concatenated into the SQL, while the plan id is bound as :planId.
    /// </summary>
    public int GetNumObjects(string tableName)
    {
      int num = 0;
      // planDbId stays empty until SavePlanInfo has found or created the plan row.
      if(planDbId == "") return -1;
      string cmdText = "SELECT COUNT(*) FROM " + tableName + " WHERE PLANID = :planId";
      cmd.CommandText = cmdText;
      cmd.Parameters.Clear();
      cmd.Parameters.Add(new OracleParameter("planId", planDbId));
      try
      {
        // A result that does not parse leaves num at 0, because TryParse writes 0 on failure.
        Int32.TryParse(cmd.ExecuteScalar().ToString(), out num);
      }
      catch(System.Exception e)
      {
        MessageBox.Show(e.ToString(),"Virhe tietokantahaussa.");
        num = -1;
      }
      finally
      {
        // Cleared in finally so the shared cmd carries no stale :planId into the next statement
        // built on it.
        cmd.Parameters.Clear();
      }
      return num;
    }
    
    /// <summary>
    /// Finds the plan-area border and info-block pairs in the drawing and publishes each one with
    /// forceUpdate set, so existing versions are replaced without asking. A failed pair is reported
    /// on the command line and the loop goes on. The method returns false only when no pairs are
    /// found.
    /// </summary>
    public bool PublishPlanAreas(bool isGeneralPlan)
    {
      Editor ed = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
      Dictionary<ObjectId,ObjectId> borderInfoPairs = new Dictionary<ObjectId, ObjectId>();
      ed.WriteMessage("\nEtsitään kaava-alueita ...\n");
      if(!planObjects.SelectPlanAreas(ref borderInfoPairs))
      {
        MessageBox.Show("Kuvasta ei löytynyt kelvollisia kaava-alueita.");
        return false;
      }
      ed.WriteMessage("\nTalletetaan ...\n");
      foreach(var kp in borderInfoPairs)
      {
        if(!PublishPlanInfo(kp.Key, kp.Value, true, isGeneralPlan))
        {
          ed.WriteMessage(" Kaava-alueen talletus epäonnistui.\n");
        }
      }
      return true;
    }
    
    /// <summary>
    /// Publishes one plan area by selecting its info block and border, then writing the header row,
    /// then its boundary geometry. The order matters, because SavePlanInfo sets planDbId and
    /// SavePlanBoundary uses it as the row key. The first step that returns false ends the chain.
    /// </summary>
    public bool PublishPlanInfo(ObjectId borderId, ObjectId infoId, bool forceUpdate, bool isGeneralPlan)
    {
      Unhighlight();
      if(!SelectPlanInfo(infoId, isGeneralPlan)) return false;
      if(!SelectPlanBorder(borderId)) return false;
      if(!SavePlanInfo(forceUpdate,true)) return false;
      return SavePlanBoundary(borderId);
    }
    
    /// <summary>
    /// Design-mode header save. Without an info block the attributes are edited from scratch.
    /// Otherwise they are read from the block first and then edited, and the result is written to
    /// the non-publish table.
    /// </summary>
    public bool SavePlanInfo(ObjectId infoId, bool forceUpdate, bool isGeneralPlan)
    {
      if(infoId.IsNull)
      {
        if(!EditPlanInfo(false, isGeneralPlan)) return false;
      }
      else
      {
        if(!infoBlockAttributes.Read(infoId)) return false;
        if(!EditPlanInfo(true, isGeneralPlan)) return false;
      }
      return SavePlanInfo(forceUpdate,false);
    }
    
    /// <summary>
    /// Writes the plan header row and sets planDbId. It looks for an existing row keyed by plan
    /// code and version. A new plan is inserted under a fresh id; an existing one is updated after
    /// forceUpdate or the user's confirmation. All of this runs in one Oracle transaction, which is
    /// committed at the end or rolled back on exception or refusal.
    /// </summary>
    public bool SavePlanInfo(bool forceUpdate, bool isPublish)
    {
      var attributeList = infoBlockAttributes.AttributeList;
      if(!infoBlockAttributes.CheckValidityForDB()) return false;
      
      // A fresh command replaces the shared cmd field, and later table writes in the same
      // operation run on it.
      cmd = oConnection.CreateCommand();
      string dbSrId = "";
      string srCode = "NPAPBORDER";
      if(isPublish) srCode += "P";
      // The code looked up is NPAPBORDERP when publishing and NPAPBORDER otherwise. An empty
      // result stops the save before anything is written.
      dbSrId = GetDatabaseSrid(srCode, cmd);
      if(dbSrId == "")
      {
        MessageBox.Show("Tietokanta ei käytettävissä.","Tietokantatalletus");
        return false;
      }
      // SrId is set here, before any geometry value is built through sql in this operation.
      sql.SrId = dbSrId;
      
      var tableData = new Dictionary<string,string>();
      // Publish rows resolve the languages through languageValues and design rows through
      // languageCodes, using the same attribute names.
      if(isPublish)
      {
        tableData["PLANLANG"] = infoBlockAttributes.GetIndexedValue("kieli1", PlanDatabase.languageValues);
        tableData["PLANLANG2"] = infoBlockAttributes.GetIndexedValue("kieli2", PlanDatabase.languageValues );
      }
      else
      {
        tableData["PLANLANG"] = infoBlockAttributes.GetIndexedValue("kieli1", PlanDatabase.languageCodes);
        tableData["PLANLANG2"] = infoBlockAttributes.GetIndexedValue("kieli2", PlanDatabase.languageCodes );
      }
      tableData["PLANCODE"] = attributeList["kaavatunnus"];
      tableData["PLANARCHIVECODE"] = attributeList["arkistotunnus"];
      tableData["PLANVERSION"] = attributeList["versio"];
      tableData["PLANNAME"] = attributeList["kaavanimi1"];
      tableData["PLANDESC"] = attributeList["kaavanimi2"];
      tableData["PLANCREATOR"] = attributeList["kaavanlaatija"];
      tableData["PLANAPPROVER"] = attributeList["hyvaksyja"];
      tableData["PLANPROPOSED"] = attributeList["vireilletulopvm"];
      tableData["PLANAPPROVED"] = attributeList["hyvaksymispvm"];
      tableData["PLANCONFIRMED"] = attributeList["voimaantulopvm"];
      tableData["COMMUNENUMBER"] = attributeList["kuntakoodi"];
      // Publish rows store phase, type and regulation collection resolved through lookup lists.
      // Design rows store the raw attribute values in the ...ID columns.
      if(isPublish)
      {
        tableData["PLANPHASE"] = infoBlockAttributes.GetIndexedValue("kaavanvaihe", PlanDatabase.planPhases );
        tableData["PLANTYPE"] = infoBlockAttributes.GetIndexedValue("kaavatyyppi", PlanDatabase.planTypes );
        tableData["REGCOLLECTION"] = infoBlockAttributes.GetIndexedValue("kaavamaarayskirjasto", PlanDatabase.regulationCollections );
      }
      else
      {
        tableData["PLANPHASEID"] = attributeList["kaavanvaihe"];
        tableData["PLANTYPEID"] = attributeList["kaavatyyppi"];
        tableData["REGCOLLECTIONID"] = attributeList["kaavamaarayskirjasto"];
      }
      tableData["PLANTOPRESENT"] = attributeList["nahtavillealkupvm"];
      tableData["PLANATPRESENT"] = attributeList["nahtavillaviimpvm"];
      tableData["MARKINGSET"] = attributeList["kaavamerkkikokoelma"];
      // Only the publish table gets INFOPOSITION, the info block's position.
      if(isPublish) tableData["INFOPOSITION"] = sql.PointToString(infoBlockAttributes.BlockPosition);
      
      // Plan code plus version identify a plan row; this pair drives both the lookup and the
      // update.
      var keyData = new Dictionary<string,string>(2);
      keyData["PLANCODE"] = attributeList["kaavatunnus"];
      keyData["PLANVERSION"] = attributeList["versio"];
      
      string tableName = "NPAPPLAN";
      if(isPublish) tableName += "P";
      cmd.CommandText = sql.BuildSelect(tableName, new List<string>{ "PLANID" }, keyData);
      
      OracleTransaction tr = oConnection.BeginTransaction();
      cmd.Transaction = tr;
      try
      {
        // A null scalar means no row matches, so this code and version pair is new.
        var dbValue = cmd.ExecuteScalar();
        if(dbValue == null)
        {
          string seqName = "PLANID_SEQ";
          if(isPublish) seqName = "PLANIDP_SEQ";
          // The new id is the commune number times 100000 plus the next sequence value. For
          // example, commune 91 and sequence value 42 give 9100042.
          cmd.CommandText = "SELECT :communeNumber*100000 + " + seqName + ".NEXTVAL FROM DUAL";
          cmd.Parameters.Add(new OracleParameter("communeNumber", attributeList["kuntakoodi"]));
          try
          {
            planDbId = cmd.ExecuteScalar().ToString();
          }
          finally
          {
            // Cleared so the insert that follows is not sent with the stale :communeNumber
            // parameter.
            cmd.Parameters.Clear();
          }
          tableData["PLANID"] = planDbId;
          cmd.CommandText = sql.BuildInsert(tableName, tableData);
        }
        else
        {
          // Keeping the existing id makes the object rows written later reuse the same PLANID.
          planDbId = dbValue.ToString();
          bool update = false;
          // forceUpdate, used in batch publishing, skips the confirmation dialog.
          if(forceUpdate) update = true;
          else
          {
            DialogResult dialogRes = MessageBox.Show("Tämä kaavaversio on jo tietokannassa. Korvataanko ?", 
              "Kaavan korvaaminen", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            if(DialogResult.Yes == dialogRes) update = true;
          }
          
          // Declining rolls back and returns false, but planDbId already holds the existing row's
          // id.
          if(!update)
          {
            tr.Rollback();
            tr.Dispose();
            return false;
          }
          
          cmd.CommandText = sql.BuildUpdate(tableName, tableData, keyData);
        }
        // A zero row count is only reported; control still reaches the commit and returns true.
        if(cmd.ExecuteNonQuery() == 0) MessageBox.Show("Kaavan yleistietojen päivitys tietokantaan epäonnistui.");
      }
      catch(System.Exception e)
      {
        MessageBox.Show(e.ToString(), "Virhe kaavan yleistietojen päivityksessä");
        tr.Rollback();
        tr.Dispose();
        return false;
      }
      
      tr.Commit();
      tr.Dispose();
      
      return true;
    }
    
    /// <summary>
    /// Writes the border geometry into the PLANBOUNDARY column of the publish plan row with PLANID
    /// = planDbId. The geometry is read from planBorderId inside a drawing transaction and must be
    /// a Polyline or an MPolygon. Any other entity leaves the string empty, and the Oracle
    /// transaction then commits with nothing written.
    /// </summary>
    public bool SavePlanBoundary(ObjectId borderId)
    {
      var attributeList = infoBlockAttributes.AttributeList;
      // keyData is used here only to label the error output.
      var keyData = new Dictionary<string,string>(2);
      keyData["PLANCODE"] = attributeList["kaavatunnus"];
      keyData["PLANVERSION"] = attributeList["versio"];
      
      Editor ed = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
      
      // Read the boundary polyline data from the drawing
      
      TransactionManager tm = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager;
      string boundaryGeometry = "";
      using(Transaction dwgTr = tm.StartTransaction())
      {
        // Opened read-only; the last argument allows opening on a locked layer.
        var dbObject = dwgTr.GetObject(planBorderId, OpenMode.ForRead, false, true) as Entity;
        if(dbObject is Polyline)
        {
          boundaryGeometry = sql.BuildValue((dbObject as Polyline), true);
        }
        else if(dbObject is MPolygon)
        {
          boundaryGeometry = sql.BuildValue((dbObject as MPolygon));
        }
        dwgTr.Commit();
      }
      
      cmd = oConnection.CreateCommand();
      OracleTransaction tr = oConnection.BeginTransaction();
      cmd.Transaction = tr;
      
      if(boundaryGeometry != "")
      {
        try
        {
          // If the update throws, the plan code, version and geometry text are echoed to the
          // command line before the rollback.
          UpdateGeometryValue("NPAPPLANP", planDbId, "PLANBOUNDARY", ref boundaryGeometry, ref cmd);
        }
        catch(System.Exception e)
        {
          ed.WriteMessage("\nError qeometry : " + keyData["PLANCODE"] + " - " + keyData["PLANVERSION"]);
          ed.WriteMessage("\n" + boundaryGeometry);
          MessageBox.Show(e.ToString(), "Virhe kaava-alueen geometriatietojen päivityksessä");
          tr.Rollback();
          tr.Dispose();
          return false;
        }
      }
      
      tr.Commit();
      tr.Dispose();
      
      return true;
    }    

    /// <summary>
    /// Writes one geometry string to geomColumnName of the row whose PLANID equals planId. A string
    /// under 8000 characters goes into a plain UPDATE built by sql. A longer one is passed as
    /// parameters to the UPDATE_GEOMETRY stored procedure: table NPAPPLANP, key column PLANID, key
    /// value, column name and text.
    /// </summary>
    private void UpdateGeometryValue(string tableName, string planId, string geomColumnName, ref string geometry, ref OracleCommand cmd)
    {
      if(geometry.Length < 8000)
      {
        cmd.CommandType = System.Data.CommandType.Text;
        var columnData1 = new Dictionary<string,string>();
        columnData1[geomColumnName] = geometry;
        var keyData1 = new Dictionary<string,string>();
        keyData1["PLANID"] = planId;
        cmd.CommandText = sql.BuildUpdate(tableName, columnData1, keyData1);
      }
      else
      {
        cmd.CommandType = System.Data.CommandType.StoredProcedure;
        cmd.CommandText = "UPDATE_GEOMETRY";
        OracleParameter sqlParam = cmd.CreateParameter();
        sqlParam.ParameterName = "tablename";
        sqlParam.Value = "NPAPPLANP";
        cmd.Parameters.Add(sqlParam);
        sqlParam = cmd.CreateParameter();
        sqlParam.ParameterName = "keycolumnname";
        sqlParam.Value = "PLANID";
        cmd.Parameters.Add(sqlParam);
        sqlParam = cmd.CreateParameter();
        sqlParam.ParameterName = "keyvalue";
        sqlParam.Value = planId;
        cmd.Parameters.Add(sqlParam);        
        sqlParam = cmd.CreateParameter();
        sqlParam.ParameterName = "geomcolumnname";
        sqlParam.Value = geomColumnName;
        cmd.Parameters.Add(sqlParam);
        sqlParam = cmd.CreateParameter();
        sqlParam.ParameterName = "geomtext";
        sqlParam.Value = geometry;
        cmd.Parameters.Add(sqlParam);        
      }
      cmd.ExecuteNonQuery();
      // Restored to Text so later statements on the shared command run as plain SQL again.
      cmd.CommandType = System.Data.CommandType.Text;
    }
    
    /// <summary>
    /// Publishes a whole plan. PublishPlanInfo writes the header and boundary, then the selected
    /// drawing objects go to the publish object tables in one Oracle transaction. In automatic mode
    /// the info block and border are found without prompting and existing versions are replaced;
    /// otherwise null ids are passed. The chain stops at the first table that fails, and the
    /// transaction rolls back. Once selection has succeeded the method returns true whether it
    /// committed or not.
    /// </summary>
    public bool PublishPlanDesign(bool isAutomatic, bool isGeneralPlan)
    {
      Editor ed = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
      
      ObjectId borderId = ObjectId.Null, infoId = ObjectId.Null;
      if(isAutomatic)
      {
        infoId = DwgSelection.FindInfoBlock();
        borderId = DwgSelection.FindPlanBorder();
        if(infoId.IsNull||borderId.IsNull) return false;
      }
      if(!PublishPlanInfo(borderId, infoId, isAutomatic, isGeneralPlan)) return false;
      
      // Layer-name pattern handed to planObjects.Select. With isVidPlan it widens to K0####*, and
      // the listed layer names are excluded either way.
      string filterStr = "K0####T[~G]?[ABH]*";
      if(isVidPlan) filterStr = "K0####*";
      var disallowedLayerNames = new List<string>(7) { "K00211TGL" ,"K00260T__BL820", "K00298T__BP_0", "K00298T__BP_1",
              "K00298T__BP_2", "K00298T__BP_3", "K00298T__BP_4"};
      // planObjects gets the flag before Select, so its selection follows the same plan variant.
      planObjects.isVidPlan = isVidPlan;
      string objSelMsg = null;
      // In automatic mode a null prompt is passed.
      if(!isAutomatic) objSelMsg = "\nValitse kaavakohteet : ";
      if(!planObjects.Select(objSelMsg, ObjectId.Null, filterStr, disallowedLayerNames))
      {
        return false;
      }

      ReadDescriptionsFromRegulationFile("");
      // Every UpdateObjectTable call below, including its row count, runs on this command and
      // transaction, so all tables commit or roll back together.
      cmd = oConnection.CreateCommand();
      OracleTransaction tr = oConnection.BeginTransaction();
      cmd.Transaction = tr;
      
      bool updateSuccess = true;
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPBOUNDARYP", planObjects.SelectedBoundaries, "käyttötarkoitusalueita");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPBORDERP", planObjects.SelectedBorders, "rajaviivoja");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPLINEP", planObjects.SelectedLines, "määräysviivoja");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPUSAGEP", planObjects.SelectedUsageTexts, "käyttötarkoituksia");
      if(updateSuccess)
      {
        // ExplodeSymbols runs only here, just before the symbol table; the symbol line and polygon
        // tables are written after it.
        planObjects.ExplodeSymbols(false);
        updateSuccess = UpdateObjectTable("NPAPSYMBOLP", planObjects.SelectedSymbols, "määräyssymboleja");
      }
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPSYMBOLLINE", planObjects.SelectedSymbolLines, "määräyssymbolien viivoja");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPSYMBOLPG", planObjects.SelectedSymbolPolygons, "määräyssymbolien täyttöjä");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPTEXTP", planObjects.SelectedTexts, "määräystekstejä");
      if(updateSuccess)
      {
        planObjects.ExplodeHatches(false);
        updateSuccess = UpdateObjectTable("NPAPHATCHP", planObjects.SelectedHatchLines, "rasteriviivoituksia");
      }
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPHATCHPG", planObjects.SelectedHatches, "täyttöalueita");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPDECOLINE", planObjects.SelectedDecoLines, "rajaviivamerkintäviivoja");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPDECOPG", planObjects.SelectedDecoPolygons, "rajaviivamerkintöjä");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPCROSSLINE", planObjects.SelectedCrossLines, "viivoituksia");
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPGLINEP", planObjects.SelectedGuideLines, "ohjainviivoja");
      // Temporary objects are deleted before the commit or rollback, whatever the outcome.
      planObjects.DeleteTemporaryObjects();
      
      if(updateSuccess)
      {
        tr.Commit();
      }
      else
      {
        tr.Rollback();
      }
      tr.Dispose();
      return true;
    }
    
    /// <summary>
    /// Design-mode save. It requires an info block, then saves the header and asks before
    /// overwriting an existing version. It selects objects on matching layers and writes them to
    /// the design tables in one transaction. Guide lines go to NPAPLINE after the regulation lines
    /// with keepExisting set, so their rows are appended after the ones just written rather than
    /// replacing them.
    /// </summary>
    public bool SavePlanDesign(bool isGeneralPlan)
    {
      Editor ed = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
      
      ObjectId infoId = DwgSelection.FindInfoBlock();
      if(infoId.IsNull)
      {
        MessageBox.Show("\nKuvasta ei löytynyt kaavan yleistietoblokkia.", "Kaavan talletus");
        return false;
      }
      if(!SavePlanInfo(infoId, false, isGeneralPlan)) return false;
      
      string filterStr = "K0####T??A_*,K0####T??BL###";
      var disallowedLayerNames = new List<string>(1) { "K00211TGL" };
      planObjects.isVidPlan = false;
      string objSelMsg = null;
      if(!planObjects.Select(objSelMsg, ObjectId.Null, filterStr, disallowedLayerNames))
      {
        return false;
      }
      
      ReadDescriptionsFromRegulationFile("");
      cmd = oConnection.CreateCommand();
      OracleTransaction tr = oConnection.BeginTransaction();
      cmd.Transaction = tr;

      // Runs before highlighting and before any table is written.
      CombineLineRegulationObjects();
      planObjects.Highlight(true);
      
      bool updateSuccess = true;
      if(updateSuccess) updateSuccess = UpdateDesignDbTable("NPAPBORDER", planObjects.SelectedBorders, "rajaviivoja", false);
      if(updateSuccess) updateSuccess = UpdateDesignDbTable("NPAPLINE", planObjects.SelectedLines, "määräysviivoja", false);
      if(updateSuccess) updateSuccess = UpdateDesignDbTable("NPAPLINE", planObjects.SelectedGuideLines, "ohjainviivoja", true);
      if(updateSuccess) updateSuccess = UpdateDesignDbTable("NPAPUSAGE", planObjects.SelectedUsageTexts, "käyttötarkoituksia", false);
      if(updateSuccess) updateSuccess = UpdateDesignDbTable("NPAPSYMBOL", planObjects.SelectedSymbols, "määräyssymboleja", false);
      if(updateSuccess) updateSuccess = UpdateDesignDbTable("NPAPTEXT", planObjects.SelectedTexts, "määräystekstejä", false);
      planObjects.DeleteTemporaryObjects();
      
      if(updateSuccess)
      {
        tr.Commit();
        ed.WriteMessage("\nSuunnitelma talletettu.");
      }
      else
      {
        tr.Rollback();
      }
      tr.Dispose();
      
      return true;
    }
    
    /// <summary>
    /// Publishes the legend. The header is written first with null ids, so the user is prompted,
    /// and then the user picks the legend objects. originPt is the legend's top-left corner, taken
    /// from the minimum X and maximum Y of legendBounds. UpdateObjectTable sets it on sql for the
    /// whole table write.
    /// </summary>
    public bool PublishPlanLegend(bool isGeneralPlan)
    {
      if(!PublishPlanInfo(ObjectId.Null, ObjectId.Null, false, isGeneralPlan)) return false;

      string filterStr = "K0####T[~G]?[S]*";
      if(isVidPlan) filterStr = "K0####*";
      planObjects.isVidPlan = isVidPlan;
      if(!planObjects.SelectLegend("\nValitse selitysosan kohteet : ", filterStr)) return false;
      
      ReadDescriptionsFromRegulationFile("");
      cmd = oConnection.CreateCommand();
      OracleTransaction tr = oConnection.BeginTransaction();
      cmd.Transaction = tr;
      
      // Hatches and symbols are exploded with true here, unlike the plan publish, and before
      // either legend table is written.
      planObjects.ExplodeHatches(true);
      planObjects.ExplodeSymbols(true);
      Point2d originPt = new Point2d(planObjects.legendBounds.MinPoint.X, planObjects.legendBounds.MaxPoint.Y);
      
      bool updateSuccess = true;
      updateSuccess = UpdateObjectTable("NPAPLEGENDP", planObjects.SelectedLegendObjects, "selitysosan kuvakkeita", originPt, true, false);
      if(updateSuccess) updateSuccess = UpdateObjectTable("NPAPLEGENDTP", planObjects.SelectedMTexts, "selitysosan selitystekstejä", originPt, true, false);
      planObjects.DeleteTemporaryObjects();

      if(updateSuccess)
      {
        tr.Commit();
      }
      else
      {
        tr.Rollback();
      }
      tr.Dispose();
      
      return true;
    }
    
    /// <summary>
    /// Design tables: origin (0,0) and isPublish false, with keepExisting passed through.
    /// </summary>
    public bool UpdateDesignDbTable(string tableName, ObjectIdCollection objIds, string prompt, bool keepExisting)
    {
      return UpdateObjectTable(tableName, objIds, prompt, new Point2d(0,0), false, keepExisting);
    }
    
    /// <summary>
    /// Publish tables: origin (0,0), isPublish true, and existing rows replaced rather than kept.
    /// </summary>
    public bool UpdateObjectTable(string tableName, ObjectIdCollection objIds, string prompt)
    {
      return UpdateObjectTable(tableName, objIds, prompt, new Point2d(0,0), true, false);
    }
    
    /// <summary>
    /// Matches the plan's rows in tableName to objIds by position. The i-th written row gets key
    /// index i. Indices below the existing row count are updated, later ones are inserted, and any
    /// existing rows past the last written index are deleted one by one. The columns for each
    /// entity depend on the table name. SQL runs on the caller's cmd and transaction, and entities
    /// are read in a drawing transaction. The method returns false on the first failed row or
    /// exception.
    /// </summary>
    public bool UpdateObjectTable(string tableName, ObjectIdCollection objIds, string prompt, Point2d originPt,  bool isPublish, bool keepExisting)
    {
      Database db = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
      Editor ed = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
      
      var planIdData = new Dictionary<string,string>();
      planIdData["PLANID"] = planDbId;
      int dbItemIndex = 0;
      // GetNumObjects uses the shared cmd, so the count is read inside the caller's transaction.
      int numDbObjects = GetNumObjects(tableName);
      // keepExisting appends new rows. Numbering starts after the existing rows, and a count of
      // zero makes every row an insert and skips the trailing delete. For example, 5 existing rows
      // and 3 objects give indices 5, 6 and 7, all inserted.
      if(keepExisting)
      {
        dbItemIndex = numDbObjects;
        numDbObjects = 0;
      }
      int numRepObjects = objIds.Count;
      
      // The plan's rows are cleared first when the count failed (-1) or nothing was selected. With
      // -1 and 4 objects, everything is deleted, indices 0–3 are inserted, and the trailing delete
      // loop does not run.
      if(numDbObjects < 0 || (numRepObjects == 0 && numDbObjects > 0))
      {
        cmd.CommandText = sql.BuildDelete(tableName, planIdData);
        try { cmd.ExecuteNonQuery(); }
        catch { return false; }
      }
      if(numRepObjects == 0) return true;
      bool success = true;
      
      var columnData = new Dictionary<string, string>(); // store all column data for a row here
      // The id column is the table name after its first four characters plus ID, e.g. NPAPLINEP
      // gives LINEPID.
      string idColumnName = tableName.Substring(4) + "ID";
      // StartsWith lets design and publish names share a flag, e.g. NPAPTEXT and NPAPTEXTP. The
      // else-if order below decides which branch a name reaches first.
      bool isLines = tableName.StartsWith("NPAPLINE");
      bool isBorders = tableName.StartsWith("NPAPBORDER");
      bool isUsage = tableName.StartsWith("NPAPUSAGE");
      bool isTexts = tableName.StartsWith("NPAPTEXT");
      bool isSymbols = tableName  .StartsWith("NPAPSYMBOL");
      using(Transaction tr = db.TransactionManager.StartTransaction())
      {
        ProgressMeter pm = new ProgressMeter();
        // The limit is the larger of the object count and the existing row count, because the
        // write loop and the delete loop both advance the meter.
        int prMeterLim = numRepObjects;
        if(numDbObjects > prMeterLim) prMeterLim = numDbObjects;
        pm.SetLimit(prMeterLim);
        string pmMsg = "Talletetaan " + prompt;
        pm.Start(pmMsg);
        
        // originPt holds only during this write and is reset to (0,0) afterwards, also after an
        // exception.
        sql.originPt = originPt;
        try
        {
          foreach(ObjectId objId in objIds)
          {
            columnData.Clear();
            // Erased entities can be opened here and are skipped on the next line.
            var entity = tr.GetObject(objId,OpenMode.ForRead, true, true) as Entity;
            if(entity.IsErased) continue;
            string regCode = "";
            // For isVidPlan the regulation code comes from XData. Otherwise it comes from the
            // layer name, and layers shorter than 10 characters are skipped.
            if(isVidPlan) regCode = GetRegCodeFromXData(entity);
            else
            {
              if(entity.Layer.Length < 10) continue;
              regCode = PlanDatabase.GetDbRegulationCode(entity.Layer);
            }
            Regulation reg = PlanDatabase.GetRegulation(regCode);
            // Design mode drops entities whose type does not match the regulation's DB type. For
            // example, a polyline under a Symbol regulation is skipped, and the default type
            // requires a DBText.
            if(!isPublish && reg != null)
            {
              if(reg.Type == default(Regulation.DBType) && entity as DBText == null) continue;
              if(reg.Type == Regulation.DBType.Symbol && entity as BlockReference == null) continue;
              if(reg.Type == Regulation.DBType.Text && entity as DBText == null) continue;
              if(reg.Type == Regulation.DBType.Line && entity as Polyline == null) continue;
            }
            // The description defaults to the regulation code and is replaced by the last non-null
            // hyperlink's description.
            string layerDesc = regCode;
            HyperLinkCollection hyperLinks = entity.Hyperlinks;
            foreach(HyperLink hl in hyperLinks)
            {
              if(hl != null)
              {
                layerDesc = hl.Description;
              }
            }
            // Border tables get no regulation columns. REGNAME is written only for publish tables
            // other than NPAPLEGENDTP, and it is null for an unknown regulation.
            if(!isBorders)
            {
              columnData["REGLIBID"] = "0";
              columnData["REGCODE"] = regCode;
              if(isPublish && tableName != "NPAPLEGENDTP") columnData["REGNAME"] = reg == null ? null : reg.Description;
            }
            
            if(isBorders)
            {
              string geometryVal = sql.BuildValue(entity,false,tr);
              if(geometryVal == "")  continue;
              
              string borderType = "";
              // For isVidPlan the type follows from the layer's first six characters. Otherwise it
              // is the three characters from index 11 of a layer longer than 10, e.g.
              // ABCDEFGHIJK840 gives 840.
              if(isVidPlan)
              {
                string regPrefix = entity.Layer.Substring(0,6);
                if(regPrefix == "K00162" || regPrefix == "K00167") borderType = "840";
                else if(regPrefix == "K00163" || regPrefix == "K00168" || regPrefix == "K00176") borderType = "890";
                else if(regPrefix == "K00266") borderType = "860";
                else borderType = "850";
              }
              else if(entity.Layer.Length > 10) borderType = entity.Layer.Substring(11,3);
              columnData["BORDERTYPE"] = borderType;
              if(isPublish)
              {
                // A known code is named from borderTypes; an unknown one keeps layerDesc.
                if(borderTypes.ContainsKey(borderType)) layerDesc = borderTypes[borderType];
                columnData["BORDERNAME"] = layerDesc;
              }
              columnData["BORDERGEOMETRY"] = geometryVal;
            }
            else if(isLines || tableName == "NPAPCROSSLINE" || tableName == "NPAPHATCHP" || 
              tableName == "NPAPDECOLINE" || tableName == "NPAPSYMBOLLINE" || tableName == "NPAPGLINEP")
            {
              string geometryVal = sql.BuildValue(entity,false,tr);
              if(geometryVal == "")  continue;
              columnData["LINEGEOMETRY"] = geometryVal;
              // Design line rows get the nearest text stored under the same regulation code, found
              // by FindClosestText with limit 100.0. When there is none, the LINE text columns are
              // set to null.
              if(isLines && !isPublish)
              {
                ObjectIdCollection textIds = null;
                DBText nearestText= null;
                if(layerLineTexts.TryGetValue(regCode, out textIds))
                {
                  ObjectId nearestTextId = PlanDatabase.FindClosestText(objId, textIds, 100.0);
                  if(ObjectId.Null != nearestTextId) 
                    nearestText = tr.GetObject(nearestTextId, OpenMode.ForRead, true, true) as DBText;
                }
                AddTextColumnData(nearestText, "LINE", columnData);
              }
            }
            else if(isTexts)
            {
              DBText dbText = entity as DBText;
              if(dbText == null) continue;
              // Publish texts get the full publish columns with justification. Design texts get
              // the unprefixed TEXT, TEXTSIZE, TEXTPT and TEXTANGLE columns.
              if(isPublish) AddTextColumnPublishData(dbText, "TEXTPT", ref columnData, tr, true);
              else AddTextColumnData(dbText, "", columnData);
            }
            else if(isUsage)
            {
              DBText dbText = entity as DBText;
              if(dbText == null) continue;
              double textSize = dbText.Height;
              // Publishing scales the height by 1.4, the same factor AddTextColumnPublishData
              // applies.
              if(isPublish) textSize *= 1.4;
              columnData["USAGETEXT"] = dbText.TextString; 
              columnData["USAGETEXTSIZE"] = sql.DoubleToString(textSize); 
              Point3d usagePt = dbText.AlignmentPoint;
              // An alignment point at the origin falls back to the insertion Position.
              if(usagePt.IsEqualTo(new Point3d(0,0,0))) usagePt = dbText.Position;
              columnData["USAGEPT"] = sql.PointToString(usagePt);
            }
            else if(tableName == "NPAPBOUNDARYP")
            {
              string geometryVal = "";
              if(entity as Polyline != null) geometryVal = sql.BuildValue(entity as Polyline, true);
              else if(entity as MPolygon != null) geometryVal = sql.BuildValue(entity as MPolygon);
              else continue;
              string layerName = entity.Layer;
              // The usage text is the layer name after 12 characters, or 10 for isVidPlan, and
              // shorter names are skipped. For example, a 15-character name under the 12 rule
              // yields its last 3 characters.
              int usagePrefixLen = 12;
              if(isVidPlan) usagePrefixLen = 10;
              if(layerName.Length < usagePrefixLen) continue;
              columnData["USAGETEXT"] = entity.Layer.Substring(usagePrefixLen);
              columnData["PGGEOMETRY"] = geometryVal;
            }
            else if(isSymbols)
            {
              BlockReference blockRef = tr.GetObject(objId, OpenMode.ForRead, true, true) as BlockReference;
              if(blockRef == null || blockRef.IsErased) continue;
              double symbolAngle = blockRef.Rotation;
              // Rotation in radians becomes degrees for publish rows (57.29578 ≈ 180/π); design
              // rows keep radians.
              if(isPublish) symbolAngle *= 57.29578;
              columnData["SYMBOLANGLE"] = sql.DoubleToString(symbolAngle); 
              columnData["SYMBOLSCALE"] = sql.DoubleToString(blockRef.ScaleFactors.X);
              String symbolText = null;
              // Only the first attribute's text is stored; a block without attributes gives null.
              if(blockRef.AttributeCollection.Count > 0)
              {
                foreach(ObjectId attId in blockRef.AttributeCollection)
                {
                  AttributeReference attRef = tr.GetObject(attId, OpenMode.ForRead, false, true) as AttributeReference;
                  if(attRef == null) break;
                  symbolText = attRef.TextString;
                  break;
                }
              }
              columnData["SYMBOLTEXT"] = symbolText;
              columnData["SYMBOLPT"] = sql.PointToString(blockRef.Position);
            }
            else if(tableName == "NPAPDECOPG" || tableName == "NPAPHATCHPG" || tableName == "NPAPSYMBOLPG")
            {
              string geometryVal = sql.BuildValue(entity, true, tr);
              if(geometryVal == "") continue;
              columnData["PGGEOMETRY"] = geometryVal;
            }
            else if(tableName == "NPAPLEGENDP")
            {
              // Legend texts are stored as text columns with their point in GEOMETRY. Other
              // entities are built into GEOMETRY, and solids are flagged isPolygon.
              bool isPolygon = false;
              if(entity as DBText != null)
                AddTextColumnPublishData(entity as DBText, "GEOMETRY", ref columnData, tr, true);
              else if(entity as Solid != null) isPolygon = true;
              if(!(entity as DBText != null))
              {
                string geometryVal = sql.BuildValue(entity, isPolygon, tr);
                if(geometryVal == "")  continue;
                columnData["GEOMETRY"] = geometryVal;
              }
            }
            else if(tableName == "NPAPLEGENDTP")
            {
              // Each MText row is written as its own database row, with ROWNR starting at 1.
              // dbItemIndex advances per text row, and the common write below is skipped for this
              // table.
              MText mText = entity as MText;
              if(mText == null) continue;             
              int rowNr = 1;
              foreach(DBText text in PlanDatabase.GetMTextRows(mText))
              {
                columnData["ROWNR"] = rowNr.ToString();
                AddTextColumnPublishData(text, "TEXTPT",  ref columnData, tr, false);
                if(!UpdateObjectRow(tableName, idColumnName, columnData, dbItemIndex, numDbObjects, isPublish))
                {
                  success = false;
                  break;
                }
                rowNr++;
                dbItemIndex++;
              }
            }
            // A failed row inside the MText loop also stops the loop over entities.
            if(!success) break;
            if(tableName != "NPAPLEGENDTP")
            {
              if(!UpdateObjectRow(tableName, idColumnName, columnData, dbItemIndex, numDbObjects, isPublish))
              {
                success = false;
                break;
              }
              dbItemIndex++;
            }
            pm.MeterProgress();
          }
          // Deletes the leftover existing rows by key, and each delete must hit exactly one row.
          // For example, 6 existing rows and 4 written delete indices 4 and 5.
          while(success && dbItemIndex < numDbObjects)
          {
            cmd.CommandText = sql.BuildDelete(tableName, PlanObjectKey(idColumnName, dbItemIndex, isPublish));
            if(cmd.ExecuteNonQuery() != 1) success = false;
            dbItemIndex++;
            pm.MeterProgress();
          }
        }
        catch(System.Exception e)
        {
          MessageBox.Show(e.ToString(), "Tietokantatalletus epäonnistui.");
          success = false;
          // The failing statement's text is echoed to the command line after the message.
          if(cmd != null) ed.WriteMessage((cmd as OracleCommand).CommandText);
        }
        sql.originPt = new Point2d(0,0);
        // The drawing transaction was only read from; the commit just ends it.
        tr.Commit();
        pm.Stop();
        pm.Dispose();
      }
      return success;
    }
    
    /// <summary>
    /// Writes one row keyed by PLANID plus the object id from PlanObjectKey. An index below
    /// numExistingRows is an UPDATE; otherwise the key columns are merged into columnData and the
    /// row is INSERTed. Either statement must affect exactly one row, or the method returns false.
    /// The merged keys stay in the caller's dictionary, and the next call with the same dictionary
    /// overwrites them.
    /// </summary>
    public bool UpdateObjectRow(string tableName, string idColumnName, Dictionary<string, string> columnData, int rowIndex, int numExistingRows, bool isPublish)
    {
      var keyData = PlanObjectKey(idColumnName, rowIndex, isPublish);
      if(rowIndex < numExistingRows)
      {
        cmd.CommandText = sql.BuildUpdate(tableName, columnData, keyData);
        if(cmd.ExecuteNonQuery() != 1) return false;
      }
      else
      {
        foreach(var kp in keyData) columnData[kp.Key] = kp.Value;
        cmd.CommandText = sql.BuildInsert(tableName, columnData);
        if(cmd.ExecuteNonQuery() != 1) return false;
      }
      return true;
    }
    
    /// <summary>
    /// Fills the publish text columns. %%d and %%D become °, and %%178 becomes ². %%U or %%u is
    /// removed and marked by appending _U to the style name, so "%%UArea 12%%178" stores "Area 12²"
    /// with style name plus _U. The height is scaled by 1.4. When sql.ColumnTypes declares the
    /// target column with a non-Point type, the position is rebuilt through BuildValue.
    /// </summary>
    public void AddTextColumnPublishData(DBText text, string geometryColumnName, ref Dictionary<string, string> columnData, Transaction tr, bool hasJustification)
    {
      string textString = text.TextString.Replace("%%d","°"); // Degree char
      textString = textString.Replace("%%D","°"); // Alt. Degree char
      textString = textString.Replace("%%178","²");
      string underlining = "";
      if(textString.Contains("%%U") || textString.Contains("%%u"))
      {
        underlining = "_U";
        textString = textString.Replace("%%U",""); 
        textString = textString.Replace("%%u",""); 
      }
      columnData["TEXT"] = textString;
      columnData["TEXTSIZE"] = sql.DoubleToString(text.Height * 1.4);
      Point3d textPt = text.AlignmentPoint;
      if(textPt.IsEqualTo(new Point3d(0,0,0))) textPt = text.Position;
      columnData[geometryColumnName] = sql.PointToString(textPt);
      if(sql.ColumnTypes.ContainsKey(geometryColumnName) && sql.ColumnTypes[geometryColumnName] != SqlBuilder.ColumnType.Point) columnData[geometryColumnName] = sql.BuildValue(textPt);
      if(hasJustification)
      {
        // Angle is converted from radians to degrees; justification is written only when
        // hasJustification.
        columnData["TEXTANGLE"] = sql.DoubleToString(text.Rotation * 57.29578);
        columnData["TEXTHORJUST"] = sql.JustificationToString(text.HorizontalMode);
        columnData["TEXTVERJUST"] = sql.JustificationToString(text.VerticalMode);
      }
      TextStyleTableRecord tsr = tr.GetObject(text.TextStyleId, OpenMode.ForRead) as TextStyleTableRecord;
      columnData["TEXTSTYLE"] = tsr == null ? null : tsr.Name + underlining;
    }
    
    /// <summary>
    /// Fills the design text columns under columnPrefix. A null text sets all four columns to null
    /// so the row still carries them. Unlike the publish variant, size is unscaled and angle stays
    /// in radians.
    /// </summary>
    public void AddTextColumnData(DBText text, string columnPrefix, Dictionary<string, string> columnData)
    {
      if(text == null)
      {
        columnData[columnPrefix + "TEXT"] = null;
        columnData[columnPrefix + "TEXTSIZE"] = null; 
        columnData[columnPrefix + "TEXTPT"] = null;
        columnData[columnPrefix + "TEXTANGLE"] = null;
        return;
      }
      columnData[columnPrefix + "TEXT"] = text.TextString; 
      columnData[columnPrefix + "TEXTSIZE"] = sql.DoubleToString(text.Height); 
      Point3d textPt = text.AlignmentPoint;
      if(textPt.IsEqualTo(new Point3d(0,0,0))) textPt = text.Position;
      columnData[columnPrefix + "TEXTPT"] = sql.PointToString(textPt);
      if(text != null && sql.ColumnTypes.ContainsKey(columnPrefix + "TEXTPT") && sql.ColumnTypes[columnPrefix + "TEXTPT"] != SqlBuilder.ColumnType.Point) 
        columnData[columnPrefix + "TEXTPT"] = sql.BuildValue(textPt);
      columnData[columnPrefix + "TEXTANGLE"] = sql.DoubleToString(text.Rotation);
    }
    
    /// <summary>
    /// Tables cleared by DeleteSavedPlan: 17 publish tables and 6 design tables, each list ending
    /// with its plan header table.
    /// </summary>
    private static string[] publishAreaPlanTables = new string[] {"NPAPBORDERP", "NPAPBOUNDARYP", "NPAPCROSSLINE",
      "NPAPDECOLINE", "NPAPDECOPG", "NPAPGLINEP", "NPAPHATCHP", "NPAPHATCHPG", "NPAPLEGENDP", "NPAPLEGENDTP", 
      "NPAPLINEP", "NPAPSYMBOLLINE", "NPAPSYMBOLP", "NPAPSYMBOLPG", "NPAPTEXTP", "NPAPUSAGEP", "NPAPPLANP"};
    private static string[] areaPlanTables = new string[] {"NPAPBORDER", "NPAPLINE", 
      "NPAPSYMBOL", "NPAPTEXT", "NPAPUSAGE", "NPAPPLAN"};
      
    /// <summary>
    /// Deletes the plan's rows from each table in the chosen list within one transaction, binding
    /// :planId once for all statements. The first exception stops the loop and rolls everything
    /// back.
    /// </summary>
    public bool DeleteSavedPlan(string planId, bool isPublish)
    {
      cmd = oConnection.CreateCommand();
      OracleTransaction tr = oConnection.BeginTransaction();
      cmd.Transaction = tr;
      cmd.Parameters.Add(new OracleParameter("planId", planId));
      
      bool success = true;
      string[] tables = (isPublish ? publishAreaPlanTables : areaPlanTables);
      foreach(var tableName in tables)
      {
        cmd.CommandText = "DELETE FROM " + tableName + " WHERE PLANID = :planId";
        try { cmd.ExecuteNonQuery(); }
        catch(System.Exception e)
        {
          MessageBox.Show(e.ToString(), "Virhe tietokannan kaavatietojen poistossa.");
          success = false;
          break;
        }
      }
      cmd.Parameters.Clear();
      
      if(success)
      {
        tr.Commit();
      }
      else
      {
        tr.Rollback();
      }
      tr.Dispose();
      
      return success;
    }
    
    /// <summary>
    /// Maps display text to plan id, ordered by code and version. Code A1, version 2, name X and an
    /// empty description give "A1, versio 2 : X". A repeated display text keeps only the later id,
    /// and any exception returns null.
    /// </summary>
    public Dictionary<string,string> GetSavedPlans(bool isPublish)
    {
      var plans = new Dictionary<string,string>();
      cmd = oConnection.CreateCommand();
      string tableName = "NPAPPLAN";
      if(isPublish) tableName += "P";
      cmd.CommandText = "SELECT PLANID,PLANCODE,PLANVERSION,PLANNAME,PLANDESC FROM " + tableName + " ORDER BY PLANCODE,PLANVERSION";
      try
      {
        OracleDataReader rdr = cmd.ExecuteReader();
        while(rdr.Read())
        {
          string planId = rdr.GetValue(0).ToString();
          string planDesc = rdr.GetValue(1).ToString() + ", versio " + rdr.GetValue(2).ToString()
            + " : " + rdr.GetValue(3).ToString();
          if(rdr.GetValue(4).ToString() != "") planDesc += ", " + rdr.GetValue(4).ToString();
          plans[planDesc] = planId;
        }
      }
      catch(System.Exception)
      {
        plans.Clear();
        return null;
      }
      return plans;
    }
    
    /// <summary>
    /// Builds the object row key: PLANID plus the id column set to the index. Publish keys prefix
    /// the plan id, e.g. plan 9100042 and index 3 give "9100042_3".
    /// </summary>
    private Dictionary<string,string> PlanObjectKey(string idColumnName, int index, bool isPublish)
    {
      var keyData = new Dictionary<string,string>(2);
      keyData["PLANID"] = planDbId;
      keyData[idColumnName] = index.ToString();
      if(isPublish) keyData[idColumnName] = planDbId + "_" + keyData[idColumnName];
      return keyData;
    }

    /// <summary>
    /// Chooses XData regulation codes and the alternative layer rules; it is copied to planObjects
    /// before selection.
    /// </summary>
    public bool isVidPlan;
    /// <summary>
    /// Shared by all helpers. Each top-level operation replaces it via CreateCommand and binds it
    /// to that operation's transaction.
    /// </summary>
    private OracleCommand cmd = new OracleCommand();
    /// <summary>
    /// Holds state across calls: SrId is set by SavePlanInfo, and originPt by UpdateObjectTable.
    /// </summary>
    private SqlBuilder sql = new SqlBuilder();
    /// <summary>
    /// Empty until SavePlanInfo sets it; every object row and plan lookup is keyed by it.
    /// </summary>
    protected string planDbId = "";
  }
}
