/*
 * Stores a flat set of key/value pairs as XData on an entity under one registered application name
 * and reads them back. XDataAdd registers the name if needed, then writes each non-null pair as a
 * brace-delimited group holding key text and a typed value, replacing the entity's XData for that
 * application. XDataGet reverses this by tracking brace depth and passing each item at depth 1 to
 * clsXdataList.FillDataToken, which alternates between taking a key and storing its value. Both
 * directions run inside the caller's clsTransaction, and the entity is opened for write when
 * adding.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolteVel.Stabilization
{
    class clsXdata
    {
        /// <summary>
        /// Both writing and reading use this name, so pairs are only found again under the same
        /// name.
        /// </summary>
        private const string cRegAppName = "MILEREX_SOUDINGS_NET";
        /// <summary>
        /// DXF group codes used in the buffer; text255 and listBegin share 1000, so a switch on
        /// these values can only match one of them.
        /// </summary>
        enum typeCodes
        {
            listBegin = 1000,
            text255 = 1000, //(String) String data up to 255 bytes. The value must be in the range 0-255 bytes (the null character is automatically appended)
            appName = 1001, // (String) Indicates the start of a set of extended data for the registered application name whose value appears as an immediate follow-on to this group code.
            control = 1002, //(String) Extended data control string (only '{' and '}' are valid). There can be nested lists.
            floating = 1040, // (Floating-point number) Floating point value. The tolerance is equal to 1.0E-10.
            signedInt16 = 1070, //  (Integer) Signed short integer
            signedInt32 = 1071, // (Integer) Signed long integer.
        };
        public static void XDataAdd(clsTransaction tr, ObjectId objId, clsXdataList list)
        {
            // An invalid id makes the call do nothing, with no error.
            if (!objId.IsValid) return;
            // The application name has to be in the RegApp table before XData naming it is
            // assigned to the entity.
            AddRegAppTableRecord(tr);
            //http://forums.autodesk.com/t5/NET/getting-list-of-XData-associated-with-an-entity-given-one-of-the/td-p/3828273
            Entity oEnt = tr.GetObject(objId, OpenMode.ForWrite) as Entity;
            // The buffer starts with the application name, outside any braces, and the reader
            // relies on this to find the data.
            ResultBuffer rb = new ResultBuffer(new TypedValue((int)typeCodes.appName, cRegAppName));
            // appName No está entre las llaves {} http://forums.autodesk.com/t5/NET/getting-list-of-XData-associated-with-an-entity-given-one-of-the/td-p/3828273
            foreach (KeyValuePair<string, object> kvp in list)
            {
                // Null values are skipped entirely, key included, so such a pair is not there when
                // the data is read back.
                if (kvp.Value != null)
                {
                    rb.Add(new TypedValue((int)typeCodes.control, "{"));
                    // A pair ("Depth", 2.5) is written as 1002 "{", 1000 "Depth", 1040 2.5, 1002
                    // "}".
                    rb.Add(new TypedValue((int)typeCodes.text255, kvp.Key));  //  kvp.Key tiene que ser texto
                    if (kvp.Value is double)
                    {
                        rb.Add(new TypedValue((int)typeCodes.floating, kvp.Value));
                    }
                    else if (kvp.Value is float)
                    {
                        // A float is boxed as float, not double, so it is widened to double for
                        // the 1040 slot.
                        rb.Add(new TypedValue((int)typeCodes.floating, (double)(float)kvp.Value));
                    }
                    else if (kvp.Value is string)
                    {
                        rb.Add(new TypedValue((int)typeCodes.text255, kvp.Value));
                    }
                    else if (kvp.Value is bool)
                    {
                        // A bool goes into the 1070 slot as 1 or 0 and is read back as a short
                        // integer, not as a bool.
                        if ((bool)kvp.Value == true)
                        {
                            rb.Add(new TypedValue((int)typeCodes.signedInt16, 1));
                        }
                        else
                        {
                            rb.Add(new TypedValue((int)typeCodes.signedInt16, 0));
                        }
                    }
                    else if (kvp.Value is Int16)
                    {
                        rb.Add(new TypedValue((int)typeCodes.signedInt16, kvp.Value));
                    }
                    else if (kvp.Value is Int32)
                    {
                        rb.Add(new TypedValue((int)typeCodes.signedInt32, kvp.Value));
                    }
                    else
                    {
                        string value = (string)kvp.Value;
                        rb.Add(new TypedValue((int)typeCodes.text255, value));
                    }
                    rb.Add(new TypedValue((int)typeCodes.control, "}"));
                }
            }
            // Assigning the buffer replaces whatever XData this application already had on the
            // entity.
            oEnt.XData = rb;
        }
        public static clsXdataList XDataGet(clsTransaction tr, ObjectId objId)
        {
            // An invalid id gives an empty list, not null.
            if (!objId.IsValid) return new clsXdataList();
            Entity oEnt = tr.GetObject(objId) as Entity;
            return XDataGet(tr, oEnt);
        }
        /// <summary>
        /// Rebuilds the key/value pairs from the XData. Only items at brace depth 1 count.
        /// FillDataToken pairs them up, alternating key, value, key, value. Only the XData
        /// registered under this application name is read.
        /// </summary>
        public static clsXdataList XDataGet(clsTransaction tr, DBObject dbObject)
        {
            clsXdataList list = new clsXdataList();
            // Only the buffer for this application name is returned; if the entity has none, the
            // result is an empty list.
            ResultBuffer rb = dbObject.GetXDataForApplication(cRegAppName);
            if (rb == null)
            {
                return list;
            }
            // Brace depth: 0 before the first "{", 1 inside a pair group, and higher inside any
            // nested group.
            int listLevel = 0;
            foreach (TypedValue tv in rb)
            {
                switch (tv.TypeCode)
                {
                    case (int)typeCodes.control:  // control lists   1002 llegan agrupados: {, } y anidado
                        if ((string)tv.Value == "{")
                        {
                            // Items inside a nested group sit at depth 2 or more and are ignored
                            // by every case below.
                            listLevel++;
                        }
                        else if ((string)tv.Value == "}")
                        {
                            listLevel--;
                        }
                        break;
                    case (int)typeCodes.text255:  // text
                        if (listLevel == 1) //  lists at level 1  Llegatexto : texto: texto:
                        {
                            // This text may be a key or a value; FillDataToken decides from
                            // whether a key is already waiting.
                            list.FillDataToken(tv.Value as string);
                        }
                        break;
                    case (int)typeCodes.floating:  // float  
                        if (listLevel == 1)
                        {
                            double d = (double)tv.Value;
                            // A NaN value is stored as 0, so it reads back the same as a real
                            // zero.
                            if (double.IsNaN(d))
                            {
                                list.FillDataToken((double)0); // fill 0 when d is NaN
                            }
                            else
                            {
                                list.FillDataToken(d);
                            }
                        }
                        break;
                    case (int)typeCodes.signedInt16:  // 16bit int
                        if (listLevel == 1)
                        {
                            if (tv.Value == null)
                            {
                                list.FillDataToken((int)0); // valor 0 cuando es null
                            }
                            else
                            {
                                // A 1070 value is stored as a boxed Int16, so valueInt, which
                                // accepts only Int32, returns null for it and for stored bools.
                                Int16 n = (Int16)tv.Value;
                                list.FillDataToken(n);
                            }
                        }
                        break;
                    case (int)typeCodes.signedInt32:
                        if (listLevel == 1)
                        {
                            int? n = tv.Value as int?;
                            if (n == null)
                            {
                                list.FillDataToken((int)0); // valor 0 cuando es null
                            }
                            else
                            {
                                // Boxing a non-null int? stores a plain int, which valueInt can
                                // return.
                                list.FillDataToken(n);
                            }
                        };
                        break;
                    default:
                        break; ;
                }
            }
            return list;
        }

        /// <summary>
        /// Adds the application name to the RegApp table only if it is missing, upgrading the table
        /// to write just for that case.
        /// </summary>
        private static void AddRegAppTableRecord(clsTransaction tr)
        {
            RegAppTable oRgAps = (RegAppTable)tr.GetObject(tr.Database.RegAppTableId, OpenMode.ForRead, false);
            if (!oRgAps.Has(cRegAppName))
            {
                oRgAps.UpgradeOpen();
                RegAppTableRecord oRgApAdd = new RegAppTableRecord();
                oRgApAdd.Name = cRegAppName;
                oRgAps.Add(oRgApAdd);
                tr.Transaction.AddNewlyCreatedDBObject(oRgApAdd, true);
            }
        }
    }

    /// <summary>
    /// Holds the key/value pairs, with each key kept once so a later value replaces an earlier one,
    /// plus a pending key used while tokens are fed in by FillDataToken. The optional owner is set
    /// only by the second constructor and is returned by parentList.
    /// </summary>
    class clsXdataList
    {
        private clsXdataList _owner;
        Dictionary<string, object> _dictValues = new Dictionary<string, object>();
        /// <summary>
        /// An empty string means no key is waiting, so a key read back as empty text starts nothing
        /// and the next string token is taken as a key.
        /// </summary>
        string _currentKey = "";

        public clsXdataList()
        {
            _owner = null;
        }

        public clsXdataList(clsXdataList owner)
        {
            _owner = owner;
        }

        public int count()
        {
            return _dictValues.Count;
        }

        public object valueObject(string key)
        {
            if (_dictValues.ContainsKey(key))
            {
                return _dictValues[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a value only for a boxed Int32; a missing key or any other type gives null.
        /// </summary>
        public int? valueInt(string key)
        {
            if (_dictValues.ContainsKey(key))
            {
                object o = _dictValues[key];
                if (o is Int32)
                {
                    return o as int?;
                }
            }
            return null;
        }

        /// <summary>
        /// A missing key or a non-double value gives 0, which looks the same as a stored zero.
        /// </summary>
        public double valueDouble(string key)
        {
            if (_dictValues.ContainsKey(key))
            {
                object o = _dictValues[key];
                if (o is double)
                {
                    return (double)o;
                }
            }
            return 0;
        }

        /// <summary>
        /// Gives null both for a missing key and for a value that is not a string.
        /// </summary>
        public string valueString(string key)
        {
            if (_dictValues.ContainsKey(key))
            {
                object o = _dictValues[key];
                if (o is string)
                {
                    return o as string;
                }
            }
            return null;
        }

        /// <summary>
        /// Lets foreach in XDataAdd walk the pairs in the dictionary's enumeration order; changing
        /// the list during that loop makes the dictionary enumerator throw.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            foreach (KeyValuePair<string, object> kv in _dictValues)
            {
                yield return kv;
            }
        }

        /// <summary>
        /// Adds the pair or overwrites the value of an existing key.
        /// </summary>
        public void addKeyValuePair(string key, object value)
        {
            if (_dictValues.ContainsKey(key))
            {
                _dictValues[key] = value;
            }
            else
            {
                _dictValues.Add(key, value);
            }
        }

        /// <summary>
        /// With no key waiting, a string becomes the pending key and any other token is dropped;
        /// with a key waiting, any token, even a string, becomes its value and clears the wait.
        /// Tokens "Name", "Road", "Depth", 2.5 give Name = "Road" and Depth = 2.5.
        /// </summary>
        public void FillDataToken(object keyOrValue)
        {
            if (_currentKey == "")
            {
                if (keyOrValue is string)
                {
                    _currentKey = (string)keyOrValue;
                }
            }
            else
            {
                if (_dictValues.ContainsKey(_currentKey))
                {
                    _dictValues[_currentKey] = keyOrValue;
                    _currentKey = "";
                }
                else
                {
                    _dictValues.Add(_currentKey, keyOrValue);
                    _currentKey = "";
                }
            }
        }

        /// <summary>
        /// Returns the list passed to the second constructor, or null for a list made with the
        /// parameterless constructor.
        /// </summary>
        public clsXdataList parentList()
        {
            return _owner;
        }
    }
}
