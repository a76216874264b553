/*
 * Keeps in memory a table with one row per process name, keyed on procname, beside the action
 * chosen for it. FindByprocname looks a row up through that key. The two row overrides make every
 * row the table creates a processRow. The table adapter loads and writes the table through
 * LocalDatabase.
 */
using System;
using System.Data;

namespace homeagain
{
    /// <summary>
    /// Each process seen and the action the user chose for it ("No Action", "Ignore" or "Alert"),
    /// in the process table of the local database.
    /// </summary>
    public partial class processDataSet : DataSet
    {
        private processDataTable tableprocess;

        public processDataSet()
        {
            this.DataSetName = "processDataSet";
            this.tableprocess = new processDataTable();
            this.Tables.Add(this.tableprocess);
        }

        public processDataTable process
        {
            get { return this.tableprocess; }
        }

        public partial class processDataTable : DataTable
        {
            public processDataTable()
            {
                this.TableName = "process";
                DataColumn columnprocname = this.Columns.Add("procname", typeof(string));
                this.Columns.Add("action", typeof(string));
                // With procname as the key, a second row with an existing name throws
                // ConstraintException, and Rows.Find searches this column.
                this.PrimaryKey = new DataColumn[] { columnprocname };
            }

            public processRow FindByprocname(string procname)
            {
                // Rows.Find gives null when no row has that name, and the cast passes null
                // through, so callers must check for null.
                return (processRow)this.Rows.Find(procname);
            }

            /// <summary>
            /// This and NewRowFromBuilder must agree, so every NewRow yields a processRow and the
            /// cast in FindByprocname holds.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(processRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new processRow(builder);
            }
        }

        public partial class processRow : DataRow
        {
            internal processRow(DataRowBuilder rb) : base(rb)
            {
            }
        }
    }
}

namespace homeagain.processDataSetTableAdapters
{
    public partial class processTableAdapter
    {
        public bool ClearBeforeFill { get; set; }

        public int Fill(processDataSet.processDataTable dataTable)
        {
            // With ClearBeforeFill left false, loaded rows join the rows already in the table.
            return LocalDatabase.Fill(dataTable, this.ClearBeforeFill);
        }

        /// <summary>
        /// Inserts the new processes and writes the changed actions, found by procname.
        /// </summary>
        public int Update(processDataSet.processDataTable dataTable)
        {
            return LocalDatabase.Update(dataTable, "procname");
        }
    }
}
