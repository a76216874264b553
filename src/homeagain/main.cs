using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Tamir.IPLib;
using Tamir.IPLib.Packets;
using IpHlpApidotnet;
using System.Net;
using System.Data.SqlServerCe;
using packetsnifferCsharp;

namespace homeagain
{
    public partial class main : Form
    {
        private form1 frm_showdata;
        
        // Bool functions are what determines which functions are of use when being run.
        // When capturing == True, we cannot open other functions
        private Boolean capturing = false;
        /// <summary>
        /// Only one of capturing, analyzing and configuring is true at a time. Each button handler
        /// checks the other two flags before acting, and the panel handlers also use their own flag
        /// to tell opening from closing.
        /// </summary>
        private Boolean analyzing = false;
        private Boolean configuring = false;

        // Necessary variables for various functions. Self-explanatory.
        // These variables are all of necessity to the same functions.
        private object processname = "Unknown";
        /// <summary>
        /// Shared by every remote and local query in cmdSave_Click; each step overwrites it before
        /// use.
        /// </summary>
        private String query;
        /// <summary>
        /// The device list is read once when the form is built. The saved curdevice setting is an
        /// index into this list, so it only names the same adapter while the list keeps its order
        /// and length.
        /// </summary>
        private PcapDeviceList devices = SharpPcap.GetAllDevices();
        /// <summary>
        /// -1 means no device picked. It is copied into the curdevice setting on Save, and
        /// cmdCapture_Click refuses to start while that setting is -1.
        /// </summary>
        private int devicenum = -1;
        private int proccount;
        private int result;
        /// <summary>
        /// Server-side ids found in cmdSave_Click. procremoteid is set for each process row before
        /// it goes into a bridge insert or update.
        /// </summary>
        private object procremoteid;
        private object userid;
        /// <summary>
        /// Slots, in the column order of packetinfo because LoadDataRow takes values by position: 0
        /// date, 1 length, 2 source, 3 source port, 4 destination, 5 destination port, 6
        /// sender-side name, 7 receiver-side name, 8 process. The array is reused for every packet
        /// and every slot is rewritten each time.
        /// </summary>
        private object[] packetrecord = new object[9];
        /// <summary>
        /// Process name and action, in the column order of the process table.
        /// </summary>
        private object[] curprocessrecord = new object[2];
        private PcapDevice device;
        private TCPUDPConnections processlist = new TCPUDPConnections();
        /// <summary>
        /// The analyze and settings controls below are built when their panel opens and disposed
        /// when it closes, so they are null before the first open.
        /// </summary>
        private DataGridView dgvAnalyzePanel;
        private DataGridViewTextBoxColumn process;
        private DataGridViewComboBoxColumn actionbox;
        private Button cmdSave;
        private Label lblAction;
        private ProgressBar pgrServerConn;
        private ComboBox cmbDeviceList;
        private Button btnSaveConfig;
        private Button btnCancelConfig;
        private Label lblDevice;
        private CheckBox chkUpload;
        private CheckBox chkDownload;
        private TextBox txtUsername;
        private TextBox txtPassword;
        private Label lblUsername;
        private Label lblPassword;

        public main()
        {
            InitializeComponent();
            // Mono's NotifyIcon(container) leaves the icon out of the container; without this the
            // icon is left to its finalizer, which fails once the display is gone.
            components.Add(icoHomeagain);

            // We only warn here and the form still loads. A later capture start is refused with
            // ERR-D04 or ERR-D02.
            if (devices.Count < 1)
            {
                System.Windows.Forms.MessageBox.Show("ERR-D01: No network devices were found.", "Device Error!");
            }
        }

