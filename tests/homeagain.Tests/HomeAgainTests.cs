using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using homeagain.Properties;
using Xunit;

namespace homeagain.Tests
{
    public class HomeAgainTests
    {
        /// <summary>
        /// Pumping messages once after Show lets whatever the form does on showing run before a
        /// test reads its fields.
        /// </summary>
        private static main Start()
        {
            main form = new main();
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void StartLoadsTheProcessTableFromTheLocalDatabase()
        {
            Forms.Run(() =>
            {
                // The row goes in before the form exists, so the assertion passes only if showing
                // the form reads the process table; the two values are the procname and action
                // read back below.
                Forms.Local("INSERT INTO process VALUES ('editor', 'Alert')");
                main form = Start();
                processDataSet processes = Forms.Get<processDataSet>(form, "processDataSet");
                Assert.Equal("Alert", processes.process.FindByprocname("editor")["action"]);
            });
        }

        [Fact]
        public void QuitClosesHomeAgain()
        {
            Forms.Run(() =>
            {
                main form = Start();
                bool iconDisposed = false;
                // The Disposed handler records whether quitting disposes the tray icon as well as
                // the form.
                Forms.Get<NotifyIcon>(form, "icoHomeagain").Disposed += (sender, e) => iconDisposed = true;
                Forms.Click(form, "cmdExit");
                Assert.True(form.IsDisposed);
                Assert.True(iconDisposed);
            });
        }

        /// <summary>
        /// Settings >> Save in one run of homeagain.exe is what Settings >> shows in the next run.
        /// </summary>
        [Fact]
        public void SettingsSaveIsWhatTheNextStartShows()
        {
            // A user name unique to this run keeps a value saved by an earlier run from making the
            // second check pass by chance.
            string user = "alice" + Guid.NewGuid().ToString("N");
            // Each call returns only after homeagain.exe's window has closed and Main has
            // returned, so the second run can see the first run's values only through what was
            // saved.
            Forms.RunHomeAgain(SaveSettings, user);
            Forms.RunHomeAgain(ShowSettings, user);
        }

        private static void SaveSettings()
        {
            main form = (main)Application.OpenForms[0];
            Forms.Click(form, "cmdConfigure");
            Forms.Get<ComboBox>(form, "cmbDeviceList").SelectedIndex = Forms.Loopback();
            Forms.Get<CheckBox>(form, "chkUpload").Checked = true;
            Forms.Get<CheckBox>(form, "chkDownload").Checked = false;
            Forms.Get<TextBox>(form, "txtUsername").Text = (string)AppDomain.CurrentDomain.GetData("user");
            Forms.Get<TextBox>(form, "txtPassword").Text = "secret";
            Forms.Click(form, "btnSaveConfig");
            Forms.Click(form, "cmdConfigure");
        }

        private static void ShowSettings()
        {
            main form = (main)Application.OpenForms[0];
            Forms.Click(form, "cmdConfigure");
            // Forms.Loopback is asked again in the second run; the index matches only if the
            // device list comes back in the same order in both runs.
            Assert.Equal(Forms.Loopback(), Forms.Get<ComboBox>(form, "cmbDeviceList").SelectedIndex);
            Assert.True(Forms.Get<CheckBox>(form, "chkUpload").Checked);
            Assert.False(Forms.Get<CheckBox>(form, "chkDownload").Checked);
            Assert.Equal(AppDomain.CurrentDomain.GetData("user"), Forms.Get<TextBox>(form, "txtUsername").Text);
            Assert.Equal("secret", Forms.Get<TextBox>(form, "txtPassword").Text);
            // The changed name followed by Cancel must not reach Settings.Default; the name saved
            // by the first run is still expected.
            Forms.Get<TextBox>(form, "txtUsername").Text = "bob";
            Forms.Click(form, "btnCancelConfig");
            Assert.Equal(AppDomain.CurrentDomain.GetData("user"), Settings.Default.username);
        }

        /// <summary>
        /// I'm Away, traffic on 127.0.0.1, the tray icon's double-click, I'm Back.
        /// </summary>
        private static int[] Capture(main form)
        {
            // Setting curdevice directly skips the Configure panel; the value is an index into the
            // capture library's device list, which is what Forms.Loopback returns.
            Settings.Default.curdevice = Forms.Loopback();
            Forms.Click(form, "cmdCapture");
            // If the form stayed visible, capture was refused, and the collected message texts
            // become the failure message.
            Assert.False(form.Visible, string.Join("|", Forms.Messages));
            packetsDataSet packets = Forms.Get<packetsDataSet>(form, "packetsDataSet");
            // The count taken here includes rows from an earlier round in the same run, so the
            // wait below asks for at least four rows added since.
            int before = packets.packetinfo.Rows.Count;
            // A connection closed first leaves its ports in the TCP table with no process holding them.
            foreach (TcpClient end in Forms.Traffic()) end.Close();
            // Index 0 is the client end and index 1 the server end, so ports[1] is the destination
            // of the client's 100 bytes.
            TcpClient[] connection = Forms.Traffic();
            int[] ports = { ((IPEndPoint)connection[0].Client.LocalEndPoint).Port, ((IPEndPoint)connection[1].Client.LocalEndPoint).Port };
            // Up to the packet that carries the client's 100 bytes (166 bytes long on lo).
            Assert.True(Forms.WaitFor(() => packets.packetinfo.Rows.Count >= before + 4 && packets.packetinfo.Select("packetlength = 166 AND destinationport = " + ports[1]).Length > 0), "rows " + packets.packetinfo.Rows.Count);
            Back(form);
            connection[0].Close();
            connection[1].Close();
            Assert.Equal("I'm Away", Forms.Get<Button>(form, "cmdCapture").Text);
            return ports;
        }

        /// <summary>
        /// The tray icon's double-click, then I'm Back.
        /// </summary>
        private static void Back(main form)
        {
            // The tray icon cannot be double-clicked from code, so its private handler is invoked
            // through reflection with a null sender and null event args.
            form.GetType().GetMethod("icoHomeagain_MouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form, new object[] { null, null });
            Assert.True(form.Visible);
            Forms.Click(form, "cmdCapture");
        }

        /// <summary>
        /// Two I'm Away / I'm Back rounds in one run, each with a connection of its own.
        /// </summary>
        [Fact]
        public void AwayAndBackStoresThePacketsAndTheirProcess()
        {
            Forms.Run(() =>
            {
                main form = Start();
                // The traffic comes from the test process itself, so its process name is what the
                // stored rows should carry.
                string me = Process.GetCurrentProcess().ProcessName;
                for (int round = 0; round < 2; round++)
                {
                    int[] ports = Capture(form);
                    // Rows pile up across rounds in one database copy, so round 0 needs at least 4
                    // and round 1 at least 8.
                    Assert.True((long)Forms.Local("SELECT COUNT(*) FROM packetinfo WHERE sourceip = '127.0.0.1' AND destinationip = '127.0.0.1' AND process = '" + me + "'") >= 4 * (round + 1));
                    // 100 bytes from client to server: 14 Ethernet, 20 IP and 32 TCP header bytes on lo.
                    Assert.Equal(1L, Forms.Local("SELECT COUNT(*) FROM packetinfo WHERE packetlength = 166 AND soureport = " + ports[0] + " AND destinationport = " + ports[1]));
                }
                // A process first met during capture is expected to be added to the process table
                // with the action No Action.
                Assert.Equal("No Action", Forms.Local("SELECT action FROM process WHERE procname = '" + me + "'"));
            });
        }

        /// <summary>
        /// The reset of a port that no process holds is recorded as "Unknown", not under the process
        /// of the packet before it; a host name too long for its column is stored cut to 50. The
        /// long name is 127.0.0.2's in /etc/hosts for the test's run.
        /// </summary>
        [Fact]
        public void AwayStoresAnUnheldPortAsUnknownAndALongHostNameCut()
        {
            // The hosts file is read whole here and written back in the finally block, so the
            // added entry goes away even when the test fails.
            string hosts = File.ReadAllText("/etc/hosts");
            // The 60-character name is 10 longer than the 50 characters the stored column is
            // checked to keep.
            File.AppendAllText("/etc/hosts", "\n127.0.0.2 " + new string('h', 60) + "\n");
            try
            {
                Forms.Run(() =>
                {
                    main form = Start();
                    Settings.Default.curdevice = Forms.Loopback();
                    Forms.Click(form, "cmdCapture");
                    TcpClient[] connection = Forms.Traffic();
                    // Starting a listener on port 0 gets a free port; stopping it leaves nothing
                    // on that port, so the connect below is refused and the reset comes from a
                    // port no process holds.
                    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    int closed = ((IPEndPoint)listener.LocalEndpoint).Port;
                    listener.Stop();
                    Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, closed));
                    // The client is bound to loopback and connects to the second loopback address,
                    // so the captured packet's destination host is the long name from the hosts
                    // file.
                    listener = new TcpListener(IPAddress.Parse("127.0.0.2"), 0);
                    listener.Start();
                    TcpClient client = new TcpClient(new IPEndPoint(IPAddress.Loopback, 0));
                    client.Connect((IPEndPoint)listener.LocalEndpoint);
                    packetsDataSet packets = Forms.Get<packetsDataSet>(form, "packetsDataSet");
                    Assert.True(Forms.WaitFor(() => packets.packetinfo.Select("soureport = " + closed).Length > 0 && packets.packetinfo.Select("destinationip = '127.0.0.2'").Length > 0));
                    Back(form);
                    client.Close();
                    listener.Stop();
                    connection[0].Close();
                    connection[1].Close();
                    Assert.Equal("Unknown", Forms.Local("SELECT process FROM packetinfo WHERE soureport = " + closed));
                    Assert.Equal(new string('h', 50), Forms.Local("SELECT destinationhost FROM packetinfo WHERE destinationip = '127.0.0.2'"));
                });
            }
            finally
            {
                File.WriteAllText("/etc/hosts", hosts);
            }
        }

