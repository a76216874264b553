// Stand-in for IpHlpApidotnet, a wrapper of the Windows IP helper API that no registry serves:
// only the members this project calls. It reads this machine's TCP table from /proc/net/tcp and
// /proc/net/tcp6 and finds each socket's owner through the socket inodes under /proc/<pid>/fd.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;

namespace IpHlpApidotnet
{
    public class TCPUDPConnection
    {
        public IPEndPoint Local { get; internal set; }
        public string ProcessName { get; internal set; }
    }

    public class TCPUDPConnections
    {
        private List<TCPUDPConnection> connections = new List<TCPUDPConnection>();

        public int Count
        {
            get { return connections.Count; }
        }

        public TCPUDPConnection this[int index]
        {
            get { return connections[index]; }
        }

        /// <summary>
        /// Reads the TCP table anew, in the order the kernel lists it: the sockets a process holds.
        /// </summary>
        public void GetTcpConnections()
        {
            Dictionary<string, string> owners = SocketOwners();
            List<TCPUDPConnection> list = new List<TCPUDPConnection>();
            foreach (string table in new[] { "/proc/net/tcp", "/proc/net/tcp6" })
            {
                if (!File.Exists(table))
                {
                    continue;
                }
                string[] lines = File.ReadAllLines(table);
                // The first line holds the column names; columns: sl, local, remote, state, ..., inode (10th).
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] fields = lines[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length < 10)
                    {
                        continue;
                    }
                    string owner;
                    // A socket that no process holds any more (closing, or in TIME_WAIT) has no name to give.
                    if (!owners.TryGetValue(fields[9], out owner))
                    {
                        continue;
                    }
                    list.Add(new TCPUDPConnection { Local = ParseEndPoint(fields[1]), ProcessName = owner });
                }
            }
            connections = list;
        }

        /// <summary>
        /// "0100007F:1F90": the address in the kernel's byte order as hex, then the port as hex.
        /// </summary>
        private static IPEndPoint ParseEndPoint(string text)
        {
            string[] parts = text.Split(':');
            byte[] address = new byte[parts[0].Length / 2];
            for (int word = 0; word < address.Length; word += 4)
            {
                // Each 32-bit word is printed as a number in host (little-endian) order.
                for (int b = 0; b < 4; b++)
                {
                    address[word + b] = byte.Parse(parts[0].Substring((word + 3 - b) * 2, 2), NumberStyles.HexNumber);
                }
            }
            return new IPEndPoint(new IPAddress(address), int.Parse(parts[1], NumberStyles.HexNumber));
        }

        /// <summary>
        /// Socket inode to the name of the process holding it, from the "socket:[inode]" links
        /// under /proc/&lt;pid&gt;/fd.
        /// </summary>
        private static Dictionary<string, string> SocketOwners()
        {
            Dictionary<string, string> owners = new Dictionary<string, string>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                {
                    continue;
                }
                try
                {
                    string name = null;
                    foreach (string fd in Directory.GetFiles(dir + "/fd"))
                    {
                        string target = ReadLink(fd);
                        if (target != null && target.StartsWith("socket:["))
                        {
                            if (name == null)
                            {
                                name = Process.GetProcessById(pid).ProcessName;
                            }
                            owners[target.Substring(8, target.Length - 9)] = name;
                        }
                    }
                }
                catch (Exception)
                {
                    // The process ended or its descriptors are not ours to read.
                }
            }
            return owners;
        }

        [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
        private static extern long readlink(string path, byte[] buffer, long size);

        private static string ReadLink(string path)
        {
            byte[] buffer = new byte[256];
            long length = readlink(path, buffer, buffer.Length);
            return length < 0 ? null : System.Text.Encoding.ASCII.GetString(buffer, 0, (int)length);
        }
    }
}
