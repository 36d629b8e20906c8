/*
 * Exposes AutoCAD commands and AutoLISP functions that unpack their arguments and pass the work to
 * one MapDrawing and one MapDatabase. Both are static fields, so state such as the login stored by
 * SetDatabase carries over to later calls. The commands and the LISP functions that draw or update
 * call m_dwg.Init first and stop when it returns false. LISP functions return nil on bad input or
 * failure and T on success. UpdateInGrid builds a TableData from a flat argument list, shows it in
 * an edit dialog, and returns the edited rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using System.Windows.Forms;

namespace NetworkMap
{
  public class MapDrawingCommands
  {
    static MapDrawing m_dwg = new MapDrawing();
    static MapDatabase m_db = new MapDatabase();
    /// <summary>
    /// Returned to the LISP caller as nil and T.
    /// </summary>
    static TypedValue rtNil = new TypedValue((int)LispDataType.Nil);
    static TypedValue rtT = new TypedValue((int)LispDataType.T_atom);

    public MapDrawingCommands() { }

    /// <summary>
    /// Piirtää network atributeilla varustetun structure komponentit ja van session
    /// </summary>
    [CommandMethod("MILEREX_GARNOTRO_UTILITY", "MILEREX_Garnotro_AttachStruct", CommandFlags.Modal)]
    public void AttachStructure()
    {
      // Passes false where DrawFromDatabase passes its erpData flag. A false result ends the
      // command without a message.
      if (!m_dwg.Init(false, m_db))
        return;
      m_dwg.AttachStructure();
    }
    /// <summary>
    /// Irrottaa structure komponentit van sessionista
    /// </summary>
    [CommandMethod("MILEREX_GARNOTRO_UTILITY", "MILEREX_Garnotro_DetachStruct", CommandFlags.Modal)]
    public void DetachStructure()
    {
      if (!m_dwg.Init(false, m_db))
        return;
      m_dwg.DetachStructure();
    }
    /// <summary>
    /// Irrottaa van sessionin leikkauspisteet ja viemärin viivat
    /// </summary>
    [CommandMethod("MILEREX_GARNOTRO_UTILITY", "MILEREX_Garnotro_DetachCss", CommandFlags.Modal)]
    public void DrawCanalCs()
    {
      if (!m_dwg.Init(false, m_db))
        return;
      m_dwg.DetachCrossSections();
    }
    /// <summary>
    /// Lisää sessioniin leikkauspisteet ja viemärin viivat
    /// </summary>
    [CommandMethod("MILEREX_GARNOTRO_UTILITY", "MILEREX_Garnotro_AttachCs", CommandFlags.Modal)]
    public void SaveCanalCs()
    {
      if (!m_dwg.Init(false, m_db))
        return;
      m_dwg.AttachCrossSection();
    }
    /// <summary>
    /// Lisää grid taulun
    /// </summary>
    [LispFunction("milerex_garnotro_update_in_grid")]
    public object UpdateInGrid(ResultBuffer rb)
    {
      TableData td = new TableData();
      TypedValue[] tvList = rb.AsArray();
      // Elements 0 to 7 hold fixed arguments and at least one field name must follow, so at least
      // nine elements are required. Elements 0 and 6 may be nil, and element 7 is not read.
      if (tvList.Length < 9)
      {
        m_dwg.WriteLine("UpdateInGrid : Invalid arguments.");
        return rtNil;
      }
      // Table name
      string tableName = null;
      if (tvList[0].Value != null)
        tableName = tvList[0].Value.ToString();
      // Dialog title and validation error message
      string title = tvList[1].Value.ToString();
      string validErrMsg = tvList[2].Value.ToString();
      // Column names
      string ordNrCn = tvList[3].Value.ToString();
      string userCn = tvList[4].Value.ToString();
      string dateCn = tvList[5].Value.ToString();
      string erpId = null;
      if (tvList[6].Value != null)
        erpId = tvList[6].Value.ToString();
      // Dialog fields
      int ind = 8;
      List<string> colNames = new List<string>();
      // Collects text elements as field names until a list end. ind counts every element consumed,
      // including the list end, so reading continues just after it. For example, with names at 8
      // and 9 and the list end at 10, ind becomes 11 and the row data starts at element 11.
      foreach (TypedValue elem in tvList.Skip(ind))
      {
        if (elem.TypeCode == (int)LispDataType.Text)
        {
          colNames.Add(elem.Value.ToString());
        }
        ind++;
        if (elem.TypeCode == (int)LispDataType.ListEnd)
          break;//no more field names
      }
      if (colNames.Count == 0)
      {
        m_dwg.WriteLine("UpdateInGrid : No column names.");
        return rtNil;
      }
      if (!td.ReadFromList(tvList.Skip(ind), tableName, colNames))
      {
        m_dwg.WriteLine("UpdateInGrid : Failed reading input list.");
        return rtNil;
      }
      TableEditForm dlg = new TableEditForm();
      DataView dataView = new DataView(td.Table);
      dlg.Data = td.Table;
      dlg.Text = title;
      dlg.TableName = tableName;
      dlg.OrderNrColumnName = ordNrCn;
      dlg.UserColumnName = userCn;
      dlg.DateColumnName = dateCn;
      dlg.ComboBoxColumnData = td.ComboBoxColumnData;
      dlg.ErpId = erpId;
      // A database connection is opened only when a table name was given. The dialog then receives
      // the database, and Init's result is not checked here.
      if (tableName != null)
      {
        m_dwg.Init(false, m_db);
        m_db.ConnectToDb();
        dlg.Db = m_db;
      }
      dlg.ValidationErrorMsg = validErrMsg;
      DialogResult res = dlg.ShowDialog();
      // Disconnects after the dialog whether or not a connection was opened.
      m_db.DisconnectFromDb();
      if (res != DialogResult.OK)
        return rtNil;
      // A cancelled dialog gives nil. Otherwise the table, with the user's edits, goes back as a
      // list.
      return td.AsList();
    }
    /// <summary>
    /// Päivittää valitun kaivon/venttiilin piirretyn symbolin
    /// </summary>
    /// <param name="rb">Sisältää ObjectId:n</param>
    [LispFunction("milerex_garnotro_update_eqs")]
    public object UpdateStructure(ResultBuffer rb)
    {
      if (rb == null)
        return rtNil;
      TypedValue[] tvs = rb.AsArray();
      // The first argument must be an ObjectId that is neither null nor invalid, or nil is
      // returned before any drawing work.
      if (tvs == null || tvs.Length == 0 || tvs[0].TypeCode != (int)LispDataType.ObjectId)
        return rtNil;
      ObjectId eqId = (ObjectId)tvs[0].Value;
      if (eqId.IsNull || !eqId.IsValid)
        return rtNil;
      if (!m_dwg.Init(false, m_db))
        return rtNil;
      m_dwg.UpdateStructure(eqId);
      return rtT;
    }
    /// <summary>
    /// Päivittää valitun kohteen leikkaukset
    /// </summary>
    /// <param name="rb">Sisältää ObjectId:n</param>
    [LispFunction("milerex_garnotro_update_css")]
    public object UpdateCrossSections(ResultBuffer rb)
    {
      if (rb == null)
        return rtNil;
      TypedValue[] tvs = rb.AsArray();
      if (tvs == null || tvs.Length == 0 || tvs[0].TypeCode != (int)LispDataType.ObjectId)
        return rtNil;
      ObjectId eqId = (ObjectId)tvs[0].Value;
      if (eqId.IsNull || !eqId.IsValid)
        return rtNil;
      if (!m_dwg.Init(false, m_db))
        return rtNil;
      m_dwg.UpdateCrossSections(eqId);
      return rtT;
    }
    /// <summary>
    /// Asettaa tietokannan kirjautumistiedot. Varsinaista tietokantayhteyttä ei avata tässä.
    /// </summary>
    /// <param name="rb">Sisältää käyttäjänimen ja salasanan</param>
    [LispFunction("milerex_garnotro_kr_setdb")]
    public object SetDatabase(ResultBuffer rb)
    {
      if (rb == null)
        return rtNil;
      ResultBufferEnumerator rbe = rb.GetEnumerator();
      string userName = null;
      // Each of the first two arguments is used only when it is text. Anything else, or a missing
      // argument, leaves null, and T is returned in every case.
      if (rbe != null && rbe.MoveNext())
      {
        if (rbe.Current.TypeCode == (int)LispDataType.Text)
          userName = rbe.Current.Value.ToString();
      }
      string pw = null;
      if (rbe != null && rbe.MoveNext())
      {
        if (rbe.Current.TypeCode == (int)LispDataType.Text)
          pw = rbe.Current.Value.ToString();
      }
      m_db.SetDatabaseLogin(userName, pw);
      return rtT;
    }
    /// <summary>
    /// Piirtää tietokannan osia, jotka eivät jo ole kuvassa.
    /// </summary>
    /// <param name="rb">Listat sisäänvaluttavien verkkojen nimistä ja piirrettävistä kohteista</param>
    [LispFunction("milerex_garnotro_kr_drawfromdb")]
    public object DrawFromDatabase(ResultBuffer rb)
    {
      if (rb == null)
        return rtNil;
      // Networks
      List<string> gdrNets = new List<string>();
      List<string> grNets = new List<string>();
      List<string> dNets = new List<string>();
      List<string> otherNets = new List<string>();
      ResultBufferEnumerator rbe = rb.GetEnumerator();
      if (rbe != null)
        rbe.MoveNext();//List begin
      // The four lists must come in this order. Each call leaves Current on the element after its
      // list, which is why the flag below is read from Current without moving on first.
      ReadRBList(rbe, gdrNets);
      ReadRBList(rbe, grNets);
      ReadRBList(rbe, dNets);
      ReadRBList(rbe, otherNets);
      bool erpData = false;
      if (rbe != null)
      {
        if (rbe.Current.TypeCode != (int)LispDataType.Nil)
        {
          erpData = true;
        }
      }
      // Default symbol size.
      double defSymScale = 1;
      // The scale is used only when the next element is a real. Otherwise the default of 1 stays.
      if (rbe != null && rbe.MoveNext())
      {
        if (rbe.Current.TypeCode == (int)LispDataType.Real)
          defSymScale = (double)rbe.Current.Value;
      }
      // Do draw
      bool drawNames = false;
      if (rbe != null && rbe.MoveNext())
      {
        if (rbe.Current.TypeCode != (int)LispDataType.Nil)
        {
          drawNames = true;
        }
      }
      // Init receives the same ERP flag as the drawing call.
      if (!m_dwg.Init(erpData, m_db))
        return rtNil;
      if (!m_dwg.DrawFromDatabase(gdrNets, grNets, dNets, otherNets, erpData, defSymScale, drawNames))
      {
        m_dwg.WriteLine("*Cancel*");
        return rtNil;
      }
      return rtT;
    }

    private void ReadRBList(ResultBufferEnumerator rbe, List<string> stringList)
    {
      if (rbe == null)
        return;
      // A nil in place of a list means an empty list. The enumerator is moved past it, so the next
      // read starts on the following argument.
      if (rbe.Current.TypeCode == (int)LispDataType.Nil)
      {
        rbe.MoveNext();
        return;
      }
      bool listEnd = false;
      while (!listEnd && rbe.MoveNext())
      {
        TypedValue tv = rbe.Current;
        // Inside the list, nil is stored as "0", T as "1", and integers and text as their string
        // form. A nested list begin is skipped, so its items are flattened, and the first list end
        // closes the list. Any other type stops reading and leaves Current on that element.
        switch ((RbDataType)tv.TypeCode)
        {
          case RbDataType.Nil:
            stringList.Add("0");
            break;
          case RbDataType.T_atom:
            stringList.Add("1");
            break;
          case RbDataType.Int16:
          case RbDataType.Text:
          case RbDataType.Int32:
            stringList.Add(tv.Value.ToString());
            break;
          case RbDataType.ListEnd:
            listEnd = true;
            rbe.MoveNext();
            break;
          case RbDataType.ListBegin:
            break;
          default:
            listEnd = true;
            break;
        }
      }
    }
  }
}
