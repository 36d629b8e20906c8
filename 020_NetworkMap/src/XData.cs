using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Globalization;

namespace NetworkMap
{
	///<summary>
	/// Support for attaching and reading layout attributes as AutoCAD XData with a self made convention for compatiblity layer.
	///</summary>
	internal class XData
	{
		#region tuples and buffer manipulation
		/// <summary>
		/// Values are DXF group codes: 1000 is an XData string, 1001 is the registered application
		/// name, and 1002 is a control string holding "{" or "}".
		/// </summary>
		internal enum XDValueType {  // RefName tuple attributes (name, value)
			String = 1000,
			AppName = 1001,
			ListBracket = 1002,	// Indicates opening or closing of list
		}
		#endregion

		/// <summary>
		/// Handles registration of unique AutoCAD application names (context) to pass to AutoCAD XData functionality.
		/// </summary>
		/// <param name="regAppName">Unique key name (registration) of the reference to look up - not to be confused with movement name found in referenceName tuple attribute!</param>
		internal static void InitRegApp(string regAppName)
		{
			InitRegApps(new List<string> { regAppName });
		}

		/// <summary>
		/// Handles registration of unique AutoCAD application names
		/// One instance for each RefName - any declared RefName that is not declared leads to write violation exception
		/// BENEFIT - gives individual access for updates of different atributes depending on refname differentiation
		/// </summary>
		/// <param name="regAppName">Unique key name (registration) of the reference to look up - not to be confused with movement name found in referenceName tuple attribute!</param>
		internal static void InitRegApps(List<string> regAppNames)
		{
			// Without an active document there is no database to register into, and the call
			// silently does nothing.
			var doc = Application.DocumentManager.MdiActiveDocument;
			if (doc == null) return;

			var db = doc.Database;
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				RegAppTable rt = (RegAppTable) tr.GetObject(db.RegAppTableId, OpenMode.ForRead);

				foreach (var regAppName in regAppNames)
				{
					// Writing XData under an unregistered application name fails, so each name is
					// added to the RegAppTable once. The table is upgraded to write only when a
					// name is actually missing.
					if (!rt.Has(regAppName))
					{
						if (!rt.IsWriteEnabled)
							rt.UpgradeOpen();
						RegAppTableRecord rtr = new RegAppTableRecord()
						                        {
							                        Name = regAppName
						                        };
						rt.Add(rtr);
						tr.AddNewlyCreatedDBObject(rtr, true);
					}
				}

				// Commit is required even when nothing was added; otherwise the new records are
				// rolled back when the transaction is disposed.
				tr.Commit();
			}
		}
		
		internal void Erase(Transaction tr, List<ObjectId> objIds) {
			foreach (var objectId in objIds)
				Erase(tr, objectId);
		}

		/// <summary>
		/// Ids that are null or invalid count as success, and only an id whose object cannot be
		/// opened returns false.
		/// </summary>
		internal bool Erase(Transaction tr, ObjectId objId) {
			if (objId.IsValid && !objId.IsNull) {
				var dbObj = MapDrawing.GetDBObject(tr, objId, OpenMode.ForWrite);
				if (dbObj == null)
					return false;

				dbObj.Erase();
			}

			return true;
		}		

		// Adds a multi dimensional list of type "{{{ ... }{ ... }}{{ ... }}}" to result buffer rb
		internal ResultBuffer AddListOfLists(ResultBuffer rb, List<List<string>> handleLists) {
			AddListStart(rb);
			foreach (var handleList in handleLists)
				AddList(rb, handleList);
			AddListEnd(rb);
			return rb;
		}

		// Adds a list of type "{ [node] [elm] [rel] [work] }" to result buffer rb
		internal void AddList(ResultBuffer rb, List<string> handleList) {
			AddListStart(rb);
			foreach (var handle in handleList)
				AddValue(rb, handle);
			AddListEnd(rb);
		}

		#region AutoCAD XData update and read

		/// <summary>
		/// Reads registered XData of type {appName {value} {value2}....} given an object id.
		/// </summary>
		internal static TypedValue[] Get(Transaction tr, ObjectId objId, string appName) {
			// Only entities are read here; an object of another DBObject type yields null just
			// like a missing object.
			var dbObj = MapDrawing.GetDBObject(tr, objId, OpenMode.ForRead) as Entity;
			if (dbObj == null)
				return null;

			return Get(dbObj, appName);
		}

		/// <summary>
		/// Reads registered XData of type {appName {value} {value2}....} given a dbObj.
		/// </summary>
		/// <returns>Ordered data associated with the registered AutoCAD application (context) name.</returns>
		internal static TypedValue[] Get(DBObject dbObj, string appName) {
			if (dbObj == null) return null;

			var rb = dbObj.GetXDataForApplication(appName);
			if (rb == null) return null;

			// The first element is the 1001 application name entry, so it is dropped and callers
			// get only the values.
			return rb.AsArray().Skip(1).ToArray();
		}
		
		/// <summary>
		/// Finds ObjectId given "AABA" style handle string.
		/// </summary>
		internal static ObjectId GetObjectId(string handleString) {
			if (handleString == null)
				return ObjectId.Null;
			
			long handleVal;
			// Handles are hex text, so "1F" parses to 31. Text that does not parse yields
			// ObjectId.Null without touching the database.
			if (!long.TryParse(handleString, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out handleVal))
				return ObjectId.Null;

			ObjectId objId;
			// The lookup always runs against the active document's database, and an unknown handle
			// leaves objId as ObjectId.Null.
			Application.DocumentManager.MdiActiveDocument.Database.TryGetObjectId(new Handle(handleVal), out objId);

			return objId;
		}

