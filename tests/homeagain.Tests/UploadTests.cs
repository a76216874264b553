/*
 * WithServer starts the rules server with mono, on the port parsed from the remote connection
 * string. It waits until the server accepts TCP connections, then adds the account to the server's
 * SQLite data file and sets the upload settings. Inside Forms.Run it seeds two local process rules
 * and presses Analyze, then Save, before handing the form and the data file to the test. The
 * server is killed, connection pools are cleared and uploading is switched off again whether or
 * not the test passes.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using homeagain.Properties;
using Xunit;

namespace homeagain.Tests
{
    /// <summary>
    /// Analyze >> Save with "upload rules" set, against the stand-in rules server started on the
    /// port that remoteserverConnectionString names, with the account alice / secret.
    /// </summary>
    public class UploadTests
    {
        private static void WithServer(string password, Action<main, string> test)
        {
            string data = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N") + ".db");
            // The data source has the form host,port, so "host,1433" yields "1433"; a data source
            // without a comma makes the index throw.
            string port = new SqlConnectionStringBuilder(Settings.Default.remoteserverConnectionString).DataSource.Split(',')[1];
            Process server = Process.Start(new ProcessStartInfo("mono", "RulesServer.exe " + port + " " + data)
            {
                WorkingDirectory = Path.GetDirectoryName(typeof(UploadTests).Assembly.Location),
                UseShellExecute = false
            });
            try
            {
                // The server may still be starting, so a connection is tried again until one
                // succeeds or WaitFor's five seconds pass.
                Assert.True(Forms.WaitFor(() =>
                {
                    try { new TcpClient("127.0.0.1", int.Parse(port)).Close(); return true; }
                    catch (SocketException) { return false; }
                }));
                Forms.Scalar(data, "INSERT INTO [user] (username, password) VALUES ('alice', 'secret')");
                Settings.Default.uploadrules = true;
                Settings.Default.username = "alice";
                // The password is the only setting that differs between tests, so one test can log
                // in and the other is refused.
                Settings.Default.password = password;
                Forms.Run(() =>
                {
                    Forms.Local("INSERT INTO process VALUES ('editor', 'Alert')");
                    Forms.Local("INSERT INTO process VALUES ('browser', 'Ignore')");
                    main form = new main();
                    form.Show();
                    Forms.Click(form, "cmdAnalyze");
                    Forms.Click(form, "cmdSave");
                    test(form, data);
                });
            }
            finally
            {
                server.Kill();
                // Clearing the pools drops pooled connections to the killed server, so the next
                // test's server is not met with them.
                SqlConnection.ClearAllPools();
                // Switching uploading off stops later tests' Save from reaching for a server that
                // is gone.
                Settings.Default.uploadrules = false;
            }
        }

        [Fact]
        public void SaveUploadsEachProcessRuleAndUpdatesItOnTheNextSave()
        {
            WithServer("secret", (form, data) =>
            {
                // The Save inside WithServer has already uploaded one rule per seeded process.
                Assert.Equal(2L, Forms.Scalar(data, "SELECT COUNT(*) FROM [proc] WHERE procname IN ('editor', 'browser')"));
                Assert.Equal("Alert", Forms.Scalar(data, "SELECT action FROM user_proc_bridge b JOIN [proc] p ON p.procid = b.procid WHERE procname = 'editor' AND userid = 1"));
                Assert.Equal("Ignore", Forms.Scalar(data, "SELECT action FROM user_proc_bridge b JOIN [proc] p ON p.procid = b.procid WHERE procname = 'browser'"));

                DataGridView grid = Forms.Get<DataGridView>(form, "dgvAnalyzePanel");
                foreach (DataGridViewRow row in grid.Rows)
                {
                    if (row.Cells[0].Value.Equals("editor")) row.Cells[1].Value = "No Action";
                }
                Forms.Click(form, "cmdSave");
                // Still two bridge rows after the second Save means the editor rule was updated in
                // place, not added again.
                Assert.Equal(2L, Forms.Scalar(data, "SELECT COUNT(*) FROM user_proc_bridge"));
                Assert.Equal("No Action", Forms.Scalar(data, "SELECT action FROM user_proc_bridge b JOIN [proc] p ON p.procid = b.procid WHERE procname = 'editor'"));
                Assert.Empty(Forms.Messages);
            });
        }

        [Fact]
        public void AWrongAccountIsToldAndTheLocalSaveStillHappens()
        {
            WithServer("wrong", (form, data) =>
            {
                DataGridView grid = Forms.Get<DataGridView>(form, "dgvAnalyzePanel");
                grid.Rows[0].Cells[1].Value = "No Action";
                Forms.Click(form, "cmdSave");
                // The Save inside WithServer was already refused once, so the second refusal is
                // the second message.
                Assert.True(Forms.WaitFor(() => Forms.Messages.Count == 2));
                Assert.StartsWith("The username or password you have provided is not valid.", Forms.Messages[1]);
                // Row 0 is set to No Action; neither seeded rule had that action, so exactly one
                // local row shows the local save went through despite the refusal.
                Assert.Equal(1L, Forms.Local("SELECT COUNT(*) FROM process WHERE action = 'No Action'"));
                // No bridge rows means neither Save uploaded anything.
                Assert.Equal(0L, Forms.Scalar(data, "SELECT COUNT(*) FROM user_proc_bridge"));
            });
        }
    }
}
