using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace homeagain.Tests
{
    /// <summary>
    /// Drives the forms as a user would: on a thread of their own, through their own controls and
    /// handlers, with every message box closed and its text kept.
    /// </summary>
    static class Forms
    {
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Runs the test on a new thread with a fresh copy of the built local database.
        /// </summary>
        public static void Run(Action test)
        {
            string folder = Path.Combine(Path.GetTempPath(), "homeagain-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Forms).Assembly.Location), "homeagain.sdf"), Path.Combine(folder, "homeagain.sdf"));
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            Messages.Clear();
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
                closer.Tick += (s, e) => CloseMessageBoxes();
                closer.Start();
                try { test(); }
                catch (Exception ex) { failure = ex; }
                closer.Dispose();
                foreach (Form form in ToList(Application.OpenForms))
                {
                    form.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Directory.Delete(folder, true);
            if (failure != null)
            {
                throw new Exception(failure.Message, failure);
            }
        }

        /// <summary>
        /// Starts homeagain.exe as a user does, with homeagain.exe.config, in an application
        /// domain of its own; once its window is idle the test runs on it, then the window closes
        /// and Main returns. The test finds the user name in the domain's data.
        /// </summary>
        public static void RunHomeAgain(CrossAppDomainDelegate test, string user)
        {
            string folder = Path.GetDirectoryName(typeof(Forms).Assembly.Location);
            AppDomain domain = AppDomain.CreateDomain("homeagain.exe", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = Path.Combine(folder, "homeagain.exe.config") });
            domain.SetData("test", test);
            domain.SetData("failure", "homeagain.exe ended before its window was idle");
            domain.SetData("user", user);
            Thread thread = new Thread(() =>
            {
                domain.DoCallBack(WhenIdle);
                domain.ExecuteAssembly(Path.Combine(folder, "homeagain.exe"));
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            string failure = (string)domain.GetData("failure");
            AppDomain.Unload(domain);
            Assert.True(failure == null, failure);
        }

        private static void WhenIdle()
        {
            Application.Idle += Idle;
        }

        private static void Idle(object sender, EventArgs e)
        {
            Application.Idle -= Idle;
            AppDomain.CurrentDomain.SetData("failure", null);
            try { ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("test"))(); }
            catch (Exception ex) { AppDomain.CurrentDomain.SetData("failure", ex.ToString()); }
            Application.OpenForms[0].Close();
        }

        private static List<Form> ToList(FormCollection forms)
        {
            List<Form> list = new List<Form>();
            foreach (Form form in forms) list.Add(form);
            return list;
        }

        private static void CloseMessageBoxes()
        {
            foreach (Form form in ToList(Application.OpenForms))
            {
                if (form.GetType().Name == "MessageBoxForm")
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Messages.Add(text != null ? (string)text.GetValue(form) : form.Text);
                    form.Close();
                }
            }
        }

        public static T Get<T>(object form, string field)
        {
            return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Click(object form, string button)
        {
            Get<Button>(form, button).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Waits, pumping messages, until the condition holds or five seconds pass. A condition
        /// that reads a table while the capture thread adds to it may throw; it is asked again.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!Holds(condition))
            {
                if (DateTime.Now >= end) return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }

        private static bool Holds(Func<bool> condition)
        {
            try { return condition(); }
            catch (InvalidOperationException) { return false; }
        }

        /// <summary>
        /// The index of the loopback adapter in the capture library's device list.
        /// </summary>
        public static int Loopback()
        {
            Tamir.IPLib.PcapDeviceList devices = Tamir.IPLib.SharpPcap.GetAllDevices();
            for (int i = 0; i < devices.Count; i++)
            {
                if (devices[i].PcapIpAddress == "127.0.0.1") return i;
            }
            throw new InvalidOperationException("no loopback adapter");
        }

        /// <summary>
        /// Opens a TCP connection on 127.0.0.1 and sends over it both ways; the connection stays
        /// open until the returned client and server are disposed.
        /// </summary>
        public static TcpClient[] Traffic()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpClient client = new TcpClient();
            client.Connect((IPEndPoint)listener.LocalEndpoint);
            TcpClient server = listener.AcceptTcpClient();
            listener.Stop();
            client.GetStream().Write(new byte[100], 0, 100);
            server.GetStream().Read(new byte[100], 0, 100);
            server.GetStream().Write(new byte[10], 0, 10);
            client.GetStream().Read(new byte[10], 0, 10);
            return new[] { client, server };
        }

        public static object Scalar(string file, string sql)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + file))
            {
                conn.Open();
                return new SqliteCommand(sql, conn).ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs SQL on the test's local database.
        /// </summary>
        public static object Local(string sql)
        {
            return Scalar(Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), "homeagain.sdf"), sql);
        }
    }
}
