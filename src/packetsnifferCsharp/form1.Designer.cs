namespace packetsnifferCsharp
{
    partial class form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // A capture still running when the window closes is stopped with it.
                cmdStop_Click(this, System.EventArgs.Empty);
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblversion = new System.Windows.Forms.Label();
            this.lblsharppcap = new System.Windows.Forms.Label();
            this.cmbDeviceList = new System.Windows.Forms.ComboBox();
            this.cmdCapture = new System.Windows.Forms.Button();
            this.cmdStop = new System.Windows.Forms.Button();
            this.dgvPacketTable = new System.Windows.Forms.DataGridView();
            this.datetimeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.packetlengthDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sourceipDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.destinationipDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.destinationportDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sourcehostDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.destinationhostDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.packetinfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.packetsDataSet = new homeagain.packetsDataSet();
            this.packetinfoTableAdapter = new homeagain.packetsDataSetTableAdapters.packetinfoTableAdapter();
            this.packetsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvPacketTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.packetinfoBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.packetsDataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.packetsBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // lblversion
            // 
            this.lblversion.AutoSize = true;
            this.lblversion.Location = new System.Drawing.Point(539, 590);
            this.lblversion.Name = "lblversion";
            this.lblversion.Size = new System.Drawing.Size(35, 13);
            this.lblversion.TabIndex = 0;
            this.lblversion.Text = "label1";
            // 
            // lblsharppcap
            // 
            this.lblsharppcap.AutoSize = true;
            this.lblsharppcap.Location = new System.Drawing.Point(308, 590);
            this.lblsharppcap.Name = "lblsharppcap";
            this.lblsharppcap.Size = new System.Drawing.Size(225, 13);
            this.lblsharppcap.TabIndex = 1;
            this.lblsharppcap.Text = "This project created using SharpPcap version ";
            // 
            // cmbDeviceList
            // 
            this.cmbDeviceList.FormattingEnabled = true;
            this.cmbDeviceList.Location = new System.Drawing.Point(12, 25);
            this.cmbDeviceList.Name = "cmbDeviceList";
            this.cmbDeviceList.Size = new System.Drawing.Size(885, 21);
            this.cmbDeviceList.TabIndex = 3;
            this.cmbDeviceList.SelectedIndexChanged += new System.EventHandler(this.cmbDeviceList_SelectedIndexChanged);
            // 
            // cmdCapture
            // 
            this.cmdCapture.Location = new System.Drawing.Point(903, 23);
            this.cmdCapture.Name = "cmdCapture";
            this.cmdCapture.Size = new System.Drawing.Size(75, 23);
            this.cmdCapture.TabIndex = 4;
            this.cmdCapture.Text = "Capture";
            this.cmdCapture.UseVisualStyleBackColor = true;
            this.cmdCapture.Click += new System.EventHandler(this.cmdCapture_Click);
            // 
            // cmdStop
            // 
            this.cmdStop.Location = new System.Drawing.Point(903, 53);
            this.cmdStop.Name = "cmdStop";
            this.cmdStop.Size = new System.Drawing.Size(75, 23);
            this.cmdStop.TabIndex = 5;
            this.cmdStop.Text = "Stop";
            this.cmdStop.UseVisualStyleBackColor = true;
            this.cmdStop.Click += new System.EventHandler(this.cmdStop_Click);
            // 
            // dgvPacketTable
            // 
            this.dgvPacketTable.AllowUserToAddRows = false;
            this.dgvPacketTable.AllowUserToDeleteRows = false;
            this.dgvPacketTable.AutoGenerateColumns = false;
            this.dgvPacketTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPacketTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.datetimeDataGridViewTextBoxColumn,
            this.packetlengthDataGridViewTextBoxColumn,
            this.sourceipDataGridViewTextBoxColumn,
            this.destinationipDataGridViewTextBoxColumn,
            this.destinationportDataGridViewTextBoxColumn,
            this.sourcehostDataGridViewTextBoxColumn,
            this.destinationhostDataGridViewTextBoxColumn});
            this.dgvPacketTable.DataSource = this.packetinfoBindingSource;
            this.dgvPacketTable.Location = new System.Drawing.Point(12, 84);
            this.dgvPacketTable.Name = "dgvPacketTable";
            this.dgvPacketTable.ReadOnly = true;
            this.dgvPacketTable.Size = new System.Drawing.Size(966, 503);
            this.dgvPacketTable.TabIndex = 6;
            // 
            // datetimeDataGridViewTextBoxColumn
            // 
            this.datetimeDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.datetimeDataGridViewTextBoxColumn.DataPropertyName = "datetime";
            this.datetimeDataGridViewTextBoxColumn.HeaderText = "Time";
            this.datetimeDataGridViewTextBoxColumn.Name = "datetimeDataGridViewTextBoxColumn";
            this.datetimeDataGridViewTextBoxColumn.ReadOnly = true;
            this.datetimeDataGridViewTextBoxColumn.Width = 55;
            // 
            // packetlengthDataGridViewTextBoxColumn
            // 
            this.packetlengthDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.packetlengthDataGridViewTextBoxColumn.DataPropertyName = "packetlength";
            this.packetlengthDataGridViewTextBoxColumn.HeaderText = "Length";
            this.packetlengthDataGridViewTextBoxColumn.Name = "packetlengthDataGridViewTextBoxColumn";
            this.packetlengthDataGridViewTextBoxColumn.ReadOnly = true;
            this.packetlengthDataGridViewTextBoxColumn.Width = 65;
            // 
            // sourceipDataGridViewTextBoxColumn
            // 
            this.sourceipDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.sourceipDataGridViewTextBoxColumn.DataPropertyName = "sourceip";
            this.sourceipDataGridViewTextBoxColumn.HeaderText = "S IP";
            this.sourceipDataGridViewTextBoxColumn.Name = "sourceipDataGridViewTextBoxColumn";
            this.sourceipDataGridViewTextBoxColumn.ReadOnly = true;
            this.sourceipDataGridViewTextBoxColumn.Width = 52;
            // 
            // destinationipDataGridViewTextBoxColumn
            // 
            this.destinationipDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.destinationipDataGridViewTextBoxColumn.DataPropertyName = "destinationip";
            this.destinationipDataGridViewTextBoxColumn.HeaderText = "Dest IP";
            this.destinationipDataGridViewTextBoxColumn.Name = "destinationipDataGridViewTextBoxColumn";
            this.destinationipDataGridViewTextBoxColumn.ReadOnly = true;
            this.destinationipDataGridViewTextBoxColumn.Width = 67;
            // 
            // destinationportDataGridViewTextBoxColumn
            // 
            this.destinationportDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.destinationportDataGridViewTextBoxColumn.DataPropertyName = "destinationport";
            this.destinationportDataGridViewTextBoxColumn.HeaderText = "Dest Port";
            this.destinationportDataGridViewTextBoxColumn.Name = "destinationportDataGridViewTextBoxColumn";
            this.destinationportDataGridViewTextBoxColumn.ReadOnly = true;
            this.destinationportDataGridViewTextBoxColumn.Width = 76;
            // 
            // sourcehostDataGridViewTextBoxColumn
            // 
            this.sourcehostDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.sourcehostDataGridViewTextBoxColumn.DataPropertyName = "sourcehost";
            this.sourcehostDataGridViewTextBoxColumn.HeaderText = "S Host";
            this.sourcehostDataGridViewTextBoxColumn.Name = "sourcehostDataGridViewTextBoxColumn";
            this.sourcehostDataGridViewTextBoxColumn.ReadOnly = true;
            this.sourcehostDataGridViewTextBoxColumn.Width = 64;
            // 
            // destinationhostDataGridViewTextBoxColumn
            // 
            this.destinationhostDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.destinationhostDataGridViewTextBoxColumn.DataPropertyName = "destinationhost";
            this.destinationhostDataGridViewTextBoxColumn.HeaderText = "Dest Host";
            this.destinationhostDataGridViewTextBoxColumn.Name = "destinationhostDataGridViewTextBoxColumn";
            this.destinationhostDataGridViewTextBoxColumn.ReadOnly = true;
            this.destinationhostDataGridViewTextBoxColumn.Width = 79;
            // 
            // packetinfoBindingSource
            // 
            this.packetinfoBindingSource.DataMember = "packetinfo";
            this.packetinfoBindingSource.DataSource = this.packetsDataSet;
            // 
            // packetsDataSet
            // 
            this.packetsDataSet.DataSetName = "packetsDataSet";
            this.packetsDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // packetinfoTableAdapter
            // 
            this.packetinfoTableAdapter.ClearBeforeFill = true;
            // 
            // form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(990, 612);
            this.Controls.Add(this.dgvPacketTable);
            this.Controls.Add(this.cmdStop);
            this.Controls.Add(this.cmdCapture);
            this.Controls.Add(this.cmbDeviceList);
            this.Controls.Add(this.lblsharppcap);
            this.Controls.Add(this.lblversion);
            this.Name = "form1";
            this.Text = "Traffic Collection Window";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvPacketTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.packetinfoBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.packetsDataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.packetsBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblversion;
        private System.Windows.Forms.Label lblsharppcap;
        private System.Windows.Forms.ComboBox cmbDeviceList;
        private System.Windows.Forms.Button cmdCapture;
        private System.Windows.Forms.Button cmdStop;
        private System.Windows.Forms.DataGridView dgvPacketTable;
        private System.Windows.Forms.BindingSource packetsBindingSource;
        private homeagain.packetsDataSet packetsDataSet;
        private System.Windows.Forms.BindingSource packetinfoBindingSource;
        private homeagain.packetsDataSetTableAdapters.packetinfoTableAdapter packetinfoTableAdapter;
        private System.Windows.Forms.DataGridViewTextBoxColumn datetimeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn packetlengthDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sourceipDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn destinationipDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn destinationportDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sourcehostDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn destinationhostDataGridViewTextBoxColumn;
        private System.Windows.Forms.Timer timer1;
    }
}
