/*
 * Shows a window where the user picks a capture adapter and watches its TCP traffic as rows of the
 * packetinfo table. The constructor lists the adapters in the combo in the same order as devices,
 * so the index cmbDeviceList_SelectedIndexChanged stores can index devices directly.
 * cmdCapture_Click stops any running capture, attaches device_PcapOnPacketArrival and starts the
 * adapter. The handler fills the shared packetrecord buffer, resolves host names and passes the
 * buffer to the window thread through Invoke. Form1_Load fills the table from the stored rows
 * before any capture, and Dispose stops a running capture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Tamir.IPLib;
using Tamir.IPLib.Packets;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace packetsnifferCsharp
{
    /// <summary>
    /// Main window: picks an adapter, captures its TCP traffic and shows one row per packet in the
    /// packetinfo table.
    /// </summary>
    public class form1 : Form
    {
        /// <summary>
        /// Owns the binding sources, so components.Dispose in Dispose releases them with the form.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.Label lblversion;
        private System.Windows.Forms.Label lblsharppcap;
        private System.Windows.Forms.ComboBox cmbDeviceList;
        private System.Windows.Forms.Button cmdCapture;
        private System.Windows.Forms.Button cmdStop;
        private System.Windows.Forms.DataGridView dgvPacketTable;
        private System.Windows.Forms.BindingSource packetsBindingSource;
        /// <summary>
        /// The grid is bound to this data set's packetinfo table through packetinfoBindingSource,
        /// so rows added here appear in the grid.
        /// </summary>
        private packetsDataSet packetsDataSet;
        private System.Windows.Forms.BindingSource packetinfoBindingSource;
        private packetsnifferCsharp.packetsDataSetTableAdapters.packetinfoTableAdapter packetinfoTableAdapter;
        private System.Windows.Forms.DataGridViewTextBoxColumn datetimeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn packetlengthDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sourceipDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn soureportDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn destinationipDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn destinationportDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sourcehostDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn destinationhostDataGridViewTextBoxColumn;

        public form1()
        {
            InitializeComponent();
            lblversion.Text = Tamir.IPLib.Version.GetVersionString();

            // Field initializers run before this body, so devices is already filled; items are
            // added in device order, keeping combo index equal to device index.
            foreach (Tamir.IPLib.PcapDevice device in devices)
            {
                cmbDeviceList.Items.Add(device.PcapDescription);
            }
        }
        /// <summary>
        /// Because the stop sits inside this check, it runs only on an explicit Dispose, not from a
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // A capture still running when the window closes is stopped with it.
                cmdStop_Click(this, EventArgs.Empty);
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
            this.soureportDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.destinationipDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.destinationportDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sourcehostDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.destinationhostDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.packetinfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.packetsDataSet = new packetsnifferCsharp.packetsDataSet();
            this.packetinfoTableAdapter = new packetsnifferCsharp.packetsDataSetTableAdapters.packetinfoTableAdapter();
            this.packetsBindingSource = new System.Windows.Forms.BindingSource(this.components);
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
            this.soureportDataGridViewTextBoxColumn,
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
            // soureportDataGridViewTextBoxColumn
            // 
            this.soureportDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.soureportDataGridViewTextBoxColumn.DataPropertyName = "soureport";
            this.soureportDataGridViewTextBoxColumn.HeaderText = "S Port";
            this.soureportDataGridViewTextBoxColumn.Name = "soureportDataGridViewTextBoxColumn";
            this.soureportDataGridViewTextBoxColumn.ReadOnly = true;
            this.soureportDataGridViewTextBoxColumn.Width = 61;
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

        /// <summary>
        /// Enumerated once when the form is built; adapters added later do not appear.
        /// </summary>
        PcapDeviceList devices = SharpPcap.GetAllDevices();
        /// <summary>
        /// The adapter of the latest capture; it stays set after Stop, and both cmdStop_Click and
        /// the packet handler read it.
        /// </summary>
        PcapDevice device;
        /// <summary>
        /// -1 means no adapter chosen, which is also SelectedIndex for an empty selection.
        /// </summary>
        private int devicenum = -1;

        private void cmbDeviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, and cmdCapture_Click then does
            // nothing.
            devicenum = cmbDeviceList.SelectedIndex;
        }

        private void cmdCapture_Click(object sender, EventArgs e)
        {
            // Capture without a selection does nothing.
            if (devicenum < 0)
            {
                return;
            }
            // A capture still running, on this adapter or another, is stopped first.
            cmdStop_Click(sender, e);
            // A valid index is guaranteed because the combo holds exactly one entry per device,
            // added in list order.
            device = devices[devicenum];
            // Taken off first, so a handler left from an earlier start is not added twice.
            device.PcapOnPacketArrival -= device_PcapOnPacketArrival;
            device.PcapOnPacketArrival += device_PcapOnPacketArrival;
            // The first argument turns on promiscuous mode, so traffic for other hosts can arrive,
            // which is why the handler filters by address; the second is the read timeout in
            // milliseconds.
            device.PcapOpen(true, 1000);
            // From here the handler is called for each captured packet, off the window thread,
            // until cmdStop_Click.
            device.PcapStartCapture();
        }

        private void cmdStop_Click(object sender, EventArgs e)
        {
            // device stays null until the first capture, so Stop before that does nothing.
            if (device == null)
            {
                return;
            }
            // The capture is stopped before the adapter is closed, so the capture loop no longer
            // reads from it.
            device.PcapStopCapture();
            device.PcapClose();
        }
        /// <summary>
        /// LoadDataRow maps values by position, so the slot order must match the packetinfo column
        /// order. Every slot is rewritten for each packet before the row is loaded.
        /// </summary>
        object[] packetrecord = new object[8];//create the object array for the table row elements(datetime,packetlength,sourceip,soureport,destinationip,destinationport,sourcehost,destinationhost)

        private void device_PcapOnPacketArrival(object sender, Tamir.IPLib.Packets.Packet packet)
        {
            // Packets of any other kind, such as UDP or ARP, are dropped without a row.
            if (packet is TCPPacket)
            {
                TCPPacket TCPpacket = (TCPPacket)packet;
                // Keeps only packets with the adapter's own address at one end.
                if (TCPpacket.SourceAddress == device.PcapIpAddress || TCPpacket.DestinationAddress == device.PcapIpAddress)
                {
                    packetrecord[0] = packet.PcapHeader.Date;//The capture date and time
                    packetrecord[1] = packet.PcapHeader.PacketLength;//The packet length
                    packetrecord[2] = TCPpacket.SourceAddress;//The source ip address
                    packetrecord[3] = TCPpacket.SourcePort;//The source port number
                    packetrecord[4] = TCPpacket.DestinationAddress;//The destination ip address
                    packetrecord[5] = TCPpacket.DestinationPort;//The destination port number
                    // A failed reverse lookup throws; the catch puts "Not Found." in so the row is
                    // still added.
                    try
                    {
                        IPHostEntry iphostinfo = System.Net.Dns.GetHostEntry(TCPpacket.SourceAddress);
                        packetrecord[6] = iphostinfo.HostName.ToString();//Trying to find source host name
                    }
                    catch
                    {
                        packetrecord[6] = "Not Found.";
                    }
                    // A separate try, so a failed source lookup still lets the destination be
                    // resolved.
                    try
                    {
                        IPHostEntry iphostinfo = System.Net.Dns.GetHostEntry(TCPpacket.DestinationAddress);
                        packetrecord[7] = iphostinfo.HostName.ToString();//Trying to find destination host name
                    }
                    catch
                    {
                        packetrecord[7] = "Not Found.";
                    }
                    // The grid shows this table, so the row is added on the window's thread;
                    // synchronously, since packetrecord is reused for the next packet.
                    this.Invoke((MethodInvoker)delegate {
                    // With true as the second argument, the row is loaded already accepted, so it
                    // counts as unchanged rather than added.
                    this.packetsDataSet.packetinfo.LoadDataRow(packetrecord, true);
                    // AcceptChanges here covers the whole data set, committing any other pending
                    // edits along with the new row.
                    this.packetsDataSet.AcceptChanges();
                    });
                }
            }
        }

        /// <summary>
        /// Load runs after the constructor and before the window first shows, so the stored rows
        /// are in the grid before any capture.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // ClearBeforeFill is true, so the table is emptied before stored rows load.
            packetinfoTableAdapter.Fill(this.packetsDataSet.packetinfo);

        }

    }
}
