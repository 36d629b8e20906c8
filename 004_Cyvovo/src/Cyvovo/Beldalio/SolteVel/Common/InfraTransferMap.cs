/*
 * Holds per-sounding lookup tables drawn from two data tables, filtered by an infra version chosen
 * from a database version string. Setting CurrentInfraVersion, which the constructor also does,
 * rebuilds Formats, Columns and Lbs through LoadData and then raises InfraVersionChangedEvent with
 * the old and new values. The three dictionaries are cleared and refilled in place, so callers
 * holding a reference to them see the new contents.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Cyvovo.Beldalio.SolteVel.Common
{
    public class InfraTransferMap
    {
        private DataTable soInfraTransfer;
        private DataTable soInfraTransferLb;

        public delegate void InfraVersionChangedEventHandler(TransferFileDataLink.InfraVersion oldValue, TransferFileDataLink.InfraVersion newValue);
        public event InfraVersionChangedEventHandler InfraVersionChangedEvent;

        public InfraTransferMap(DataTable soInfraTransfer, DataTable soInfraTransferLb, string dbVersion)
        {
            this.soInfraTransfer = soInfraTransfer;
            this.soInfraTransferLb = soInfraTransferLb;
            // string.Compare orders the versions as text, not as numbers, so the segments must
            // keep equal widths for the order to hold; "18.00.14" gives IM23, and a null dbVersion
            // sorts below both and gives IM22.
            if (string.Compare(dbVersion, "18.00.15") >= 0)
                CurrentInfraVersion = TransferFileDataLink.InfraVersion.IM25;
            else if (string.Compare(dbVersion, "18.00.14") >= 0)
                CurrentInfraVersion = TransferFileDataLink.InfraVersion.IM23;
            else
                CurrentInfraVersion = TransferFileDataLink.InfraVersion.IM22;
        }

        private TransferFileDataLink.InfraVersion currentInfraVersion;
        public TransferFileDataLink.InfraVersion CurrentInfraVersion
        {
            get
            {
                return currentInfraVersion;
            }
            set
            {
                // The old value is captured before assignment, and LoadData runs before the event
                // fires, so handlers already see the rebuilt tables; in the constructor the old
                // value is the enum's default.
                TransferFileDataLink.InfraVersion oldValue = currentInfraVersion;
                currentInfraVersion = value;
                LoadData();

                if (InfraVersionChangedEvent != null)
                    InfraVersionChangedEvent(oldValue, value);
            }
        }

        private Dictionary<string, string> formats = new Dictionary<string, string>();
        public Dictionary<string, string> Formats { get { return formats; } }

        private Dictionary<string, List<string>> columns = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> Columns { get { return columns; } }

        private Dictionary<string, string> lbs = new Dictionary<string, string>();
        public Dictionary<string, string> Lbs { get { return lbs; } }

        private void LoadData()
        {
            // The enum's numeric value is the infra_version key in the table; values 21 and 22
            // both become 21 and share one set of rows, while 23 stays 23.
            int infraVer = (int)currentInfraVersion;

            if (infraVer >= 21 && infraVer < 23)
                infraVer = 21;

            DataRow[] rows = soInfraTransfer.Select("infra_version = " + infraVer);

            Formats.Clear();
            Columns.Clear();
            Lbs.Clear();

            foreach (DataRow row in rows)
            {
                // Ids are lowercased before use as keys, and Dictionary.Add throws on an id that
                // repeats within one version.
                string sounding_id = row["sounding_id"].ToString().ToLower();
                Formats.Add(sounding_id, row["format"].ToString());
                // Splitting on single spaces means two adjacent spaces leave an empty column name
                // in the list.
                Columns.Add(sounding_id, new List<string>(row["column_order"].ToString().Split(' ')));
            }

            // Label rows are not filtered by version, so every row is loaded on each rebuild, and
            // a repeated column_name throws.
            foreach (DataRow row in soInfraTransferLb.Rows)
            {
                Lbs.Add(row["column_name"].ToString(), row["lb_name"].ToString());
            }
        }
    }
}
