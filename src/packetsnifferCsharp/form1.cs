/*
 * Lists the capture adapters in a combo box, opens the chosen one and turns each TCP packet sent
 * to or from that adapter's own address into a row of a typed data table that the grid is bound
 * to. The constructor fills the list, the selection handler stores an index, Capture opens the
 * device and hooks the arrival handler, and Stop closes it. The arrival handler fills the shared
 * packetrecord array, looks up host names, then adds the row through Invoke. A one-second timer
 * repaints the grid only while a capture is running.
 */
using System;
using System.Windows.Forms;
using Tamir.IPLib;
using Tamir.IPLib.Packets;
using System.Net;

namespace packetsnifferCsharp
{
    public partial class form1 : Form
    {
        PcapDeviceList devices = SharpPcap.GetAllDevices();
        /// <summary>
        /// -1 means nothing has been chosen yet; the catch in cmdCapture_Click reports that case
        /// with ERR-D02.
        /// </summary>
        int devicenum = -1;
        /// <summary>
        /// Slots hold date, length, source address, source port, destination address, destination
        /// port, source host and destination host, in that order. The same array is reused for
        /// every packet.
        /// </summary>
        object[] packetrecord = new object[8];
        PcapDevice device;

        public form1()
        {
            InitializeComponent();

            lblversion.Text = Tamir.IPLib.Version.GetVersionString();

            if (devices.Count < 1)
            {
                MessageBox.Show("ERR-D01: No network devices were found.", "Device Error!");
            }
            foreach (PcapDevice dev in devices)
            {
                // Items are added in device-list order, so a combo index is also an index into
                // devices.
                cmbDeviceList.Items.Add(dev.PcapDescription);
            }
        }

        private void cmbDeviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            devicenum = cmbDeviceList.SelectedIndex;
        }

        private void cmdCapture_Click(object sender, EventArgs e)
        {
            // A capture still running, on this adapter or another, is stopped first.
            cmdStop_Click(sender, e);
            try
            {
                device = devices[devicenum];
                // Taken off first, so a handler left from an earlier start is not added twice.
                device.PcapOnPacketArrival -= new SharpPcap.PacketArrivalEvent(device_PcapOnPacketArrival);
                device.PcapOnPacketArrival += new SharpPcap.PacketArrivalEvent(device_PcapOnPacketArrival);
                device.PcapOpen(true, 1000);
                device.PcapStartCapture();
                timer1.Enabled = true;
            }
            catch
            {
                MessageBox.Show("ERR-D02: Please select a device before capturing.", "Device Error!");
            }
        }

        private void cmdStop_Click(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            if (device == null)
            {
                return;
            }
            device.PcapStopCapture();
            device.PcapClose();
        }

        private void device_PcapOnPacketArrival(object sender, Packet packet)
        {
            if (packet is TCPPacket)
            {
                TCPPacket tcppacket = (TCPPacket) packet;
                // Traffic that neither comes from nor goes to this adapter's own address is
                // dropped.
                if (tcppacket.SourceAddress == device.PcapIpAddress || tcppacket.DestinationAddress == device.PcapIpAddress) {
                    packetrecord[0] = packet.PcapHeader.Date;
                    packetrecord[1] = packet.PcapHeader.PacketLength;
                    packetrecord[2] = tcppacket.SourceAddress;
                    packetrecord[3] = tcppacket.SourcePort;
                    packetrecord[4] = tcppacket.DestinationAddress;
                    packetrecord[5] = tcppacket.DestinationPort;
                    try
                    {
                        // Each packet costs two reverse DNS lookups before its row is added. A
                        // failed lookup stores "Not Found." instead.
                        IPHostEntry sourcehostname = Dns.GetHostEntry(tcppacket.SourceAddress);
                        packetrecord[6] = sourcehostname.HostName.ToString();
                    }
                    catch
                    {
                        packetrecord[6] = "Not Found.";
                    }
                    try
                    {
                        IPHostEntry destinationhostname = Dns.GetHostEntry(tcppacket.DestinationAddress);
                        packetrecord[7] = destinationhostname.HostName.ToString();
                    }
                    catch
                    {
                        packetrecord[7] = "Not Found.";
                    }
                    // The grid shows this table, so the row is added on the window's thread;
                    // synchronously, since packetrecord is reused for the next packet.
                    this.Invoke((MethodInvoker)delegate {
                    try
                    {
                        // Passing true accepts the new row at once rather than leaving it pending
                        // as an addition.
                        packetsDataSet.packetinfo.LoadDataRow(packetrecord, true);
                    }
                    catch
                    {
                        // If the first load fails, host names are cut to 50 characters and the
                        // load is tried once more. For example, a 63-character name keeps only its
                        // first 50 characters.
                        string sourcehost = packetrecord[6].ToString();
                        string destinationhost = packetrecord[7].ToString();
                        if (sourcehost.Length > 50) packetrecord[6] = sourcehost.Substring(0, 50);
                        if (destinationhost.Length > 50) packetrecord[7] = destinationhost.Substring(0, 50);
                        packetsDataSet.packetinfo.LoadDataRow(packetrecord, true);
                    }
                        packetsDataSet.packetinfo.AcceptChanges();
                    });
                }
            }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Earlier stored rows are loaded when the form opens. ClearBeforeFill empties the
            // table first.
            packetinfoTableAdapter.Fill(packetsDataSet.packetinfo);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Runs every 1000 ms while a capture is running, repainting the grid with the rows
            // added since the last tick.
            dgvPacketTable.Refresh();
        }
    }
}