        /// <summary>
        /// Called once per captured packet. Only TCP packets with the adapter's address at one end
        /// are recorded; everything else returns without touching the data sets. A packet whose
        /// source is the local address counts as outgoing, even if its destination is local too.
        /// </summary>
        private void device_PcapOnPacketArrival(object sender, Packet packet)
        {
            // Verify the packet is a TCP packet - we don't care to record other
            // packets. Fast program turn-around (We call this First Exit)
            if (packet is TCPPacket)
            {
                // Refreshed for every TCP packet so the port lookup below sees sockets opened
                // since the last packet.
                processlist.GetTcpConnections();
                TCPPacket tcpPacket = (TCPPacket)packet;

                // Now that we know the packet is TCP, we can make sure one end is the user.
                // We're setting up an input/output firewall for the user - it's useless to sniff
                // other people's packets - their firewall is going to take care of that. Also, this
                // program will cause problems when the computer acts as a server, since the user will
                // not actually initiate the packets recieved on his server.
                //
                // We DO want to initiate packets recieved on the processes that the program is listening
                // for - email, ftp, browsers, etc.
                if (tcpPacket.SourceAddress == device.PcapIpAddress || tcpPacket.DestinationAddress == device.PcapIpAddress)
                {
                    
                    // date
                    packetrecord[0] = packet.PcapHeader.Date;

                    // bytes
                    packetrecord[1] = packet.PcapHeader.PacketLength;

                    // source
                    packetrecord[2] = tcpPacket.SourceAddress;

                    // sourceport
                    packetrecord[3] = tcpPacket.SourcePort;

                    // destination
                    packetrecord[4] = tcpPacket.DestinationAddress;

                    // destinationport
                    packetrecord[5] = tcpPacket.DestinationPort;

                    // Reset for each packet, so a port that no listed connection holds is recorded as
                    // unknown.
                    processname = "Unknown";
                    
                    // check if the packet is outgoing or incoming to determine which port on the user's end
                    // the packet is being recieved on
                    if (packetrecord[2].ToString() == device.PcapIpAddress)
                    {
                        // If the packet is outgoing, determine which socket on our computer the packet is outgoing from.

                        for (int x = 0; x < processlist.Count; x++)
                        {
                            // Ports are compared as strings, so the packet's port and the
                            // connection's port match whatever their numeric types. If several
                            // connections share the port, the last one in the list wins.
                            if (packetrecord[3].ToString() == processlist[x].Local.Port.ToString())
                            {
                                // Whoo hoo! We found the process the packet is coming from.
                                processname = processlist[x].ProcessName;
                            }
                        }

                        // Username of currently logged in user.
                        //
                        // This would be much more specific if we weren't considering
                        // multi-user systems.  In those cases, networking by and large
                        // usually only takes place in the context of a single user.
                        packetrecord[6] = SystemInformation.UserName + "@"
                                        + SystemInformation.UserDomainName;

                        // Hostname of destination (if there is one.)
                        try
                        {
                            // A blocking reverse lookup for every outgoing packet; the row is not
                            // stored until it returns. Slot 7 gets the remote host and slot 6 the
                            // local user, so slot 6 is always the sender side and slot 7 the
                            // receiver side.
                            IPHostEntry gethostresult = Dns.GetHostByAddress(tcpPacket.DestinationAddress);
                            packetrecord[7] = gethostresult.HostName.ToString();
                        }
                        catch
                        {
                            // Any failure of the lookup, such as an address with no reverse entry,
                            // is stored as this text.
                            packetrecord[7] = "Not Found.";
                        }
                    }
                    else
                    {
                        // If the packet is incoming, determine what socket will recieve the packet.

                        for (int x = 0; x < processlist.Count; x++)
                        {
                            if (packetrecord[5].ToString() == processlist[x].Local.Port.ToString())
                            {
                                // Whoo hoo! We found the destination process!
                                processname = processlist[x].ProcessName;
                            }
                        }

                        // Once again, we have to assume that this stuff will happen in the context
                        // of the current user, without performing extensive checks on the system.
                        packetrecord[7] = SystemInformation.UserName + "@"
                                        + SystemInformation.UserDomainName;

                        // Hostname of source.
                        try
                        {
                            // Mirror of the outgoing case: the remote host is the sender here, so
                            // it goes in slot 6 and the local user in slot 7.
                            IPHostEntry gethostresult = Dns.GetHostByAddress(tcpPacket.SourceAddress);
                            packetrecord[6] = gethostresult.HostName.ToString();
                        }
                        catch
                        {
                            packetrecord[6] = "Not Found.";
                        }
                    }

                    // process
                    packetrecord[8] = processname;

                    // SchemaException happens when you try and put too long of an object in the database - so
                    // the strings are cut down to 50 characters if they are larger than expected

                    // Insert the packetrecord array as a DataRow into the table packetinfo.
                    try
                    {
                        // With false the new row stays in the Added state, so
                        // packetinfoTableAdapter.Update inserts it into the .sdf when capture
                        // stops. If the table has a primary key and a row with the same key
                        // exists, LoadDataRow overwrites that row instead.
                        this.packetsDataSet.packetinfo.LoadDataRow(packetrecord, false);
                    }
                    catch
                    {
                        // Only slots 6 and 7 are trimmed; a 63-character host name keeps its first
                        // 50. The retry is not inside a try, so if the first failure had another
                        // cause its exception leaves the handler.
                        if (packetrecord[6].ToString().Length > 50)
                        {
                            packetrecord[6] = packetrecord[6].ToString().Substring(0, 50);
                        }
                        if (packetrecord[7].ToString().Length > 50)
                        {
                            packetrecord[7] = packetrecord[7].ToString().Substring(0, 50);
                        }

                        this.packetsDataSet.packetinfo.LoadDataRow(packetrecord, false);
                    }

                    // First we check if there's something in the table identifying our unknown process
                    processDataSet.processRow findprocess = this.processDataSet.process.FindByprocname(packetrecord[8].ToString());

                    // procname is the key of the process table. Only names not seen before are
                    // added, with "No Action", so an action the user already chose is never
                    // overwritten here.
                    if (findprocess == null)
                    {
                        // If it's not there, then we stick the process into the processes table.
                        curprocessrecord[0] = packetrecord[8];
                        
                        // we are inserting a new record that has never been altered so thus has default action
                        curprocessrecord[1] = "No Action";
                        
                        // Left in the Added state, so processTableAdapter.Update writes it when
                        // capture stops.
                        this.processDataSet.process.LoadDataRow(curprocessrecord, false);
                    }
                }
            }
        }

