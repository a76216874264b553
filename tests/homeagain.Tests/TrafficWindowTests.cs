/*
 * Tests the traffic window on its own. The first test checks its version label and captures on the
 * loopback adapter chosen in its device list, expecting one row per packet until Stop. It then
 * checks that pressing Capture twice does not add each packet twice. The second test checks that
 * Capture is refused when no adapter is chosen.
 */
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Windows.Forms;
using packetsnifferCsharp;
using Xunit;

namespace homeagain.Tests
{
    public class TrafficWindowTests
    {
        [Fact]
        public void CaptureAddsARowPerPacketOfTheChosenAdapterUntilStop()
        {
            Forms.Run(() =>
            {
                form1 window = new form1();
                window.Show();
                Application.DoEvents();
                // Through the capture stub, the version string is SharpPcap's own.
                Assert.StartsWith(Tamir.IPLib.Version.GetVersionString(), Forms.Get<Label>(window, "lblversion").Text);
                Forms.Get<ComboBox>(window, "cmbDeviceList").SelectedIndex = Forms.Loopback();
                Forms.Click(window, "cmdCapture");
                homeagain.packetsDataSet packets = Forms.Get<homeagain.packetsDataSet>(window, "packetsDataSet");
                TcpClient[] connection = Forms.Traffic();
                int port = ((IPEndPoint)connection[1].Client.LocalEndPoint).Port;
                // Steady traffic for three seconds while the shown grid paints the rows as they come.
                for (int i = 0; i < 30; i++)
                {
                    connection[0].GetStream().Write(new byte[10], 0, 10);
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
                Assert.True(window.Visible);
                // Only the 100-byte write from Forms.Traffic gives a 166-byte packet; each 10-byte
                // write in the loop gives 10 + 66 = 76.
                Assert.True(Forms.WaitFor(() => packets.packetinfo.Select("destinationport = " + port + " AND packetlength = 166").Length == 1));
                Forms.Click(window, "cmdStop");
                int rows = packets.packetinfo.Rows.Count;
                connection[0].Close();
                connection[1].Close();
                // Closing the connection after Stop still sends packets on loopback; half a second
                // of pumping with an unchanged count shows capture really stopped.
                Thread.Sleep(500);
                Application.DoEvents();
                Assert.Equal(rows, packets.packetinfo.Rows.Count);
                Assert.Equal("127.0.0.1", packets.packetinfo.Rows[0]["sourceip"]);

                // A second round, with Capture pressed twice, still adds each packet once.
                Forms.Click(window, "cmdCapture");
                // Each open subscribes the arrival handler anew, so a second press that subscribed
                // twice would add each packet twice and fail the single-row check.
                Forms.Click(window, "cmdCapture");
                connection = Forms.Traffic();
                port = ((IPEndPoint)connection[1].Client.LocalEndPoint).Port;
                Assert.True(Forms.WaitFor(() => packets.packetinfo.Select("destinationport = " + port + " AND packetlength = 166").Length > 0));
                // Pumping for another half second gives a duplicate row time to arrive before rows
                // are counted.
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }
                Forms.Click(window, "cmdStop");
                connection[0].Close();
                connection[1].Close();
                Assert.Single(packets.packetinfo.Select("destinationport = " + port + " AND packetlength = 166"));
            });
        }

        [Fact]
        public void CaptureWithoutAChosenAdapterIsRefused()
        {
            Forms.Run(() =>
            {
                form1 window = new form1();
                window.Show();
                Forms.Click(window, "cmdCapture");
                Assert.True(Forms.WaitFor(() => Forms.Messages.Count == 1));
                Assert.StartsWith("ERR-D02", Forms.Messages[0]);
            });
        }
    }
}