        [Fact]
        public void CaptureKeepsTheActionChosenForAKnownProcess()
        {
            Forms.Run(() =>
            {
                string me = Process.GetCurrentProcess().ProcessName;
                // The action is set before the form starts; after a capture round it must be
                // neither overwritten nor joined by a second row for the same process.
                Forms.Local("INSERT INTO process VALUES ('" + me + "', 'Ignore')");
                main form = Start();
                Capture(form);
                Assert.Equal("Ignore", Forms.Local("SELECT action FROM process WHERE procname = '" + me + "'"));
                Assert.Equal(1L, Forms.Local("SELECT COUNT(*) FROM process WHERE procname = '" + me + "'"));
            });
        }

        [Fact]
        public void AnalyzeSaveKeepsTheChosenActionAcrossARestart()
        {
            Forms.Run(() =>
            {
                // With uploadrules off, Save writes only to the local database and does not try
                // the remote server.
                Settings.Default.uploadrules = false;
                Forms.Local("INSERT INTO process VALUES ('browser', 'No Action')");
                main form = Start();
                Forms.Click(form, "cmdAnalyze");
                DataGridView grid = Forms.Get<DataGridView>(form, "dgvAnalyzePanel");
                // Row 0 is the only process inserted, and cell 1 is the action column.
                grid.Rows[0].Cells[1].Value = "Alert";
                Forms.Click(form, "cmdSave");
                Assert.Equal("Alert", Forms.Local("SELECT action FROM process WHERE procname = 'browser'"));
                form.Close();

                // A new form in the same Forms.Run uses the same database copy, so what it loads
                // is what Save wrote.
                main restarted = Start();
                Assert.Equal("Alert", Forms.Get<processDataSet>(restarted, "processDataSet").process.FindByprocname("browser")["action"]);
            });
        }