        private void main_Load(object sender, EventArgs e)
        {
            // This Goes to the packets table in the database and loads packet data that has been saved.
            packetinfoTableAdapter.Fill(this.packetsDataSet.packetinfo);
            // This Goes to the process table in the database and loads process data that has been saved.
            processTableAdapter.Fill(this.processDataSet.process);
        }

        private void cmdView_Click(object sender, EventArgs e)
        {
            frm_showdata = new form1();
            frm_showdata.Activate();
            frm_showdata.Show();
        }

        /// <summary>
        /// Toggles between starting and stopping a capture. Refused while the analyze or settings
        /// panel is open.
        /// </summary>
        private void cmdCapture_Click(object sender, EventArgs e)
        {
            // First checks to ensure the user is not in a function that prevents capturing
            if (analyzing == true)
            {
                MessageBox.Show("Before capturing, please finish selecting processes you wish to designate as either \"alert\" or \"ignore\" and save your decision by clicking Save.", "Home Again");
            }
            else if (configuring == true)
            {
                MessageBox.Show("Before capturing, please finish configuring your settings and click the Save button or click Return to abandon changes.", "Home Again");
            }
            // Check to see if "capturing" is false.  If so, begin capturing.  If not, stop.
            else if (capturing == false)
            {
                // Check to ensure it found a device.
                if (homeagain.Properties.Settings.Default.curdevice == -1)
                {
                    MessageBox.Show("ERR-D04: No device is selected. Please configure your device.", "Device Error!");
                }
                else
                {
                    // This snippet determines the user's active device and beings listening to it.
                    // This will remain here until the user changes their active device to something else.
                    devicenum = homeagain.Properties.Settings.Default.curdevice;
                    try
                    {
                        // Throws when the saved index is past the end of the device list, which
                        // lands in the ERR-D02 message below.
                        device = devices[devicenum];
                        // Taken off first, so a handler left from an earlier start is not added twice.
                        device.PcapOnPacketArrival -= new SharpPcap.PacketArrivalEvent(device_PcapOnPacketArrival);
                        device.PcapOnPacketArrival += new SharpPcap.PacketArrivalEvent(device_PcapOnPacketArrival);
                        // Pcap is an IpLib handler that manipulates the program's core.
                        // There is little documentation on this object.  Changing the parameter
                        // in the next line may cause negative effects.
                        device.PcapOpen(true, 1);
                        device.PcapStartCapture();

                        // Once we are capturing, we do not want the program in the way.
                        WindowState = FormWindowState.Minimized;
                        // Minimize comes before Hide because the tray icon double-click only
                        // restores the window when WindowState is Minimized.
                        this.Hide();

                        capturing = true;

                        // Ensure that the button reads the opposite of the action it will do.
                        cmdCapture.Text = "I'm Back";
                    }
                    catch
                    {
                        // If the device can't be found...
                        MessageBox.Show("ERR-D02: The selected device is not present.  Please reconfigure your device.", "Device Error!");
                    }
                }
            }
            else
            {
                // Cleared first; the device itself is stopped below.
                capturing = false;

                // Just a precaution to take some time to record remaining new records to the local database.
                cmdCapture.Text = "Saving...";
                // Every button stays disabled until both tables are written back below.
                cmdCapture.Enabled = false;

                // We don't want anything to go wrong while capturing, so we disable buttons that will
                // cause things to go very, very, very wrong.
                cmdAnalyze.Enabled = false;
                cmdConfigure.Enabled = false;
                cmdView.Enabled = false;
                cmdExit.Enabled = false;

                try
                {
                    // If stopping fails we show the message and still go on to save what was
                    // captured.
                    device.PcapStopCapture();
                    device.PcapClose();
                }
                catch
                {
                    MessageBox.Show("ERR-D03: You are not currently capturing, please select a device and push Capture in order to capture data.", "Device Error!");
                }

                // packets local

                // commit any pending edits on the binding source
                packetinfoBindingSource.EndEdit();

                // make the changes in the ".sdf"
                packetinfoTableAdapter.Update(this.packetsDataSet.packetinfo);

                // tell the program that .sdf accepted it
                this.packetsDataSet.packetinfo.AcceptChanges();

                // processes local
                // same thing as before but with the process dataset.
                processBindingSource.EndEdit();
                // Writes the process rows added during the capture, each with "No Action".
                processTableAdapter.Update(this.processDataSet.process);
                this.processDataSet.process.AcceptChanges();

                // Switch the button back to its original text.
                cmdCapture.Text = "I'm Away";
                cmdCapture.Enabled = true;

                // Re-enable the other buttons.
                cmdAnalyze.Enabled = true;
                cmdConfigure.Enabled = true;
                cmdView.Enabled = true;
                cmdExit.Enabled = true;
            }
        }

