using System;
using System.Data;

namespace homeagain
{
    /// <summary>
    /// The packets captured, one row per TCP packet, in the packetinfo table of the local database.
    /// </summary>
    public partial class packetsDataSet : DataSet
    {
        private packetinfoDataTable tablepacketinfo;

        public packetsDataSet()
        {
            this.DataSetName = "packetsDataSet";
            this.tablepacketinfo = new packetinfoDataTable();
            this.Tables.Add(this.tablepacketinfo);
        }

        public packetinfoDataTable packetinfo
        {
            get { return this.tablepacketinfo; }
        }

        /// <summary>
        /// The columns in the order the capture handlers' LoadDataRow fills them.
        /// </summary>
        public partial class packetinfoDataTable : DataTable
        {
            public packetinfoDataTable()
            {
                this.TableName = "packetinfo";
                this.Columns.Add("datetime", typeof(DateTime));
                this.Columns.Add("packetlength", typeof(int));
                this.Columns.Add("sourceip", typeof(string));
                this.Columns.Add("soureport", typeof(int));
                this.Columns.Add("destinationip", typeof(string));
                this.Columns.Add("destinationport", typeof(int));
                this.Columns.Add("sourcehost", typeof(string)).MaxLength = 50;
                this.Columns.Add("destinationhost", typeof(string)).MaxLength = 50;
                this.Columns.Add("process", typeof(string));
            }
        }
    }
}

namespace homeagain.packetsDataSetTableAdapters
{
    public partial class packetinfoTableAdapter
    {
        public bool ClearBeforeFill { get; set; }

        public int Fill(packetsDataSet.packetinfoDataTable dataTable)
        {
            return LocalDatabase.Fill(dataTable, this.ClearBeforeFill);
        }

        /// <summary>
        /// Inserts the rows added since the last AcceptChanges.
        /// </summary>
        public int Update(packetsDataSet.packetinfoDataTable dataTable)
        {
            return LocalDatabase.Update(dataTable, null);
        }
    }
}