        [Fact]
        public void ViewOpensTheTrafficWindowWithTheStoredPackets()
        {
            Forms.Run(() =>
            {
                Forms.Local("INSERT INTO packetinfo VALUES ('2026-01-02 03:04:05', 60, '127.0.0.1', 5000, '127.0.0.1', 80, 'a', 'b', 'curl')");
                main form = Start();
                Forms.Click(form, "cmdView");
                packetsnifferCsharp.form1 view = Forms.Get<packetsnifferCsharp.form1>(form, "frm_showdata");
                Assert.True(view.Visible);
                DataGridView grid = Forms.Get<DataGridView>(view, "dgvPacketTable");
                Assert.Equal(1, grid.Rows.Count);
                // The test expects the grid's fifth cell to show the stored destination port 80.
                Assert.Equal(80, grid.Rows[0].Cells[4].Value);
            });
        }

        [Fact]
        public void CaptureAndPanelsRefuseWhatTheyCannotDo()
        {
            Forms.Run(() =>
            {
                main form = Start();
                // -1 is below any device index and 99 is meant to lie past the end of the list;
                // both presses must be refused without entering capture mode, as the last
                // assertion checks.
                Settings.Default.curdevice = -1;
                Forms.Click(form, "cmdCapture");
                Settings.Default.curdevice = 99;
                Forms.Click(form, "cmdCapture");
                Forms.Click(form, "cmdConfigure");
                Forms.Click(form, "cmdAnalyze");
                Forms.Click(form, "cmdCapture");
                Forms.Click(form, "cmdConfigure");
                Forms.Click(form, "cmdAnalyze");
                Forms.Click(form, "cmdConfigure");
                // Forms.Run's timer closes message boxes every 100 ms, so the count of six is
                // waited for instead of being read at once.
                Assert.True(Forms.WaitFor(() => Forms.Messages.Count == 6));
                Assert.StartsWith("ERR-D04", Forms.Messages[0]);
                Assert.StartsWith("ERR-D02", Forms.Messages[1]);
                Assert.StartsWith("ERR-D05", Forms.Messages[2]);
                Assert.StartsWith("Before analyzing, please finish configuring", Forms.Messages[3]);
                Assert.StartsWith("Before capturing, please finish configuring", Forms.Messages[4]);
                Assert.StartsWith("Before configuring your settings", Forms.Messages[5]);
                Assert.Equal("I'm Away", Forms.Get<Button>(form, "cmdCapture").Text);
            });
        }
    }
}