        /// <summary>
        /// Toggles the settings panel. Opening widens the form by 100 × 4 = 400 pixels and closing
        /// narrows it by 50 × 8 = 400, so the width returns to where it started. The analyze panel
        /// uses the same 400, and only one panel is open at a time.
        /// </summary>
        private void cmdConfigure_Click(object sender, EventArgs e)
        {
            // Before going into the config menu, we have to ensure that the user isn't
            // in the middle of other programs or data.
            if (capturing == true)
            {
                MessageBox.Show("You are currently capturing your computer's traffic.  Please complete this session before attempting to analyze processes.", "Home Again");
            }
            else if (analyzing == true)
            {
                MessageBox.Show("Before configuring your settings, please finish selecting processes you wish to designate as either \"alert\" or \"ignore\" and save your decision by clicking Save.", "Home Again");
            }
            // If "configuring" is true, then the panel is open.  The first half of this
            // does the animation for closing the panel.
            else if (configuring == true)
            {
                configuring = false;

                // The panel controls are disposed before the form shrinks back.
                disposeConfigControls();

                for (int i = 0; i < 50; i++)
                {
                    this.Width -= 8;
                }

                cmdConfigure.Text = "Settings >>";
            }
            // If there are no conflicting functions, we can open our program (in our case, first
            // the backend controls, and then animate the frontend)
            else
            {
                // Open the config panel and switch the value of "configuring" so that we can tell
                // whether or not the user is in the other operations.
                configuring = true;
                for (int i = 0; i < 100; i++)
                {
                    this.Width += 4;
                }

                cmdConfigure.Text = "<< Return";

                // There be design!
                createConfigControls();

                // Make sure we still have a device connected.
                if (devices.Count < 1)
                {
                    System.Windows.Forms.MessageBox.Show("ERR-D01: No network devices were found.  Try restarting the program.", "Device Error!");
                }

                // Enumerate through the list of network devices, creating a comboBox item for each
                // one (this is the drop-down list we get to select our device from.)
                foreach (PcapDevice curdevice in devices) 
                {
                    // cmbDeviceList exists only after createConfigControls above. Items go in the
                    // same order as devices, so a drop-down index is also an index into devices
                    // and into the curdevice setting.
                    cmbDeviceList.Items.Add(curdevice.PcapDescription);
                }
                
                // Since we store the device number in settings as an integer, and the Selected value expects and integer,
                // we just sync the drop-down to the settings value.  Remember that all the drop-downs are empty when
                // we open the program, so this doesn't happen until now.
                if (devices.Count <= homeagain.Properties.Settings.Default.curdevice)
                {
                    // Stop bad bad.
                    System.Windows.Forms.MessageBox.Show("ERR-D05: A network device was removed.  Please reselect your device.", "Device Error!");
                }
                else
                {
                    // Its SelectedIndexChanged handler is already wired, so this also copies the
                    // saved index into devicenum. A saved -1 passes the check above, since Count
                    // is never below 0, and clears the selection.
                    cmbDeviceList.SelectedIndex = homeagain.Properties.Settings.Default.curdevice;
                }

                // Set the automatic synchronization values on the checkboxes
                if (homeagain.Properties.Settings.Default.downloadrules == true)
                {
                    // The checkboxes are new each time the panel opens and start unchecked, so
                    // only the true case needs setting.
                    chkDownload.Checked = true;
                }

                if (homeagain.Properties.Settings.Default.uploadrules == true)
                {
                    chkUpload.Checked = true;
                }

                // Set the text for the username and password.
                txtUsername.Text = homeagain.Properties.Settings.Default.username;
                txtPassword.Text = homeagain.Properties.Settings.Default.password;
            }
        }

        private void cmdExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Toggles the process analysis panel with the same flag checks and the same 400-pixel
        /// width change as the settings panel.
        /// </summary>
        private void analyze_Click(object sender, EventArgs e)
        {
            // Before going into the analysis panel, check to see if we confict
            // with other panels capturing and configuring, or we conflict with
            // the analyzing panel as well (Trying to close the panel)
            if (capturing == true)
            {
                MessageBox.Show("You are currently capturing your computer's traffic.  Please complete this session before attempting to analyze processes.", "Home Again");
            }
            else if (configuring == true)
            {
                MessageBox.Show("Before analyzing, please finish configuring your settings and click the Save button or click Return to abandon changes.", "Home Again");
            }
            // If the analyzing flag = true, that means we are trying to close out this operation, so
            // let's do just that now.
            else if (analyzing == true)
            {
                analyzing = false;

                // Hide the process analyzer panel.
                disposeAnalyzeControls();

                // Close out the panel
                for (int i = 0; i < 50; i++)
                {
                    this.Width -= 8;
                }

                // Ensure that the button reads the opposite of the action it will do.
                cmdAnalyze.Text = "Analyze >>";
            }
            // If there are no conflicting functions, we can open our program (in our case, first
            // the backend controls, and then animate the frontend)
            else
            {
                // Show the process analyzer panel.
                analyzing = true;

                // Open out the panel
                for (int i = 0; i < 100; i++)
                {
                    this.Width += 4;
                }

                // Magic Design.
                createAnalyzeControls();

                // Ensure that the button reads the opposite of the action it will do.
                cmdAnalyze.Text = "<< Return";
            }
        }

