/*
 * A hand-built typed DataSet with one table, MuxStatusCodeStrings, of four string columns: a
 * status code name, its status text and two template texts. The table overrides GetRowType and
 * NewRowFromBuilder so each row it creates is a MuxStatusCodeStringsRow. That lets the indexer
 * cast Rows directly and the row properties read columns by name.
 */
using System;
using System.Data;

namespace MuxCommon
{
    /// <summary>
    /// Typed data set of the status texts read from StatusCodeTable.xml:
    /// one MuxStatusCodeStrings row per MuxStatusCode name.
    /// </summary>
    public class MuxStatusCodeList : DataSet
    {
        private MuxStatusCodeStringsDataTable tableMuxStatusCodeStrings;

        public MuxStatusCodeList()
        {
            DataSetName = "MuxStatusCodeList";
            tableMuxStatusCodeStrings = new MuxStatusCodeStringsDataTable();
            // Adding the table to Tables ties it to this set, so data read into the set by table
            // name fills this table.
            Tables.Add(tableMuxStatusCodeStrings);
        }

        public MuxStatusCodeStringsDataTable MuxStatusCodeStrings
        {
            get { return tableMuxStatusCodeStrings; }
        }

        public class MuxStatusCodeStringsDataTable : DataTable
        {
            public MuxStatusCodeStringsDataTable() : base("MuxStatusCodeStrings")
            {
                Columns.Add("MuxStatusCodeName", typeof(string));
                Columns.Add("StatusString", typeof(string));
                Columns.Add("Template1", typeof(string));
                Columns.Add("Template2", typeof(string));
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public MuxStatusCodeStringsRow this[int index]
            {
                // The index runs from 0 to Count - 1; outside that range Rows throws.
                get { return (MuxStatusCodeStringsRow)Rows[index]; }
            }

            protected override Type GetRowType()
            {
                return typeof(MuxStatusCodeStringsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new MuxStatusCodeStringsRow(builder);
            }
        }

        public class MuxStatusCodeStringsRow : DataRow
        {
            internal MuxStatusCodeStringsRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string MuxStatusCodeName
            {
                // The getters cast the stored value directly, so a column holding DBNull throws
                // InvalidCastException; test with the Is...Null methods first where a value may be
                // unset.
                get { return (string)this["MuxStatusCodeName"]; }
                set { this["MuxStatusCodeName"] = value; }
            }

            public string StatusString
            {
                get { return (string)this["StatusString"]; }
                set { this["StatusString"] = value; }
            }

            public string Template1
            {
                get { return (string)this["Template1"]; }
                set { this["Template1"] = value; }
            }

            public string Template2
            {
                get { return (string)this["Template2"]; }
                set { this["Template2"] = value; }
            }

            /// <summary>
            /// These test for DBNull, the value a column holds when a row leaves it unset.
            /// </summary>
            public bool IsStatusStringNull() { return IsNull("StatusString"); }
            public bool IsTemplate1Null() { return IsNull("Template1"); }
            public bool IsTemplate2Null() { return IsNull("Template2"); }
        }
    }
}