		/// <summary>
		/// Updates AutoCAD XData associated with object id given the modified ResultBuffer.
		/// </summary>
		/// <returns>True if it succeeded.</returns>
		internal bool Attach(Transaction tr, ResultBuffer rb, ObjectId objId) {
			if (!objId.IsValid || objId.IsNull)
				return false;

			var dbObj = MapDrawing.GetDBObject(tr, objId, OpenMode.ForWrite) as Entity;
			if (dbObj == null)
				return false;

			// Manipulate properties and then make them permanent overwriting old liners
			dbObj.XData = rb;
			return true;
		}
		#endregion

        #region Handling of typed values object including "{}" convention (listbracket) overhead
        /// <summary>
		///  Creates a new result buffer with AutoCAD registered application type attribute string refName.
		/// </summary>
		/// <returns>New result buffer with registered AutoCAD application (context) name.</returns>
		internal static ResultBuffer Create(string appName) {
			return new ResultBuffer(new TypedValue((int)XDValueType.AppName,	/* Has to match regapp name */ appName));
		}

		/// <summary>
		/// Adds string value to the provided result buffer. Terminates the attribute list if attribute value null or empty.
		/// </summary>
		internal static void AddValue(ResultBuffer rb, object obj) {
			string value = null;

			// Null and invalid object ids are both stored as the text "nil", so a reader cannot
			// tell them apart.
			if (obj == null)
				value = "nil";

			if (obj is ObjectId) {
				var objId = (ObjectId) obj;
				if (IsValid(objId))
					value = objId.Handle.ToString();
				else
					value = "nil";
			} else if (obj != null)
				value = obj.ToString();

			AddString(rb, value);
		}

		/// <summary>
		/// Adds string value to the provided result buffer. Terminates the attribute list if attribute value null or empty.
		/// </summary>
		internal static void AddString(ResultBuffer rb, string str) {
			rb.Add(new TypedValue((int)XDValueType.String, str));
		}

		internal static void AddListStart(ResultBuffer rb) {
			rb.Add(new TypedValue((int) XDValueType.ListBracket, "{"));
		}

		internal static void AddListEnd(ResultBuffer rb) {
			rb.Add(new TypedValue((int) XDValueType.ListBracket, "}"));
		}

		internal static bool IsValid(ObjectId objId) {
			return !objId.IsNull && objId.IsValid;
		}
		#endregion

		#region AutoCAD UI communication for debugging purposes
		/// <summary>
		/// Basic output to user in command line interface of AutoCAD.
		/// </summary>
		/// <param name="msg">Message to show in autocad command line interface to user</param>
		internal static void WriteLine(string msg) {
			// The leading space and trailing newline keep the message from joining the current
			// prompt text.
			WriteText(" " + msg + "\n");
		}

		/// <summary>
		/// Basic output to user in command line interface of AutoCAD. Have to start at new line to get clean output, message otherwise follows last prompt.
		/// </summary>
		private static void WriteText(string msg) {
			Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg);
		}
		#endregion
	}

	#region RbDataType TypeExtender for overhead Result Buffer training
	/// <summary>
	/// Defines the types that can be stored within result buffers.
	/// </summary>
	internal enum RbDataType
	{
		/// <summary>
		/// No data
		/// </summary>
		None = 5000,

		/// <summary>
		/// A real (floating-point) number
		/// </summary>
		Double = 5001,

		/// <summary>
		/// A 2D point or vector
		/// </summary>
		Point2d = 5002,

		/// <summary>
		/// A 16-bit integer
		/// </summary>
		Int16 = 5003,

		/// <summary>
		/// An angle
		/// </summary>
		Angle = 5004,

		/// <summary>
		/// A text string
		/// </summary>
		Text = 5005,

		/// <summary>
		/// An entity Id
		/// </summary>
		ObjectId = 5006,

		/// <summary>
		/// A selection set
		/// </summary>
		SelectionSet = 5007,

		/// <summary>
		/// Previously visible, "Group code", now always returns the
		/// value 'None'
		/// </summary>
		Orientation = 5008,

		/// <summary>
		/// A 3D point or vector
		/// </summary>
		Point3d = 5009,

		/// <summary>
		/// A signed binary integer
		/// </summary>
		Int32 = 5010,

		/// <summary>
		/// Denotes a void return value
		/// </summary>
		Void = 5014,

		/// <summary>
		/// Denotes the beginning of a list within the result buffer
		/// </summary>
		ListBegin = 5016,

		/// <summary>
		/// Denotes the end of a list within the result buffer
		/// </summary>
		ListEnd = 5017,

		/// <summary>
		/// A single dotted pair, much like an entry in a dictionary
		/// </summary>
		DottedPair = 5018,

		/// <summary>
		/// Not specifically used in the AcEd library, but in other libraries
		/// included with AutoCAD:
		/// http://forums.autodesk.com/t5/Visual-LISP-AutoLISP-and-General/Get-selectionset-from-a-ssnamex-call-shortest-lisp-routine/m-p/1740548
		/// </summary>
		Nil = 5019,

		/// <summary>
		/// Not used at all - this is the closing quote of the "TAIL" of a
		/// dotted pair, indicating the total end of a dotted pair list
		/// </summary>
		T_atom = 5021
	}
	#endregion

}