        /// <summary>
        /// Builds the process grid each time the panel opens. The grid is bound to
        /// processBindingSource, so a change in the Action column goes straight into
        /// processDataSet.process and is written out by cmdSave_Click.
        /// </summary>
        private void createAnalyzeControls()
        {
            // These are fairly straightforward to understand, its more or less just describing the size of each object and the data that it loads.
            this.dgvAnalyzePanel = new System.Windows.Forms.DataGridView();
            this.process = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.actionbox = new System.Windows.Forms.DataGridViewComboBoxColumn();

            this.SuspendLayout();

            // Define "process" and "action" as the two columns we want in the grid using a DataTable viewer to display.
            this.process.DataPropertyName = "procname";
            this.process.HeaderText = "Process";
            this.process.Name = "process";
            this.process.ReadOnly = true;
            // The list must hold every action value stored in the table, including the "No Action"
            // default the capture handler writes; a combo box column reports a data error for a
            // value not in its items.
            this.actionbox.Items.AddRange(new object[] {
            "No Action",
            "Ignore",
            "Alert"});
            this.actionbox.ReadOnly = false;
            // These property names must match the procname and action columns of the process
            // table.
            this.actionbox.DataPropertyName = "action";
            this.actionbox.HeaderText = "Action";
            this.actionbox.DropDownWidth = 160;
            this.actionbox.Width = 90;
            this.actionbox.MaxDropDownItems = 3;
            this.actionbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            // Define the panel's properties (size, width, its data table, etc.)
            this.dgvAnalyzePanel.AllowUserToAddRows = false;
            this.dgvAnalyzePanel.AllowUserToDeleteRows = false;
            // Without this the grid would add a column for every other table column as well.
            this.dgvAnalyzePanel.AutoGenerateColumns = false;
            this.dgvAnalyzePanel.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvAnalyzePanel.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.process,
            this.actionbox});
            this.dgvAnalyzePanel.DataSource = this.processBindingSource;
            this.dgvAnalyzePanel.Location = new System.Drawing.Point(104, 7);
            this.dgvAnalyzePanel.Name = "dgvAnalyzePanel";
            this.dgvAnalyzePanel.ReadOnly = false;
            this.dgvAnalyzePanel.Size = new System.Drawing.Size(388, 111);
            // define the save button
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdSave.Location = new System.Drawing.Point(412, 137);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(80, 37);
            this.cmdSave.Text = "Save";
            this.cmdSave.UseVisualStyleBackColor = true;
            // Tell the button what to do when it's clicked
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);

            // The Labels and progress bars don't play a part in functionality until later in the
            // save button.  These are just what they look like - a simple thing saying "Uploading"
            // and a progress bar.
            this.lblAction = new System.Windows.Forms.Label();
            this.lblAction.Location = new System.Drawing.Point(124, 137);
            this.lblAction.Text = "Uploading";
            this.lblAction.Visible = true;
            this.lblAction.Width = 80;
            this.lblAction.Height = 30;
            // Maximum is reset to the number of local processes when an upload starts.
            this.pgrServerConn = new System.Windows.Forms.ProgressBar();
            this.pgrServerConn.Location = new System.Drawing.Point(205, 137);
            this.pgrServerConn.Width = 200;
            this.pgrServerConn.Minimum = 0;
            this.pgrServerConn.Maximum = 100;
            this.pgrServerConn.Value = 0;
            this.pgrServerConn.ForeColor = Color.Green;
            // Tell the program to add all the controls to the screen.
            this.Controls.Add(this.dgvAnalyzePanel);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.lblAction);
            this.Controls.Add(this.pgrServerConn);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Disposing a child control also removes it from the form's Controls, so nothing is
        /// removed by hand. The controls are created again on the next open.
        /// </summary>
        private void disposeAnalyzeControls()
        {
            // Delete everything we added in createAnalyzeControls as the analyze panel is closed.
            this.process.Dispose();
            this.dgvAnalyzePanel.Dispose();
            this.cmdSave.Dispose();
            this.lblAction.Dispose();
            this.pgrServerConn.Dispose();
        }

        private void createConfigControls()
        {
            // Initialize our controls.
            this.cmbDeviceList = new ComboBox();
            this.btnSaveConfig = new Button();
            this.btnCancelConfig = new Button();
            this.lblDevice = new Label();
            this.chkUpload = new CheckBox();
            this.chkDownload = new CheckBox();
            this.txtUsername = new TextBox();
            this.txtPassword = new TextBox();
            this.lblUsername = new Label();
            this.lblPassword = new Label();
            this.SuspendLayout();

            // Properties for the device listbox
            this.cmbDeviceList.FormattingEnabled = true;
            this.cmbDeviceList.Location = new System.Drawing.Point(175, 17);
            this.cmbDeviceList.Name = "cmbDeviceList";
            this.cmbDeviceList.Size = new System.Drawing.Size(280, 21);
            this.cmbDeviceList.TabIndex = 0;
            // Wired before cmdConfigure_Click sets SelectedIndex, so that first assignment reaches
            // devicenum too.
            this.cmbDeviceList.SelectedIndexChanged += new EventHandler(cmbDeviceList_SelectedIndexChanged);

            // Let's take care of the save button next
            this.btnSaveConfig.Location = new System.Drawing.Point(299, 152);
            this.btnSaveConfig.Name = "btnSave";
            this.btnSaveConfig.Size = new System.Drawing.Size(75, 23);
            this.btnSaveConfig.TabIndex = 1;
            this.btnSaveConfig.Text = "Save";
            this.btnSaveConfig.UseVisualStyleBackColor = true;
            this.btnSaveConfig.Click += new EventHandler(btnSaveConfig_Click);

            // cancel button, not a very good name, since cancel really just means there's
            // no changes, so it really just lets us close the box, but reads better
            this.btnCancelConfig.Location = new System.Drawing.Point(380, 152);
            this.btnCancelConfig.Name = "btnCancel";
            this.btnCancelConfig.Size = new System.Drawing.Size(75, 23);
            this.btnCancelConfig.TabIndex = 2;
            this.btnCancelConfig.Text = "Cancel";
            this.btnCancelConfig.UseVisualStyleBackColor = true;
            this.btnCancelConfig.Click += new EventHandler(btnCancelConfig_Click);

            // Label for choosing the device.
            this.lblDevice.AutoSize = true;
            this.lblDevice.Location = new System.Drawing.Point(112, 12);
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.Size = new System.Drawing.Size(57, 26);
            this.lblDevice.TabIndex = 3;
            this.lblDevice.Text = "Monitored \r\nDevice:";

            // Automatic Upload Checkbook
            this.chkUpload.AutoSize = true;
            this.chkUpload.Location = new System.Drawing.Point(175, 106);
            this.chkUpload.Name = "chkUpload";
            this.chkUpload.Size = new System.Drawing.Size(215, 17);
            this.chkUpload.TabIndex = 4;
            this.chkUpload.Text = "Automatically Upload Rulesets to Server";
            this.chkUpload.UseVisualStyleBackColor = true;

            // Automatic Download Checkbook
            this.chkDownload.AutoSize = true;
            this.chkDownload.Location = new System.Drawing.Point(175, 129);
            this.chkDownload.Name = "chkDownload";
            this.chkDownload.Size = new System.Drawing.Size(240, 17);
            this.chkDownload.TabIndex = 5;
            this.chkDownload.Text = "Automatically Download Rulesets from Server";
            this.chkDownload.UseVisualStyleBackColor = true;

            // Username Textbox
            this.txtUsername.Location = new System.Drawing.Point(175, 45);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(100, 20);
            this.txtUsername.TabIndex = 6;

            // Password Textbox
            this.txtPassword.Location = new System.Drawing.Point(175, 72);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(100, 20);
            this.txtPassword.TabIndex = 7;
            // The saved password is loaded into this box, so it is shown masked.
            this.txtPassword.UseSystemPasswordChar = true;

            // Username label
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(112, 45);
            this.lblUsername.Name = "label1";
            this.lblUsername.Size = new System.Drawing.Size(58, 13);
            this.lblUsername.TabIndex = 8;
            this.lblUsername.Text = "Username:";

            // Password Label
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(112, 72);
            this.lblPassword.Name = "label2";
            this.lblPassword.Size = new System.Drawing.Size(56, 13);
            this.lblPassword.TabIndex = 9;
            this.lblPassword.Text = "Password:";

            // Tell the program to add all the controls to the screen.
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.chkDownload);
            this.Controls.Add(this.chkUpload);
            this.Controls.Add(this.lblDevice);
            this.Controls.Add(this.btnCancelConfig);
            this.Controls.Add(this.btnSaveConfig);
            this.Controls.Add(this.cmbDeviceList);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void disposeConfigControls()
        {
            // Delete everything we added in createConfigControls as the config panel is closed.
            this.lblPassword.Dispose();
            this.lblUsername.Dispose();
            this.txtPassword.Dispose();
            this.txtUsername.Dispose();
            this.chkDownload.Dispose();
            this.chkUpload.Dispose();
            this.lblDevice.Dispose();
            this.btnCancelConfig.Dispose();
            this.btnSaveConfig.Dispose();
            this.cmbDeviceList.Dispose();
        }

        /// <summary>
        /// Writes the panel's values to the settings file. The new device is only used at the next
        /// capture start, when cmdCapture_Click reads curdevice. The panel stays open; closing it
        /// without Save leaves the settings as they were.
        /// </summary>
        private void btnSaveConfig_Click(object sender, EventArgs e)
        {
            // We'll just save the device number in the settings object until the next time
            // the user wants to start capturing.  We don't want it to try and
            // change the device while the program is running.
            homeagain.Properties.Settings.Default.curdevice = devicenum;

            // These are the default settings initially, but since we want to be able to choose "stay with current
            // settings" when we cancel, we just need the default to be that.  It's easier.
            if (chkDownload.Checked == true)
            {
                homeagain.Properties.Settings.Default.downloadrules = true;
            }
            else
            {
                homeagain.Properties.Settings.Default.downloadrules = false;
            }

            if (chkUpload.Checked == true)
            {
                homeagain.Properties.Settings.Default.uploadrules = true;
            }
            else
            {
                homeagain.Properties.Settings.Default.uploadrules = false;
            }

            // We can just save the values of the username and password from 
            // text fields to the settings objects.
            homeagain.Properties.Settings.Default.username = txtUsername.Text;
            homeagain.Properties.Settings.Default.password = txtPassword.Text;

            // Save all the changes we just made to the settings object.
            homeagain.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, and that value reaches curdevice on Save.
        /// </summary>
        private void cmbDeviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Change the device number based on the drop down box.
            devicenum = cmbDeviceList.SelectedIndex;
        }

        /// <summary>
        /// Nothing happens here; settings change only through Save, and the panel closes through
        /// the Return button.
        /// </summary>
        private void btnCancelConfig_Click(object sender, EventArgs e)
        {
            // It doesn't really do a cancel function...it just sees this as one of the hits
            // when the program is trying to close the config panel.  Cancelling is really just
            // not updating the settings variables.
        }

        /// <summary>
        /// Wired to the form's Load event. Only the process table is filled, so the packet table
        /// starts empty and holds just this session's packets.
        /// </summary>
        private void main_Load_1(object sender, EventArgs e)
        {
            // Load the process data into our data grid object for when the Analyze panel opens.
            processTableAdapter.Fill(this.processDataSet.process);

        }

        /// <summary>
        /// Saves the Action choices locally and, when uploadrules is set, copies every local
        /// process and its action to the server under the saved account. The local save at the end
        /// runs either way.
        /// </summary>
        private void cmdSave_Click(object sender, EventArgs e)
        {
            // This is what happens when your click the Save button on
            // analyze process.
            //
            // The rules are uploaded to the server only if the uploadrules
            // setting is set.

            if (homeagain.Properties.Settings.Default.uploadrules == true)
            {
                // Upload Action - just updates the process database to reflect
                // the local version of the database
                processBindingSource.EndEdit();
                // The upload below reads processes from the .sdf, not from the data set, so
                // pending grid edits must be written first.
                processTableAdapter.Update(this.processDataSet.process);
                this.processDataSet.process.AcceptChanges();

                // Find the username and password in the server's database,
                // and if it can't find it, throw an error message to the user.

                // The values used here are the ones saved to our settings object.
                using (SqlConnection conn = new SqlConnection(homeagain.Properties.Settings.Default.remoteserverConnectionString))
                {
                    // The credentials go in as parameters and are compared with the server's
                    // stored values as they are.
                    query = "SELECT userid FROM [user] WHERE (username = @username) AND (password = @password)";
                    SqlCommand queryobj = new SqlCommand(query, conn);
                    queryobj.Parameters.AddWithValue("@username", homeagain.Properties.Settings.Default.username);
                    queryobj.Parameters.AddWithValue("@password", homeagain.Properties.Settings.Default.password);
                    conn.Open();
                    SqlDataReader dr = queryobj.ExecuteReader();
                    if (dr.HasRows == true)
                    {
                        // If more than one user row matches, the last one read gives userid.
                        while (dr.Read())
                        {
                            userid = dr[0];
                        }

                        // The same connection runs more readers below, and a SqlConnection allows
                        // only one open reader at a time, so each reader is closed before the next
                        // command runs.
                        dr.Close();

                        using (SqlCeConnection localconn = new SqlCeConnection(homeagain.Properties.Settings.Default.homeagainConnectionString))
                        {
                            // The count sizes the progress bar: 12 processes give Maximum 12, and
                            // the bar reaches it on the twelfth row.
                            query = "SELECT count(*) FROM process;";
                            proccount = 0;

                            SqlCeCommand locquery = new SqlCeCommand(query, localconn);
                            localconn.Open();
                            SqlCeDataReader localdr = locquery.ExecuteReader();


                            while (localdr.Read())
                            {
                                proccount = (int)localdr[0];
                            }

                            // Closed before locquery runs its second query.
                            localdr.Dispose();

                            pgrServerConn.Maximum = proccount;

                            // insert process procnames and actions into userdatabase
                            query = "SELECT procname, action FROM process;";
                            locquery.CommandText = query;
                            localdr = locquery.ExecuteReader();
                            int procnum = 0;

                            pgrServerConn.Maximum = proccount;

                            while (localdr.Read())
                            {

                                // Matches the bridge by username rather than by the userid found
                                // above.
                                query = "SELECT COUNT(*) FROM  user_proc_bridge INNER JOIN [proc] ON user_proc_bridge.procid = [proc].procid INNER JOIN [user] ON user_proc_bridge.userid = [user].userid WHERE ([proc].procname = @procname) AND ([user].username = @username)";
                                result = 0;

                                // Run the query and get the result
                                queryobj.CommandText = query;
                                // Each query clears and adds only the parameters it needs.
                                queryobj.Parameters.Clear();
                                queryobj.Parameters.AddWithValue("@procname", localdr[0].ToString());
                                queryobj.Parameters.AddWithValue("@username", homeagain.Properties.Settings.Default.username);
                                // The connection is closed at the end of every row, so from the
                                // second row on it is opened again here.
                                if (conn.State == System.Data.ConnectionState.Closed)
                                {
                                    conn.Open();
                                }
                                dr = queryobj.ExecuteReader();

                                while (dr.Read())
                                {
                                    result = (int)dr[0];
                                }

                                // If the name is not on the server yet, no row is read and
                                // procremoteid keeps the previous row's value; the insert branch
                                // below then sets it from the new row.
                                query = "SELECT procid FROM [proc] WHERE (procname = @procname)";
                                queryobj.CommandText = query;
                                queryobj.Parameters.Clear();
                                queryobj.Parameters.AddWithValue("@procname", localdr[0].ToString());
                                dr.Close();
                                dr = queryobj.ExecuteReader();

                                while (dr.Read())
                                {
                                    procremoteid = dr[0];
                                }
                                dr.Close();

                                // No bridge row for this user and process yet: create the process
                                // on the server if needed, then insert the bridge row. result is
                                // reused for the name count next.
                                if (result == 0)
                                {
                                    // check to see if theres procname there alrdy
                                    query = "SELECT count(*) FROM [proc] WHERE (procname = @procname)";
                                    // The @procname parameter added for the previous query is
                                    // still on the command and is reused here and by the two
                                    // statements after it.
                                    queryobj.CommandText = query;
                                    dr = queryobj.ExecuteReader();
                                    while (dr.Read())
                                    {
                                        result = (int)dr[0];
                                    }
                                    dr.Close();
                                    if (result == 0)
                                    {
                                        // Positional insert; relies on the [proc] column order
                                        // with the name first.
                                        query = "INSERT INTO [proc] VALUES (@procname,'No description.')";
                                        queryobj.CommandText = query;
                                        queryobj.ExecuteNonQuery();

                                        // Look up the id the new process was given.
                                        query = "SELECT procid FROM [proc] WHERE (procname = @procname)";
                                        queryobj.CommandText = query;
                                        procremoteid = queryobj.ExecuteScalar();
                                    }
                                    // Column order of the bridge table: user, process, action.
                                    // Parameters are cleared because @procname is not part of this
                                    // statement.
                                    query = "INSERT INTO [user_proc_bridge] VALUES (@userid, @procid, @action)";
                                    queryobj.CommandText = query;
                                    queryobj.Parameters.Clear();
                                    queryobj.Parameters.AddWithValue("@userid", userid);
                                    queryobj.Parameters.AddWithValue("@procid", procremoteid);
                                    queryobj.Parameters.AddWithValue("@action", localdr[1].ToString());
                                    queryobj.ExecuteNonQuery();
                                }
                                else
                                {
                                    // The bridge row already exists, so only its action changes.
                                    query = "UPDATE [user_proc_bridge] SET action = @action WHERE (userid = @userid) AND (procid = @procid)";
                                    queryobj.CommandText = query;
                                    queryobj.Parameters.Clear();
                                    queryobj.Parameters.AddWithValue("@action", localdr[1].ToString());
                                    queryobj.Parameters.AddWithValue("@userid", userid);
                                    queryobj.Parameters.AddWithValue("@procid", procremoteid);
                                    queryobj.ExecuteNonQuery();
                                }
                                // so we can close it when done
                                conn.Close();

                                dr.Dispose();
                                queryobj.Dispose();

                                // procnum counts rows done; with the process count unchanged it
                                // ends equal to Maximum.
                                pgrServerConn.Value = ++procnum;
                            };
                        }
                    } 
                    else 
                    {
                        // Nothing is uploaded, but the local save below still runs.
                        dr.Dispose();
                        MessageBox.Show("The username or password you have provided is not valid.  Please check your settings.", "Home Again");
                    }
                }
            }

            // Save the changes that the save button created.
            processBindingSource.EndEdit();
            processTableAdapter.Update(this.processDataSet.process);
            this.processDataSet.process.AcceptChanges();
        }

        /// <summary>
        /// Starting a capture minimizes and hides the window; this brings it back. A window manager
        /// may refuse to minimize a window without a control box (IceWM does), so a hidden window
        /// is restored too.
        /// </summary>
        private void icoHomeagain_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // if the program is minimized, open it back up when the user
            // double clicks the tray icon.
            if (FormWindowState.Minimized == this.WindowState || !this.Visible)
            {
                this.Show();
                this.WindowState = FormWindowState.Normal;
            }
        }
    }
}
