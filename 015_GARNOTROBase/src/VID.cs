/*
 * Exposes AutoLISP functions backed by .NET: writing a LISP list to a text file and reading one
 * back, printf-like joining of strings, filling path and database LISP variables from the
 * registry, reversing a lightweight polyline, and intersecting two entities or a point pair and an
 * entity. Each LISP entry point walks its ResultBufferEnumerator to check the leading arguments,
 * then often passes the same enumerator to a helper that consumes the rest of the arguments. The
 * helpers convert ResultBuffer token streams (RTLB … RTLE) to text, ArrayLists or string lists,
 * and turn a DataSet into a nested LISP list. Static fields keep the database settings and root
 * paths that vid_vars loads, so code reading them sees empty values until vid_vars has run.
 * Failures come back to LISP as an RTNIL TypedValue, and successes as a ResultBuffer list, a
 * string or a plain integer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Globalization;
using Oracle.ManagedDataAccess.Types;
using Oracle.ManagedDataAccess.Client;
using Microsoft.Win32;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace GARNOTRO.Base
{
    public class VID
    {
        #region LISP VID TypeValues
        /// <summary>
        /// Type codes carried by TypedValue.TypeCode in ResultBuffers exchanged with AutoLISP; the
        /// helpers below switch on them, so the numbers must not change. The negative codes are
        /// status values rather than value types.
        /// </summary>
        public const int RTNONE = 5000;		    /* No result for the function call */
	    public const int RTREAL	= 5001;			/* Real number result */
        public const int RTPOINT = 5002;		/* 2D WCS point result */
	    public const int RTSHORT = 5003;		/* Short integer */
	    public const int RTANG = 5004;			/* Angle result in radians */
	    public const int RTSTR = 5005;			/* String result */
	    public const int RTENAME = 5006;		/* Entity name */
	    public const int RTPICKS = 5007;		/* Pick set selection */
	    public const int RTORINT = 5008;		/* Orientation result in radians */
	    public const int RT3DPOINT = 5009;      /* 3D WCS point result */
	    public const int RTLONG = 5010;			/* Long integer */
        public const int RTVOID = 5014;         /* Blank symbol */
	    public const int RTLB = 5016;			/* Begin list */
	    public const int RTLE = 5017;			/* End list */
	    public const int RTDOTE = 5018;			/* Dot in dotted pair */
	    public const int RTNIL = 5019;			/* Nil result */
	    public const int RTDXF0	= 5020;			/* Fabricated xDXF list start (-3) */
	    public const int RTT = 5021;			/* T atom result */
	    public const int RTRESBUF = 5023;		/* Result buffer returned */
        public const int RTMODELESS = 5027;		/* A modeless operation is now active. */
        public const int RTNORM	= 5100;            /* All is well, normal return (not an AutoLISP type) */
	    public const int RTERROR = -5001;		/* AutoLISP internal error return */
	    public const int RTCAN = -5002;			/* User cancellation of query */
	    public const int RTREJ = -5003;			/* Query rejected for object selection */
        public const int RTFAIL = -5004;        /* Link failure */
	    public const int RTKWORD = -5005;		/* GetKword call without valid keyword */
        public const int RTINPUTTRUNCATED = -5008;  /* Macro input truncated */
        #endregion

        #region Members and constructors

        /// <summary>
        /// Date format string passed to DateTime.ToString when database dates are turned into LISP
        /// strings.
        /// </summary>
        public string Dtfs = Common.Dtfs;
        /// <summary>
        /// Static database settings, shared by every instance; vid_vidpath sets them from the
        /// registry, and they stay empty or false until it has run.
        /// </summary>
        public static string dataSource = string.Empty;
        public static bool useOSAuthentication = false;
        public static string defaultDbSchema = string.Empty;
        public static bool useSQLServer = false;
        /// <summary>
        /// Holds the exception message from the last failed listToArrayList call; that method
        /// clears it at the start of each call.
        /// </summary>
        public string errorText = string.Empty;
        /// <summary>
        /// Number format used for every double that is parsed from or written to text here, so file
        /// and LISP values share the same decimal notation.
        /// </summary>
        public static NumberFormatInfo Nfi = Common.Nfi;
        /// <summary>
        /// Paths built by vid_vidpath and also published as LISP symbols; they stay empty until
        /// vid_vars has been called.
        /// </summary>
        private static string polku = string.Empty;
        private static string dpolku = string.Empty;
        /// <summary>
        /// Root installation directory read from the registry, normalised by vid_vidpath to end in
        /// exactly one backslash.
        /// </summary>
        public static string rootDirectory = string.Empty;
        public static string databaseName = string.Empty;
        #endregion

        /// <summary>
        /// Expects (filename mode list): the filename string and a short mode are checked here,
        /// then rbeToSb consumes the remaining tokens and formats them by the mode bits. Returns 1
        /// when text was written and nil otherwise, including when the formatted text is empty.
        /// </summary>
        [LispFunction("adsfwritel")]
        public object listToFile(ResultBuffer rb)
        {
            try
            {
                if (rb == null)
                {
                    return new TypedValue(RTNIL);
                }

                ResultBufferEnumerator rbe = rb.GetEnumerator();
                if (!rbe.MoveNext())
                {
                    return new TypedValue(RTNIL);
                }
                TypedValue tv = rbe.Current;
                if (tv.TypeCode != RTSTR)
                {
                    return new TypedValue(RTNIL);
                }
                // The path goes to StreamWriter unchanged, so a relative path resolves against the
                // process's current directory.
                string filename = (string)tv.Value.ToString();    // filename

                if (!rbe.MoveNext())
                {
                    return new TypedValue(RTNIL);
                }
                tv = rbe.Current;
                if (tv.TypeCode != RTSHORT)
                {
                    return new TypedValue(RTNIL);
                }
                // Int16.Parse of the value's text means a short argument is needed; the same mode
                // value also controls separators and quoting in rbeToSb.
                int mode = Int16.Parse(tv.Value.ToString());    // mode

                bool append = false;
                // Bit 128 appends to an existing file; without it the file is overwritten.
                if ((mode & 128) == 128)
                {
                    append = true;
                }

                // The enumerator already stands after the mode argument, so rbeToSb starts at the
                // data list and stops when its outermost list closes.
                StringBuilder sb = rbeToSb(rbe, mode);
                if (sb.Length > 0)
                {
                    // Code page 1252 matches what listFromFile reads with, so text written here
                    // reads back with the same characters.
                    StreamWriter sw = new StreamWriter(filename, append, Encoding.GetEncoding(1252)); // 1252
                    sw.Write(sb.ToString());
                    sw.Close();
                    return 1;
                }
                return new TypedValue(RTNIL);
            }
            catch (SystemException ex)
            {
                // Only SystemException types are caught; the message goes to the command line and
                // LISP receives nil.
                WriteMessage(ex.Message);
                return new TypedValue(RTNIL);
            }
        }

        /// <summary>
        /// Converts a whole ResultBuffer through rbeToArrayList, returning null for a null buffer
        /// or on an exception, with the message then left in errorText.
        /// </summary>
        public ArrayList listToArrayList(ResultBuffer rb)  
        {
            errorText = string.Empty;
            try
            {
                if (rb == null)
                {
                    return null;
                }

                ResultBufferEnumerator rbe = rb.GetEnumerator();

                ArrayList ar = rbeToArrayList(rbe);
                return ar;
            }
            catch (SystemException ex)
            {
                errorText = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Expects (filename [mode [key]]) and returns a list with one sublist of values per
        /// non-blank line, or with mode bit 32 a flat list of raw lines. Returns nil for a missing
        /// or empty file and for bad arguments; read errors are not caught here.
        /// </summary>
        [LispFunction("adsfreadl")]
        public object listFromFile(ResultBuffer rb)
        {
            if (rb == null)
            {
                return new TypedValue(RTNIL);
            }

            ResultBufferEnumerator rbe = rb.GetEnumerator();
            if (!rbe.MoveNext())
            {
                return new TypedValue(RTNIL);
            }
            TypedValue tv = rbe.Current;
            if (tv.TypeCode != RTSTR)
            {
                return new TypedValue(RTNIL);
            }
            string filename = (string)tv.Value.ToString();    // filename
            if (filename == string.Empty)
            {
                WriteMessage("\nMissing filename.");
                return new TypedValue(RTNIL);
            }
            int mode = 0;
            string key = "";

            bool keyQuery = false;

            // Mode is optional; when it is omitted every bit is zero, so lines split on spaces and
            // all values stay strings.
            if(rbe.MoveNext()) //mode and searchkey
            {
                tv = rbe.Current;
                if (tv.TypeCode != RTSHORT)
                {
                    return new TypedValue(RTNIL);
                }
                mode = Int16.Parse(tv.Value.ToString());    // mode

                // With bit 8 a third argument is required; RTNIL or an empty string is reported on
                // the command line and returns nil.
                if ((mode & 8) == 8) //query on key
                {
                    if (!rbe.MoveNext())
                    {
                        WriteMessage("Missing key for query based on key.\n");
                        return new TypedValue(RTNIL);
                    }
                    tv = rbe.Current;
                    if (tv.TypeCode == RTNIL)
                    {
                        WriteMessage("Missing key for query based on key.\n");
                        return new TypedValue(RTNIL);
                    }
                    key = (string)tv.Value.ToString();    // key
                    if (key == "")
                    {
                        WriteMessage("Missing key for query based on key.\n");
                        return new TypedValue(RTNIL);
                    }
                    keyQuery = true;
                }
            }

            // A missing file yields nil silently, with no message, unlike the missing-key case.
            FileInfo fi = new FileInfo(filename);
            if (!fi.Exists)
            {
                return new TypedValue(RTNIL);
            }

            //read file
            ArrayList lines = new ArrayList();
            // The whole file is read into memory before any filtering, so the key test and
            // splitting work on the collected lines.
            using (StreamReader input = new StreamReader(filename, System.Text.Encoding.GetEncoding(1252)))
            {
                string inputLine = null;
                while ((inputLine = input.ReadLine()) != null)
                {
                    lines.Add(inputLine);
                }
            }
            if (lines.Count < 1)
            {
                return new TypedValue(RTNIL);
            }

            //process lines
            ArrayList response = new ArrayList();

            // Bit 1 turns every value that isNumberString accepts into a real; bit 2 turns a lone
            // # value into an empty string.
            bool valueIsDouble = false;
            if ((mode & 1) == 1)
            {
                valueIsDouble = true;
            }

            bool keepEmptyValues = false;
            if ((mode & 2) == 2)
            {
                keepEmptyValues = true;
            }

            bool useQuoteAndSep = false;
            string fileDelimiter = " ";
            string fileDelimiter2 = "\",\"";
            char sbDelimiter= '¶';
            string fileDelimiter3 = " ";
            string fileDelimiter4 = sbDelimiter.ToString();

            // Bit 4 reads lines of quoted, comma-separated values; the internal ¶ marker replaces
            // each "," pair so commas inside quotes do not split a value.
            if ((mode & 4) == 4) // " and comma
            {
                useQuoteAndSep = true;
                fileDelimiter = sbDelimiter.ToString();
                fileDelimiter3 = "\"";
            }

            bool tableQuery = false;
            // Bit 32 skips splitting entirely, so the other value bits have no effect in that
            // mode.
            if ((mode & 32) == 32) //table rows=strings
            {
                tableQuery = true;
            }

            char[] fileDelimiterC = fileDelimiter.ToCharArray();
            char[] fileDelimiterC2 = fileDelimiter3.ToCharArray();

            int keyLen = 0;
            if(keyQuery)
            {
                keyLen = key.Length;
            }

            // The outer RTLB is added before the loop and its RTLE after it, so a file whose lines
            // are all filtered out still returns a buffer holding just this pair.
            List<TypedValue> lispPoints = new List<TypedValue>();
            lispPoints.Add(new TypedValue(RTLB));
            foreach (string line in lines)
            {
                string line2 = line.Trim();
                if (line2 == "")
                {
                    continue;
                }

                // The key is used as a regular expression anchored at the start of the trimmed
                // line, so characters such as . or * in it keep their regex meaning.
                if (keyQuery)
                {
                    if (!WcMatch(line2, key))
                    {
                        continue;
                    }
                }

                if (tableQuery)
                {
                    // The untrimmed line is added, keeping any leading or trailing whitespace,
                    // whereas blank-line and key checks used the trimmed copy.
                    lispPoints.Add(new TypedValue(RTSTR, line));
                }
                else
                {
                    string[] splitArray = null;

                    if (useQuoteAndSep)
                    {
                        // Text after the last quote is dropped, and lines with no quote are
                        // skipped. Example: "A","B C","3" becomes "A¶B C¶3", which splits into "A,
                        // B C and 3", and the later quote trim gives A, B C and 3.
                        int quoteindex = line2.LastIndexOf('\"') + 1;
                        if (quoteindex == 0)
                        {
                            continue;
                        }
                        line2 = line2.Substring(0, quoteindex).Replace(fileDelimiter2, fileDelimiter4);
                        splitArray = line2.Split(fileDelimiterC);
                    }
                    else
                    {
                        if (fileDelimiter == " ")
                        {
                            // Empty entries are removed, so runs of spaces count as one separator
                            // and produce no empty values.
                            splitArray = line2.Split(fileDelimiterC, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else
                        {
                            splitArray = line2.Split(fileDelimiterC);
                        }
                    }

                    lispPoints.Add(new TypedValue(RTLB));
                    foreach (string value in splitArray)
                    {
                        // Trims quotes in quote mode and spaces otherwise, removing the outer
                        // quote left on the first and last fields by the split above.
                        string value2 = value.Trim(fileDelimiterC2);

                        // Example with bit 1: the text 2.50 becomes the real 2.5, while abc stays
                        // a string; under Nfi a thousands separator makes a value fail the test
                        // and stay text.
                        if (valueIsDouble && isNumberString(value2))
                        {
                            lispPoints.Add(new TypedValue(RTREAL, double.Parse(value2,Nfi)));
                        }
                        else if (keepEmptyValues && value2 == "#")
                        {
                            // A # placeholder lets a file hold an empty field that would otherwise
                            // vanish when spaces are split with empty entries removed.
                            lispPoints.Add(new TypedValue(RTSTR, ""));
                        }
                        else
                        {
                            lispPoints.Add(new TypedValue(RTSTR,  value2));
                        }
                    }
                    lispPoints.Add(new TypedValue(RTLE));
                }
            }
            // Closes the outer list opened before the loop, so every sublist sits inside one list
            // returned to LISP.
            lispPoints.Add(new TypedValue(RTLE));
            ResultBuffer result = new ResultBuffer(lispPoints.ToArray());
            return result;
        }

        /// <summary>
        /// Expects (format str …): every later string argument is collected, ignoring nesting, and
        /// fed in order to %s placeholders; %Ns right-aligns in N columns and %-Ns left-aligns.
        /// Returns nil when the format is shorter than two characters or no strings follow.
        /// </summary>
        [LispFunction("vid_ssprintf")]
        public object formatStrListToString(ResultBuffer rb)
        {
            if (rb == null)
            {
                return new TypedValue(RTNIL);
            }
            ResultBufferEnumerator rbe = rb.GetEnumerator();
            if (!rbe.MoveNext())
            {
                return new TypedValue(RTNIL);
            }
            TypedValue tv = rbe.Current;
            if (tv.TypeCode != RTSTR)
            {
                return new TypedValue(RTNIL);
            }
            string format = (string)tv.Value.ToString();    // format
            // A valid placeholder needs at least % and s, so a one-character format cannot hold
            // one.
            if (format.Length < 2)
            {
                return new TypedValue(RTNIL);
            }

            List<string> strs = new List<string>();
            // Only RTSTR tokens are kept; list brackets and any other types, such as numbers, are
            // skipped, so they do not use up a placeholder.
            while (rbe.MoveNext())
            {
                tv = rbe.Current;
                switch (tv.TypeCode)
                {
                    case RTSTR:
                        strs.Add((string)tv.Value.ToString());
                        break;
                    case RTLB:
                        break;
                    case RTLE:
                        break;
                }
            }
            // At least one string is required even when the format has no placeholder.
            if (strs.Count < 1)
            {
                return new TypedValue(RTNIL);
            }

            string result = string.Empty;
            string item = string.Empty;
            int formatLen = format.Length;
            int curStrIndex = 0;
            // Characters other than % are copied one by one; a % starts the inner scan, which
            // gathers everything up to the next s into item as the width.
            for (int i = 0; i < formatLen; i++)
            {
                char c = format[i];
                if (c != '%')
                {
                    result += c.ToString();
                    continue;
                }
                item = string.Empty;
                int j1 = i+1;
                int width = 0;
                // The inner scan shares i with the outer loop, so after the placeholder the outer
                // loop goes on with the character after the s.
                for (i = j1; i < formatLen; i++)
                {
                    c = format[i];
                    if (c == 's')
                    {
                        if (item == string.Empty)
                        {
                            width = 0;
                        }
                        else
                        {
                           // A non-numeric width is copied out literally with its s but without
                           // the %, and the scan continues, so text up to a further s is read as
                           // part of the same placeholder.
                           if(!isNumberString(item))
                           {
                               result += item+"s";
                            item = string.Empty;
                            continue;
                           }
                        }
                        if (curStrIndex < strs.Count)
                        {
                            if (item == string.Empty)
                            {
                                result += strs[curStrIndex];
                            }
                            else
                            {
                                // The width is parsed as a double and truncated. Example: format
                                // "%-5s|%3s" with "ab" and "c" gives "ab   |  c"; a width smaller
                                // than the string leaves it untruncated.
                                double d = double.Parse(item, Nfi);
                                width = (int)d;
                                if (width < 0)
                                {
                                    result += strs[curStrIndex].PadRight(-width);
                                }
                                else
                                {
                                    result += strs[curStrIndex].PadLeft(width);
                                }
                            }
                            item = string.Empty;
                        }
                        else
                        {
                            // When the strings run out the placeholder's width text and s are
                            // emitted without the %, and curStrIndex still advances.
                            result += item+"s";
                            item = string.Empty;
                        }
                        curStrIndex += 1;
                        break;
                    }
                    else
                    {
                        item += c.ToString();
                    }
                }
            }
            // Appends the text of a trailing placeholder that never reached an s, without its %.
            result += item;
            return result;
        }

        /// <summary>
        /// Accepts what NumberStyles.Float allows under Nfi: surrounding whitespace, a leading
        /// sign, a decimal point and an exponent, but no thousands separators.
        /// </summary>
        private bool isNumberString(string str)
        {
            double value;
            var style = NumberStyles.Float;
            return double.TryParse(str, style, Nfi, out value);
        }

        /// <summary>
        /// Reads the enumerator to its end and returns only the string values, in order, flattening
        /// any nesting and dropping other types.
        /// </summary>
        public List<string> StrsFromResultBuffer(ResultBufferEnumerator rbe)
        {
            List<string> strs = new List<string>();
            while (rbe.MoveNext())
            {
                TypedValue tv = rbe.Current;
                if (tv.TypeCode == RTLB || tv.TypeCode == RTLE)
                {
                    continue;
                }
                if (tv.TypeCode == RTSTR)
                {
                    strs.Add((string)tv.Value.ToString());
                }
            }

            return strs;
        }

        /// <summary>
        /// Formats one LISP list as text lines: each innermost list becomes one line of values
        /// joined by the separator, and a 2D or 3D point becomes its own line of coordinates.
        /// Reading stops when the first list opened here closes.
        /// </summary>
        public StringBuilder rbeToSb(ResultBufferEnumerator rbe, int mode)
        {
            //mode = 4 ; use " and ,
            //mode = 8 ; is mode = 4 & not use double quote " for strings
            //mode = 16 ; separator is semicolon
            //mode = 128; append mode on query

            StringBuilder sb = new StringBuilder();

            string separator = " ";
            string encloser = "";
            if ((mode & 4) == 4)
            {
                separator = ",";
                if ((mode & 8) != 8)
                {
                    encloser = "\"";
                }
            }
            // Bit 16 replaces the separator after the bit 4 check, so a comma never appears with
            // it; quoting still depends only on bits 4 and 8.
            if ((mode & 16) == 16)
            {
                separator = ";";
            }

            // line collects the values of the current list and level counts open lists; every line
            // ends with CRLF except one completed at level 0.
            string line = "";
            int level = 0;
            while (rbe.MoveNext())
            {
                TypedValue tv = rbe.Current;
                switch (tv.TypeCode)
                {
                    // A new list discards any pending text, so values placed before a nested list
                    // in the same parent are lost unless that text was flushed.
                    case RTLB:
                        level += 1;
                        line = "";
                        break;
                    // Example with mode 4: (("a" 1.5) ("b" 2.0)) gives "a","1.5" CRLF "b","2"
                    // CRLF; the outer RTLE finds line empty and adds nothing.
                    case RTLE:
                        level -= 1;
                        if (line != "")
                        {
                            if (level != 0)
                            {
                                sb.Append(line + "\r\n");
                            }
                            else
                            {
                                sb.Append(line); 
                            }
                        }
                        line = "";
                        break;
                    case RTREAL:
                        if (line != "")
                        {
                            line += separator;
                        }
                        // Reals use Nfi, while shorts, angles, longs and strings below use their
                        // default ToString.
                        double l1 = (double)tv.Value;
                        line += encloser + (l1).ToString(Nfi) + encloser;
                        break;
                    case RTPOINT:
                        if (line != "")
                        {
                            line += separator;
                        }
                        // A point is flushed at once as a line holding only its coordinates, so
                        // values listed before it in the same list go out on that same line.
                        Autodesk.AutoCAD.Geometry.Point2d p1 = (Autodesk.AutoCAD.Geometry.Point2d)tv.Value;
                        line += encloser + p1.X.ToString(Nfi) + encloser;
                        line += separator + encloser + p1.Y.ToString(Nfi) + encloser;
                        if (level == 0)
                        {
                            sb.Append(line);
                        }
                        else
                        {
                            sb.Append(line + "\r\n");
                        }
                        line = "";
                        break;
                    case RTSHORT:
                        if (line != "")
                        {
                            line += separator;
                        }
                        // Shorts are quoted like strings under mode 4, so the file does not record
                        // which values were numbers.
                        line += encloser + tv.Value.ToString() + encloser;
                        break;
                    case RTANG:
                        if (line != "")
                        {
                            line += separator;
                        }
                        line += encloser + tv.Value.ToString() + encloser;
                        break;
                    case RTSTR:
                        if (line != "")
                        {
                            line += separator;
                        }
                        line += encloser + tv.Value.ToString() + encloser;
                        break;
                    case RT3DPOINT:
                        if (line != "")
                        {
                            line += separator;
                        }
                        Autodesk.AutoCAD.Geometry.Point3d p3 = (Autodesk.AutoCAD.Geometry.Point3d)tv.Value;
                        line += encloser + p3.X.ToString(Nfi) + encloser;
                        line += separator + encloser + p3.Y.ToString(Nfi) + encloser;
                        line += separator + encloser + p3.Z.ToString(Nfi) + encloser;
                        if (level == 0)
                        {
                            sb.Append(line);
                        }
                        else
                        {
                            sb.Append(line + "\r\n");
                        }
                        line = "";
                        break;
                    case RTLONG:
                        if (line != "")
                        {
                            line += separator;
                        }
                        line += encloser + tv.Value.ToString() + encloser;
                        break;
                }
                // Ends as soon as the nesting returns to zero; an atom that is not a point given
                // at top level also stops here with nothing appended.
                if (level == 0)
                {
                    break;
                }
            }

            return sb;
        }

        /// <summary>
        /// Reads one LISP list into a flat ArrayList of groups, each group being the atoms found
        /// since the last list bracket. Nested lists are not kept as a tree: ((1 2) (3)) gives
        /// [[1,2],[3]], and the outer close adds nothing because its group is empty.
        /// </summary>
        public ArrayList rbeToArrayList(ResultBufferEnumerator rbe)
        {
            ArrayList ar = new ArrayList();
            ArrayList level1 = new ArrayList();

            int level = 0;
            while (rbe.MoveNext())
            {
                TypedValue tv = rbe.Current;
                switch (tv.TypeCode)
                {
                    case RTLB:
                        level += 1;
                        level1 = new ArrayList();
                        break;
                    // Empty groups are dropped, so an empty list leaves no entry and a group can
                    // hold atoms that followed a nested list's close.
                    case RTLE:
                        if (level1.Count > 0)
                        {
                            ar.Add(level1);
                        }
                        level -= 1;
                        level1 = new ArrayList();
                        break;
                    case RTNIL:
                        // A nil atom is stored as null so the positions of the other values in the
                        // group stay as they were.
                        level1.Add(null);
                        break;
                    case RT3DPOINT:
                        Autodesk.AutoCAD.Geometry.Point3d p3 = (Autodesk.AutoCAD.Geometry.Point3d)tv.Value;
                        level1.Add(p3);
                        break;
                    case RTREAL:
                        double l1 = (double)tv.Value;
                        level1.Add(l1);
                        break;
                    case RTENAME:
                        ObjectId oid = (ObjectId)tv.Value;
                        level1.Add(oid);
                        break;
                    case RTPOINT:
                        Autodesk.AutoCAD.Geometry.Point2d p1 = (Autodesk.AutoCAD.Geometry.Point2d)tv.Value;
                        level1.Add(p1);
                        break;
                    case RTSHORT:
                        level1.Add(tv.Value);
                        break;
                    case RTANG:
                        level1.Add(tv.Value);
                        break;
                    case RTSTR:
                        level1.Add(tv.Value);
                        break;
                    case RTLONG:
                        level1.Add(tv.Value);
                        break;
                }
                // Stops once the first list opened has closed; tokens after it stay unread in the
                // enumerator for the caller.
                if (level == 0)
                {
                    break;
                }
            }
        
            return ar;
        }

        /// <summary>
        /// Text is printed as given, with no newline added; when no document is active the message
        /// is discarded.
        /// </summary>
        public void WriteMessage(string story)
        {
            // get the current document
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // get the editor object from the document
                Editor ed = doc.Editor;
                ed.WriteMessage(story);
            }
        }

        /// <summary>
        /// Joins the strings and shorts of each list into one space-separated string with a
        /// trailing space, so ("A" 1) gives "A 1 ". Unlike the other helpers it reads to the end of
        /// the buffer, not only the first list.
        /// </summary>
        public ArrayList strListToArrayList(ResultBufferEnumerator rbe)
        {
            string line = "";
            ArrayList ar = new ArrayList();

            while (rbe.MoveNext())
            {
                TypedValue tv = rbe.Current;
                switch (tv.TypeCode)
                {
                    case RTSHORT:
                        line += tv.Value.ToString() + " ";
                        break;
                    case RTSTR:
                        line += tv.Value.ToString() + " ";
                        break;
                    // A list holding no strings or shorts adds no entry; nested lists each produce
                    // their own entry at their close.
                    case RTLE:
                        if (line != "")
                        {
                           ar.Add(line);
                        }
                        line = "";
                        break;
                    case RTLB:
                        break;
                }
            }

            return ar;
        }

        /// <summary>
        /// Builds (table1 table2 …), where each table is a list of row lists of converted cell
        /// values, or (nil) when it has no rows. The TypedValue array is sized first and then
        /// filled by index, so the count and the fill loop must stay in step.
        /// </summary>
        public object dataSetToList(DataSet ds, int mode, List<string[]> columnNameLists = null)
        {
            if (ds == null)
            {
                return new TypedValue(RTNIL);
            }

            // Bit 2 makes GetTypedValue return an empty string instead of nil for null values;
            // numConv governs whether decimals come back as reals.
            bool nullConv = false;
            if ((mode & 2) == 2)
            {
                nullConv = true;
            }

            bool numConv = true;
            if ((mode & 8) == 8)  //vid_getonerow needs this for id query, when 0 is returned 
            {                     //because there is no data on db, not to throw error message
                numConv = false;
            }

            //indexing sets list known length
            int dataLen = 0;
            // Count per buffer: one outer open, per table an open, a close and either one nil or
            // rows × (columns + 2), then one outer close. Example: one table of 2 rows × 3 columns
            // gives 1 + 1 + 10 + 1 + 1 = 14.
            dataLen += 1;  //count dataset tables
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                dataLen += 1;  //count one value
                DataTableReader tdr = ds.Tables[i].CreateDataReader();
                if (!tdr.HasRows)
                {
                    dataLen += 1;  //count one value
                }
                else
                {
                    int rowCount = ds.Tables[i].Rows.Count;
                    int columnCount = ds.Tables[i].Columns.Count;
                    dataLen += (rowCount * (columnCount + 2));  //count rows and columns on this table
                }
                dataLen += 1;  //count last one value
            }
            dataLen += 1;//last value
            TypedValue[] tvs = new TypedValue[dataLen];


            int tvsIndex = 0;
            // Every table, row and cell value below is written to the next free slot, and tvsIndex
            // ends equal to dataLen.
            tvs[tvsIndex] = new TypedValue(RTLB);
            tvsIndex += 1;

            for (int i = 0; i < ds.Tables.Count; i++)
            {
                tvs[tvsIndex] = new TypedValue(RTLB);
                tvsIndex += 1;

                DataTableReader dr = ds.Tables[i].CreateDataReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        tvs[tvsIndex] = new TypedValue(RTLB);
                        tvsIndex += 1;
                        for (int j = 0; j < dr.FieldCount; j++)
                        {
                            // Provider-specific types are read so that Oracle and SqlTypes nulls
                            // and decimals arrive as their own structs for GetTypedValue to
                            // inspect.
                            TypeCode typeCode = Type.GetTypeCode(dr.GetProviderSpecificFieldType(j));
                            string columnTypeString = ds.Tables[i].Columns[j].DataType.ToString();
                            TypedValue tv = GetTypedValue(dr.GetProviderSpecificValue(j), typeCode, columnTypeString, nullConv, numConv);
                            tvs[tvsIndex] = tv;
                            tvsIndex += 1;
                        }
                        tvs[tvsIndex] = new TypedValue(RTLE);
                        tvsIndex += 1;
                    }
                }
                else
                {
                    // An empty table still takes one slot, matching the single count reserved for
                    // it when sizing.
                    tvs[tvsIndex] = new TypedValue(RTNIL);
                    tvsIndex += 1;
                }
                tvs[tvsIndex] = new TypedValue(RTLE);
                tvsIndex += 1;
            }

            tvs[tvsIndex] = new TypedValue(RTLE);
            tvsIndex += 1;

            // The array fits exactly, so the buffer holds no unused default TypedValue entries.
            ResultBuffer result = new ResultBuffer(tvs);

            return result;
        }

        /// <summary>
        /// Turns one cell into a LISP value. The type-name string selects handling for Oracle
        /// strings, Oracle and SQL Server decimals, Oracle dates and DateTime; anything else
        /// becomes its ToString text.
        /// </summary>
        private TypedValue GetTypedValue(object value, TypeCode tc, string typeString, bool nullConv, bool numConv)
        {
            bool valueIsNullValue = tc == (TypeCode)RTNIL;
            // An Oracle null string is marked null, so the nullConv choice below decides whether
            // it becomes nil or an empty string.
            if (typeString == "Oracle.ManagedDataAccess.Types.OracleString")
            {
                OracleString oss = (OracleString)value;
                if (oss.IsNull)
                {
                    valueIsNullValue = true;
                }
            }

            // Only values flagged as null take this branch; null decimals and dates further down
            // always become an empty string regardless of nullConv.
            if (valueIsNullValue)
            {
                if (!nullConv)
                {
                    return new TypedValue(RTNIL);
                }
                else
                {
                    return new TypedValue(RTSTR, "");
                }
            }

            // The decimal text has commas replaced by dots before it is parsed with Nfi into a
            // real when numConv is on.
            if (typeString == "Oracle.ManagedDataAccess.Types.OracleDecimal")
            {
                OracleDecimal od = (OracleDecimal)value;
                if (od.IsNull)
                {
                    return new TypedValue(RTSTR, "");
                }
                string value1 = od.ToString();
                string value2 = value1.Replace(',', '.');
                if (numConv)
                {
                    return new TypedValue(RTREAL, double.Parse(value2, Nfi));
                }
                // Without numConv long fractions are cut to six decimals once there are eleven or
                // more digits after the point: 12.123456789012 becomes 12.123456, while 1.5 stays
                // 1.5.
                int l1 = value2.Length;
                if (value2.Length > 11 && value2.Contains("."))
                {
                    int k1 = value2.IndexOf(".");
                    if (l1 - k1 > 11)
                    {
                        return new TypedValue(RTSTR, (value2.Substring(0, k1 + 7)));
                    }
                }
                return new TypedValue(RTSTR, value2);
            }

            // Handled like the Oracle decimal but without shortening the text when numConv is off.
            if (typeString == "System.Data.SqlTypes.SqlDecimal")
            {
                System.Data.SqlTypes.SqlDecimal od = (System.Data.SqlTypes.SqlDecimal)value;
                if (od.IsNull)
                {
                    return new TypedValue(RTSTR, "");
                }
                string value1 = od.ToString().Replace(',', '.');
                if (numConv)
                {
                    return new TypedValue(RTREAL, double.Parse(value1, Nfi));
                }
                else
                {
                    return new TypedValue(RTSTR, value1);
                }
            }

            // Only the date part is kept; the time of day is dropped before formatting with Dtfs.
            if (typeString == "Oracle.ManagedDataAccess.Types.OracleDate")
            {
                OracleDate od = (OracleDate)value;
                if (od.IsNull)
                {
                    return new TypedValue(RTSTR, "");
                }
                DateTime dt = new DateTime(od.Year, od.Month, od.Day);
                return new TypedValue(RTSTR, dt.ToString(Dtfs));
            }
            // The same date-only formatting as the Oracle date branch, for columns typed as
            // DateTime.
            if (typeString == "System.DateTime")
            {
                DateTime od = (DateTime)value;
                DateTime dt = new DateTime(od.Year, od.Month, od.Day);
                return new TypedValue(RTSTR, dt.ToString(Dtfs));
            }

            // Catches nulls whose ToString gives the text Null, as the System.Data.SqlTypes
            // structs do, so they become an empty string rather than that word.
            if (value.ToString() == "Null")
            {
                return new TypedValue(RTSTR, "");
            }

            return new TypedValue(RTSTR, value.ToString());
        }

        /// <summary>
        /// Sets a LISP variable in the active document; with no active document nothing is set and
        /// no error is raised.
        /// </summary>
        public static void AcadPutSym(string varname, TypedValue tv)
        {
            Autodesk.AutoCAD.ApplicationServices.Document thedoc;
            thedoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (thedoc != null)
            {
                thedoc.SetLispSymbol(varname, tv);
            }
        }

        /// <summary>
        /// Only the buffer's first value is stored, and the result is 0 whether or not anything was
        /// set.
        /// </summary>
        public static int AcadPutSym(string varname, ResultBuffer rb)
        {
            TypedValue[] tvals = (rb == null) ? null : rb.AsArray();
            if ((tvals != null) && (tvals.Length > 0))
            {
                AcadPutSym(varname, tvals[0]);
            }
            return 0;
        }

        /// <summary>
        /// Returns the variable's value as a single string item, so lists and numbers come back as
        /// their .NET text. Null means no active document or an unset variable; stat is not
        /// changed.
        /// </summary>
        public static ResultBuffer AcadGetSym(string varname, ref int stat)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc;
            acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null)
            {
                return null;
            }
            Editor ed = acDoc.Editor;
            ResultBuffer rb = new ResultBuffer();

            object value = acDoc.GetLispSymbol(varname);
            if (value == null)
            {
                return null;
            }
            rb.Add(new TypedValue(RTSTR, value.ToString()));
            return rb;
        }

        /// <summary>
        /// Passes the buffer to Application.Invoke unchanged and returns its result; stat is not
        /// read or written.
        /// </summary>
        public static ResultBuffer InvokeLisp(ResultBuffer args, ref int stat)
        {
            ResultBuffer res;
            res = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(args);
            return res;
        }

        //Support routine for matching a pattern at the start of a string.
        public bool WcMatch(string str, string pattern)
        {
            if (pattern == string.Empty)
            {
                return false;
            }

            // Anchoring makes the match a prefix test, but the rest of the pattern is still a
            // regular expression; an invalid pattern makes the Regex constructor throw.
            pattern = "^" + pattern;

            Regex rg = new Regex(pattern);

            return rg.IsMatch(str);
        }


        /// <summary>
        /// Searches AutoCAD's support paths through HostApplicationServices.FindFile for the active
        /// drawing and returns RTNORM with filepath set. On a not-found or other exception it
        /// prints the message and returns RTERROR, leaving filepath as it was.
        /// </summary>
        public int findfile(string filename, ref string filepath)
        {
            try
            {
                filepath = HostApplicationServices.Current.FindFile(filename,
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database,
                                                     FindFileHint.Default);
                return RTNORM;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                WriteMessage("AutoCad: " + ex.Message + "\n");
                return RTERROR;
            }
            catch (System.Exception ex)
            {
                WriteMessage("System: " + ex.Message + "\n");
                return RTERROR;
            }
        }

        private TypedValue str2tv(string value)
        {
            return new TypedValue(RTSTR, value);
        }

        private TypedValue rtt2tv(bool value)
        {
            return new TypedValue(RTT, value);
        }

        /// <summary>
        /// Expects one non-blank string naming the project; an empty or whitespace-only name
        /// returns nil without a message, other bad calls print one.
        /// </summary>
        [LispFunction("vid_vars")]
        public object vid_vars(ResultBuffer rb)
        {
            if( rb == null)
            {
                WriteMessage("Invalid vid_vars call.\n");
                return new TypedValue(RTNIL);
            }
            ResultBufferEnumerator rbe = rb.GetEnumerator();
            if(!rbe.MoveNext())
            {
                WriteMessage("Invalid vid_vars call.\n");
                return new TypedValue(RTNIL);
            }
            TypedValue firstParam = rbe.Current;
            if(firstParam.TypeCode!=RTSTR)
            {
                WriteMessage("Invalid vid_vars call parameter.\n");
                return new TypedValue(RTNIL);
            }
            string project = firstParam.Value.ToString();
            if(string.IsNullOrWhiteSpace(project))
            {
                return new TypedValue(RTNIL);
            }

            object result = vid_vidpath(project);

            return result;
        }

        /// <summary>
        /// Loads installation settings from the HKLM subkey named by the LISP variable
        /// np_finvp_regbase, stores them in the static fields, and publishes database and path LISP
        /// variables for the given project. Returns 1, or RTNORM with no active document, or
        /// RTERROR when the key is missing.
        /// </summary>
        private object vid_vidpath(string param)
        {
            bool osAuthentication = false;
            string defaultSchema = "";
            string project = param.ToUpper();

            Autodesk.AutoCAD.ApplicationServices.Document thedoc;
            thedoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Without an active document no LISP variables are set and the static settings keep
            // their earlier values.
            if (thedoc == null)
            {
                return RTNORM;
            }

            // If the variable is unset the registry is skipped, and the symbols below are
            // published from whatever static values exist, empty on the first call.
            object np_finvp_regbase = thedoc.GetLispSymbol("np_finvp_regbase");
            if (np_finvp_regbase != null)
            {
                string regBaseKey = np_finvp_regbase.ToString();
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(regBaseKey);
                if (regKey == null)
                {
                    WriteMessage("GARNOTRO installation data not found in : " + regBaseKey);
                    return RTERROR;
                }

                object ob = regKey.GetValue("DbConnectString");
                if (ob != null)
                {
                    databaseName = ob.ToString();
                    dataSource = databaseName;
                }
                ob = regKey.GetValue("DbOsAuthentication");
                // A flag counts as on only when its value's text is exactly 1; a missing value
                // switches it off.
                osAuthentication = ob != null && ob.ToString() == "1";
                ob = regKey.GetValue("DbSQLServer");
                useSQLServer = ob != null && ob.ToString() == "1";

                ob = regKey.GetValue("DbDefaultSchema");
                if(ob != null )
                {
                    defaultSchema = ob.ToString();
                }

                ob = regKey.GetValue("RootDirectory");
                if (ob != null)
                {
                    // Example: C:\G\\ or C:\G both become C:\G\, so appending Base/ never produces
                    // a doubled or missing separator.
                    rootDirectory = ob.ToString().TrimEnd(new char[] { '\\' }) + '\\';
                }
            }
            AcadPutSym("#asidbname", str2tv(databaseName));
            // These two come from locals that start false and empty, so they are reset even when
            // the registry was not read, unlike databaseName and rootDirectory.
            useOSAuthentication = osAuthentication;
            defaultDbSchema = defaultSchema;
            AcadPutSym("np_finvp_defaultschema", str2tv(defaultSchema));
            string rootdir = rootDirectory + "Base/";
            AcadPutSym("#rootdir", str2tv(rootdir));
            AcadPutSym("vid_autologon", str2tv("POHREK"));
            // The project was upper-cased, so the match ignores case; any other name uses the geo
            // subfolder.
            string viapath = "geo";
            if (project == "RENNOLOR")
            {
                viapath = "lib";
            }
            else if(project == "GEOTEKN")
            {
                viapath = "geotekn";
            }
            else if(project=="KURECAD")
            {
                viapath = "kurecad";
            }
            else if (project == "GIS")
            {
                viapath = "gis";
            }
            else if(project=="KAAVA")
            {
                viapath = "kaava";
            }
            // Example: rootDirectory C:\G\ with project gis gives C:\G\Base/gis/ and
            // C:\G\Base/gis/sym/, mixing both separator styles.
            polku = rootDirectory + "Base/" + viapath + "/";
            dpolku = polku + "sym/";
            AcadPutSym("polku", str2tv(polku));
            AcadPutSym("dpolku", str2tv(dpolku));

            // vpolku and rennolor both point to root/Base/lib/.
            string vpolku = rootdir + "lib/";

            AcadPutSym("vpolku", str2tv(vpolku));
            AcadPutSym("rennolor", str2tv(vpolku));

            // The integer goes back to LISP as-is; callers tell success apart from the RTNORM and
            // RTERROR codes returned above.
            return 1;
        }

        /// <summary>
        /// Reverses the vertex order of a lightweight polyline in place, negating the bulges so
        /// arcs keep their shape. Takes one entity name and returns 1, or nil for bad input, a
        /// Polyline2d or any other non-Polyline entity.
        /// </summary>
        [LispFunction("ads_glrevp")]
        public object revPolyline(ResultBuffer rb)
        {
            if (rb == null)
            {
                return new TypedValue(RTNIL);
            }
            ResultBufferEnumerator rbe = rb.GetEnumerator();
            if (!rbe.MoveNext())
            {
                return new TypedValue(RTNIL);
            }
            TypedValue tv = rbe.Current;
            if (tv.TypeCode != RTENAME)
            {
                return new TypedValue(RTNIL);
            }
            if (tv.Value == null)
            {
                return new TypedValue(RTNIL);
            }

            Editor ed; ;
            ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            ObjectId objId = (ObjectId)tv.Value;
            if (objId.IsNull || !objId.IsValid || objId.IsErased || objId.IsEffectivelyErased)
            {
                WriteMessage("\nEntity is null or not valid.");
                return new TypedValue(RTNIL);
            }
            Database database = objId.Database;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = database.TransactionManager;
            //get info
            using (Transaction tr = tm.StartTransaction())
            {
                Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);
                // The type is compared by class name in a read-only pass; this transaction is
                // never committed, and returning from inside it ends it.
                if (ent.GetType().Name == "Polyline2d")
                {
                    WriteMessage("\nOnly LWPOLYLINE can be reversed.\n");
                    return new TypedValue(RTNIL);
                }
            }

            using (Transaction tr = tm.StartTransaction())
            {
                Polyline polyline = new Polyline();
                // The object is opened through the transaction manager, whose top transaction is
                // tr, and erased objects may be opened.
                Entity ent1 = (Entity)tm.GetObject(objId, OpenMode.ForWrite, true);
                if (ent1.GetType().Name == "Polyline")
                {
                    polyline = (Polyline)ent1;
                }
                else
                {
                    tr.Commit();
                    WriteMessage("Entity is not polyline.");
                    return new TypedValue(RTNIL);
                }
                int numVerts = polyline.NumberOfVertices;

                List<Point2d> list = new List<Point2d>();
                List<double> bulgeList = new List<double>();
                // Every vertex added below gets the start width of the original last vertex for
                // both its widths, so varying widths along the polyline are not kept.
                double firstSw = polyline.GetStartWidthAt(numVerts - 1);
                double firstEw = firstSw;
                for (int i = 0; i < numVerts; i++)
                {
                    list.Add(polyline.GetPoint2dAt(i));
                    bulgeList.Add(polyline.GetBulgeAt(i));
                }
                int newIndx = numVerts;
                // Appends the old vertices from second-last back to first, each time setting the
                // bulge of the segment it closes. Example with v0 v1 v2: adding v1 then v0 gives
                // v0 v1 v2 v1 v0, with bulges -b1 and -b0 on the new segments.
                for (int i = numVerts - 2; i >= 0; i--)
                {
                    polyline.AddVertexAt(newIndx, list[i], 0, firstSw, firstEw);
                    polyline.SetBulgeAt(newIndx - 1, -bulgeList[i]);
                    newIndx += 1;
                }
                // Removing the first n−1 vertices leaves v(n−1) … v0; the final vertex keeps the
                // zero bulge it was added with.
                for (int i = 0; i < numVerts - 1; i++)
                {
                    polyline.RemoveVertexAt(0);
                }

                tr.Commit();
            }

            return 1;
        }

        /// <summary>
        /// Appends the entity to the model space of the active document inside the caller's
        /// transaction; the caller must commit for the entity to stay, and true is returned in
        /// every case that does not throw.
        /// </summary>
        private bool AddEntityToDb(Entity ent, Transaction tr)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc;
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead, false) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;
            btr.AppendEntity(ent);
            tr.AddNewlyCreatedDBObject(ent, true);
            return true;

        }

        /// <summary>
        /// Returns a list of 3D intersection points, or nil when there are none or the arguments do
        /// not fit. A point pair is turned into a temporary line that is not added to the drawing.
        /// </summary>
        [LispFunction("ads_glint")]
        public object ads_glint(ResultBuffer rb)
        {
            /*
ads_glint()
Argument 1: entity name, 2D or 3D point.
Argument 2: entity name, 2D or 3D point.
Argument 3: integer mode after two entity names, entity name after two points.
Argument 4: integer mode after two points and an entity name.

Mode bits:
        1, lines are not extended
        32, include projected intersects
             */

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            int mode = 0;

            bool onePointTypeFound = false;
            bool firstIsLine = false;
            bool secondIsLine = false;

            // Counts the first two required arguments; up to two more are read, and anything after
            // the fourth is ignored.
            int paramCount = 2;

            if (rb == null)
            {
                return new TypedValue(RTNIL);
            }
            ResultBufferEnumerator rbe = rb.GetEnumerator();
            if (!rbe.MoveNext())
            {
                return new TypedValue(RTNIL);
            }
            TypedValue tv1 = rbe.Current;
            if (!rbe.MoveNext())
            {
                return new TypedValue(RTNIL);
            }
            TypedValue tv2 = rbe.Current;

            TypedValue tv3 = new TypedValue();
            if(rbe.MoveNext())
            {
                tv3 = rbe.Current;
                paramCount += 1;
            }
            TypedValue tv4 = new TypedValue();
            if (rbe.MoveNext())
            {
                tv4 = rbe.Current;
                paramCount += 1;
            }

            Point3d point1 = new Point3d();
            Point3d point2 = new Point3d();
            Entity ent1;
            Entity ent2;
            ObjectId objId1;
            ObjectId objId2;

            // 2D points get Z = 0, so a pair given as 2D points gives a line in the XY plane.
            if ((tv1.TypeCode == RTPOINT) || (tv1.TypeCode == RT3DPOINT))
            {
                if (tv1.TypeCode == RTPOINT)
                {
                    Point2d p2d = (Point2d)tv1.Value;
                    point1 = new Point3d(p2d.X, p2d.Y, 0.0);
                }
                else
                {
                    Point3d p3d = (Point3d)tv1.Value;
                    point1 = new Point3d(p3d.X, p3d.Y, p3d.Z);
                }
                if ((tv2.TypeCode != RTPOINT) && (tv2.TypeCode != RT3DPOINT))
                {
                    ed.WriteMessage("\nSecond parameter was not a point.");
                    return new TypedValue(RTNIL);
                }
                if (tv2.TypeCode == RTPOINT)
                {
                    Point2d p2d = (Point2d)tv2.Value;
                    point2 = new Point3d(p2d.X, p2d.Y, 0.0);
                }
                else
                {
                    Point3d p3d = (Point3d)tv2.Value;
                    point2 = new Point3d(p3d.X, p3d.Y, p3d.Z);
                }
                onePointTypeFound = true;

                // The point form needs the entity as the third argument; with only two points
                // there is nothing to intersect.
                if (paramCount < 3)
                {
                    return new TypedValue(RTNIL);
                }

                // In the point form the mode is read only from a fourth short argument; otherwise
                // it stays 0.
                if ((paramCount == 4) && (tv4.TypeCode == RTSHORT))
                {
                    mode = Int16.Parse(tv4.Value.ToString());
                }
            }
            else if (tv1.TypeCode == RTENAME)
            {
                if (tv2.TypeCode != RTENAME)
                {
                    return new TypedValue(RTNIL);
                }
                // In the entity form a third argument is used as the mode only if it is a short;
                // any other type leaves mode at 0.
                if (paramCount > 2)
                {
                    if (tv3.TypeCode == RTSHORT)
                    {
                        mode = Int16.Parse(tv3.Value.ToString());
                    }
                }
            }
            else
            {
                return new TypedValue(RTNIL);
            }

            if (onePointTypeFound)
            {
                // The temporary line counts as a line for the extension rules, so the segment
                // through the two points can be extended.
                Line line1 = new Line(point1, point2);
                ent1 = line1;
                firstIsLine = true;

                objId2 = (ObjectId)tv3.Value;
                Database database = objId2.Database;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = database.TransactionManager;
                using (Transaction tr = tm.StartTransaction())
                {
                    // Clone gives copies that stay usable after the read-only transaction is
                    // disposed without a commit.
                    ent2 = (Entity)tr.GetObject(objId2, OpenMode.ForRead).Clone();
                    if (ent2.GetType().Name == "Line")
                    {
                        secondIsLine = true;
                    }
                }
            }
            else
            {
                objId1 = (ObjectId)tv1.Value;
                objId2 = (ObjectId)tv2.Value;
                Database database = objId2.Database;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = database.TransactionManager;
                using (Transaction tr = tm.StartTransaction())
                {
                    ent1 = (Entity)tr.GetObject(objId1, OpenMode.ForRead).Clone();
                    ent2 = (Entity)tr.GetObject(objId2, OpenMode.ForRead).Clone();
                    if (ent1.GetType().Name == "Line")
                    {
                        firstIsLine = true;
                    }
                    if (ent2.GetType().Name == "Line")
                    {
                        secondIsLine = true;
                    }
                }
            }

            // With bit 32 the plane overload is used with the XY plane through the origin, so
            // entities lying at different heights can still give intersections.
            Plane plane = new Plane(new Point3d(0,0,0),new Vector3d(0,0,1));
            Point3dCollection points = new Point3dCollection();
            if((mode & 32) == 32)  //(32,"include projected intersects") 
            {
                // With bit 1 clear, only objects whose class is Line are extended: both, only the
                // first, or only the second; everything else intersects only where the objects
                // actually meet.
                if (((mode & 1) == 0) && (firstIsLine || secondIsLine)) //(1,"one infinite")
                {
                    if (firstIsLine && secondIsLine)
                    {
                        IntersectWith(ent1, ent2, Intersect.ExtendBoth, plane, points);
                    }
                    else if (firstIsLine)
                    {
                        IntersectWith(ent1, ent2, Intersect.ExtendThis, plane, points);
                    }
                    else
                    {
                        IntersectWith(ent1, ent2, Intersect.ExtendArgument, plane, points);
                    }
                }
                else
                {
                    IntersectWith(ent1, ent2, Intersect.OnBothOperands, plane, points);
                }
            }
            else
            {
                if ((mode & 1) == 0 && (firstIsLine || secondIsLine)) //(1,"one infinite")
                {
                    if (firstIsLine && secondIsLine)
                    {
                        IntersectWith(ent1, ent2, Intersect.ExtendBoth, points);
                    }
                    else if (firstIsLine)
                    {
                        IntersectWith(ent1, ent2, Intersect.ExtendThis, points);
                    }
                    else
                    {
                        IntersectWith(ent1, ent2, Intersect.ExtendArgument, points);
                    }
                }
                else
                {
                    IntersectWith(ent1, ent2, Intersect.OnBothOperands, points);
                }
            }

            // No intersection gives nil rather than an empty list.
            if(points.Count < 1)
            {
                return new TypedValue(RTNIL);
            }

            // Each point is returned as a 3D point, including those from 2D input.
            List<TypedValue> lispPoints = new List<TypedValue>();
            lispPoints.Add(new TypedValue(RTLB));
            foreach (Point3d point in points)
            {
                lispPoints.Add(new TypedValue(RT3DPOINT,point));
            }
            lispPoints.Add(new TypedValue(RTLE));
            ResultBuffer result = new ResultBuffer(lispPoints.ToArray());
            return result;
        }

        /// <summary>
        /// Calls Entity.IntersectWith with a projection plane through reflection and returns how
        /// many points it added to the collection. The last two parameter types are chosen by
        /// pointer size, Int64 in a 64-bit process and int in a 32-bit one, and are passed as
        /// zeros.
        /// </summary>
        public static int IntersectWith(Autodesk.AutoCAD.DatabaseServices.Entity entity, Autodesk.AutoCAD.DatabaseServices.Entity other, Autodesk.AutoCAD.DatabaseServices.Intersect intersectType, Autodesk.AutoCAD.Geometry.Plane plane, Autodesk.AutoCAD.Geometry.Point3dCollection points)
        {
            Type[] myTypes = null;
            if (IntPtr.Size > 4)
            {
                myTypes = new Type[] { typeof(Autodesk.AutoCAD.DatabaseServices.Entity), typeof(Autodesk.AutoCAD.DatabaseServices.Intersect), typeof(Autodesk.AutoCAD.Geometry.Plane), typeof(Autodesk.AutoCAD.Geometry.Point3dCollection), typeof(Int64), typeof(Int64) };
            }
            else
            {
                myTypes = new Type[] { typeof(Autodesk.AutoCAD.DatabaseServices.Entity), typeof(Autodesk.AutoCAD.DatabaseServices.Intersect), typeof(Autodesk.AutoCAD.Geometry.Plane), typeof(Autodesk.AutoCAD.Geometry.Point3dCollection), typeof(int), typeof(int) };
            }

            // The method is looked up again on every call, overwriting the static field; if no
            // overload matches, GetMethod returns null and the Invoke below throws.
            myIntersectWith2 = typeof(Autodesk.AutoCAD.DatabaseServices.Entity).GetMethod(
                        "IntersectWith", BindingFlags.Instance | BindingFlags.Public, null, myTypes, null);

            int before = points.Count;

            object[] paramlist = null;
            if (IntPtr.Size > 4)
            {
                paramlist = new object[] { other, intersectType, plane, points, 0L, 0L };
            }
            else
            {
                paramlist = new object[] { other, intersectType, plane, points, 0, 0 };
            }

            myIntersectWith2.Invoke(entity, paramlist);

            // The count before the call is subtracted, so points already in the collection are not
            // counted.
            return points.Count - before;
        }
        /// <summary>
        /// Hold the most recent reflection lookups; each IntersectWith overload reassigns its field
        /// on every call.
        /// </summary>
        private static System.Reflection.MethodInfo myIntersectWith1 = null;
        private static System.Reflection.MethodInfo myIntersectWith2 = null;
        /// <summary>
        /// Same as the plane overload but without a projection plane, so only intersections in the
        /// entities' own geometry are found; returns the number of points it added.
        /// </summary>
        public static int IntersectWith(Autodesk.AutoCAD.DatabaseServices.Entity entity, Autodesk.AutoCAD.DatabaseServices.Entity other, Autodesk.AutoCAD.DatabaseServices.Intersect intersectType, Autodesk.AutoCAD.Geometry.Point3dCollection points)
        {
            Type[] myTypes = null;
            if (IntPtr.Size > 4)
            {
                myTypes = new Type[] { typeof(Autodesk.AutoCAD.DatabaseServices.Entity), typeof(Autodesk.AutoCAD.DatabaseServices.Intersect), typeof(Autodesk.AutoCAD.Geometry.Point3dCollection), typeof(Int64), typeof(Int64) };
            }
            else
            {
                myTypes = new Type[] { typeof(Autodesk.AutoCAD.DatabaseServices.Entity), typeof(Autodesk.AutoCAD.DatabaseServices.Intersect), typeof(Autodesk.AutoCAD.Geometry.Point3dCollection), typeof(int), typeof(int) };
            }

            myIntersectWith1 = typeof(Autodesk.AutoCAD.DatabaseServices.Entity).GetMethod(
                        "IntersectWith", BindingFlags.Instance | BindingFlags.Public, null, myTypes, null);

            int before = points.Count;

            object[] paramlist = null;
            if (IntPtr.Size > 4)
            {
                paramlist = new object[] { other, intersectType, points, 0L, 0L };
            }
            else
            {
                paramlist = new object[] { other, intersectType, points, 0, 0 };
            }

            myIntersectWith1.Invoke(entity, paramlist);

            return points.Count - before;
        }
    }
}
