/*
 * Static lookup helpers for the InfraVersion enum. VersionToString and StringToVersion convert
 * between enum values and dotted version text, and FromInt maps a zero-based index onto the
 * version sequence. Three list methods return the codes valid for a given version. The class also
 * declares the delegate signatures for inserting data, checking projects, drillings and snr
 * values, and reporting progress. Each list method builds a new list on every call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using Cyvovo.Beldalio.SolteVel.Common;

namespace Cyvovo.Beldalio.SolteVel.Common
{
    public class TransferFileDataLink
    {
        #region data field constants

        /// <summary>
        /// Enum values encode the version as tens and units, so IM23 (23) becomes "2.3". IM10 and
        /// IM20 hold 1 and 2, which the general formula would turn into "0.1" and "0.2", hence the
        /// explicit cases.
        /// </summary>
        public static string VersionToString(InfraVersion eVer)
        {
            string sVer = "";
            if (eVer == InfraVersion.IM10)
            {
                sVer = "1.0";
            }
            else if (eVer == InfraVersion.IM20)
            {
                sVer = "2.0";
            }
            else
            {
                var i = (int) eVer;
                sVer = string.Format("{0}.{1}", i / 10, i%10);
            }
            return sVer;
        }

        /// <summary>
        /// Formats every enum value and compares the text exactly, returning the first match. For
        /// example "2.4" returns IM24, while unmatched text such as "2.6" or "2.40" throws
        /// ArgumentException.
        /// </summary>
        public static InfraVersion StringToVersion(string version)
        {
            foreach (var e in Enum.GetValues(typeof(InfraVersion)))
            {
                var v = (InfraVersion) e;
                if (VersionToString(v) == version)
                {
                    return v;
                }
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Indexes 0 to 6 follow declaration order from IM10 to IM25. Any other value, negative or
        /// larger, falls back to IM25.
        /// </summary>
        public static InfraVersion FromInt(int value)
        {
            switch (value)
            {
                case 0:
                    return InfraVersion.IM10;
                case 1:
                    return InfraVersion.IM20;
                case 2:
                    return InfraVersion.IM21;
                case 3:
                    return InfraVersion.IM22;
                case 4:
                    return InfraVersion.IM23;
                case 5:
                    return InfraVersion.IM24;
                case 6:
                    return InfraVersion.IM25;
                default:
                    return InfraVersion.IM25;
            }
        }

        /// <summary>
        /// Every version gets the same seven codes, since the switch has only a default branch.
        /// </summary>
        public static List<string> GetStartTypeList(InfraVersion imVer)
        {
            var l = new List<string>();

            switch (imVer)
            {
                default:
                    l.AddRange(new[] {"-", "Sl", "Lk", "Ap", "Ly", "Va", "Ja"});
                    break;
            }

            return l;
        }

        /// <summary>
        /// IM10 gets seven codes, and every other version also gets "JA" as an eighth.
        /// </summary>
        public static List<string> GetEndTypeList(InfraVersion imVer)
        {
            var l = new List<string>();

            switch (imVer)
            {
                case InfraVersion.IM10:
                    l.AddRange(new[] {"TM", "KI", "KL", "KA", "KK", "MS", "KN"});
                    break;
                default:
                    l.AddRange(new[] {"TM", "KI", "KL", "KA", "KK", "MS", "KN", "JA"});
                    break;
            }

            return l;
        }

        /// <summary>
        /// Callback signature receiving a metering row with its parent row, the target data set, a
        /// first-metering flag and a database connection object.
        /// </summary>
        public delegate bool InsertDataDelegate(string project, string metaData, DataRow parentRow, DataRow meteringRow,
            DataSet ds, bool firstMetering, object dataBaseConnectionObject);

        public delegate bool ProjectCheckDelegate(string project);

        public delegate bool DrillingCheckDelegate(string project, string snr, DataRow dr);

        public delegate string SnrCheckDelegate(string project, DataRow dr);

        public delegate bool SnrCheckProgressEventHandler(int cur, int total);

        public delegate bool DrillingInsertedEventHandler(int cur, int total);

        /// <summary>
        /// Values are not consecutive, so casting an index to this enum differs from FromInt.
        /// IMDefault shares the value 25 with IM25 and compares equal to it.
        /// </summary>
        public enum InfraVersion
        {
            IM10 = 1,
            IM20 = 2,
            IM21 = 21,
            IM22 = 22,
            IM23 = 23,
            IM24 = 24,
            IM25 = 25,

            IMDefault = IM25
        }

        /// <summary>
        /// IM10 has 18 codes in its own order. IM20 to IM22 have 24, and every other value adds ZP,
        /// TP and LP for 27.
        /// </summary>
        public static List<string> GetHeaderList(InfraVersion imVer)
        {
            var l = new List<string>();

            switch (imVer)
            {
                case InfraVersion.IM10:
                    l.AddRange(new[]
                    {
                        "TY", "PK", "TT", "LA", "XY", "LN", "-1", "GR", "GL", "AL", "HM", "TX", "FO", "VH", "KK", "RK",
                        "LB", "YX"
                    });
                    break;
                case InfraVersion.IM20:
                case InfraVersion.IM21:
                case InfraVersion.IM22:
                    l.AddRange(new[]
                    {
                        "FO", "KJ", "OM", "ML", "OR", "TY", "PK", "TT", "LA", "XY", "LN", "-1", "GR", "GL", "AT", "AL",
                        "HM", "TX", "HT", "EM", "VH", "KK", "LB", "RK"
                    });
                    break;
                case InfraVersion.IM23:
                case InfraVersion.IM24:
                case InfraVersion.IM25:
                default:
                    l.AddRange(new[]
                    {
                        "FO", "KJ", "OM", "ML", "OR", "TY", "PK", "TT", "LA", "XY", "LN", "-1", "GR", "GL", "AT", "AL",
                        "HM", "TX", "HT", "EM", "VH", "KK", "LB", "RK", "ZP", "TP", "LP"
                    });
                    break;
            }

            return l;
        }

        #endregion data field constants
    }
}
