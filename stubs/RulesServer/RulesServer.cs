// Stand-in for the remote rules SQL server, which can't be had here: a small server that speaks
// enough of the TDS protocol on loopback for System.Data.SqlClient (PRELOGIN without encryption,
// LOGIN7 accepting any login, SQL_BATCH and sp_executesql RPCs) and runs the statements it
// receives for real on a SQLite data file, made from rules.sql when it is new.
// Start: mono RulesServer.exe PORT DATAFILE
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace RulesServer
{
    static class Program
    {
        // Latin1_General_CI_AS: LCID 0x0409, flags, version, sort id.
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static string connectionString;

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            bool isNew = !File.Exists(args[1]);
            connectionString = "Data Source=" + args[1];
            if (isNew)
            {
                using (SqliteConnection conn = new SqliteConnection(connectionString))
                {
                    conn.Open();
                    new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rules.sql")), conn).ExecuteNonQuery();
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            int packetSize = 4096;
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        int type;
                        byte[] message = ReadMessage(stream, out type);
                        if (message == null)
                        {
                            return;
                        }
                        byte[] reply;
                        switch (type)
                        {
                            case 0x12: reply = PreLogin(); break;
                            case 0x10:
                                packetSize = BitConverter.ToInt32(message, 8);
                                reply = Login();
                                break;
                            case 0x01: reply = Batch(message); break;
                            case 0x03: reply = Rpc(message); break;
                            default: reply = Done(0xFD, 0x20, 0, 0); break;
                        }
                        Send(stream, reply, packetSize);
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        /// <summary>
        /// A message is the payloads of packets up to the one whose status has bit 0x01.
        /// </summary>
        static byte[] ReadMessage(Stream stream, out int type)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExactly(stream, 8);
                if (header == null)
                {
                    return null;
                }
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] payload = ReadExactly(stream, length - 8);
                message.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n == 0)
                {
                    return null;
                }
                done += n;
            }
            return buffer;
        }

        static void Send(Stream stream, byte[] reply, int packetSize)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int chunk = Math.Min(packetSize - 8, reply.Length - offset);
                bool last = offset + chunk == reply.Length;
                byte[] packet = new byte[chunk + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Buffer.BlockCopy(reply, offset, packet, 8, chunk);
                stream.Write(packet, 0, packet.Length);
                offset += chunk;
            }
            while (offset < reply.Length);
        }

        /// <summary>
        /// VERSION, ENCRYPTION (0x02: not supported, so no TLS) and the end of the options.
        /// </summary>
        static byte[] PreLogin()
        {
            return new byte[] { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 0x0F, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02 };
        }

        /// <summary>
        /// Any login is taken: ENVCHANGE of the collation, LOGINACK for TDS 7.4, DONE.
        /// </summary>
        static byte[] Login()
        {
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + Collation.Length + 1));
            w.Write((byte)7);
            w.Write((byte)Collation.Length);
            w.Write(Collation);
            w.Write((byte)0);
            byte[] name = Encoding.Unicode.GetBytes("RulesServer");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + name.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write((byte)(name.Length / 2));
            w.Write(name);
            w.Write(new byte[] { 1, 0, 0, 0 });
            w.Write(Done(0xFD, 0, 0, 0));
            return s.ToArray();
        }

        static byte[] Done(byte token, ushort status, ushort command, long count)
        {
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
            return s.ToArray();
        }

        static int SkipAllHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        static byte[] Batch(byte[] message)
        {
            int start = SkipAllHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            return Execute(sql, new List<SqliteParameter>(), false);
        }

        /// <summary>
        /// sp_executesql: @stmt, @params (both unnamed), then the named values.
        /// </summary>
        static byte[] Rpc(byte[] message)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            r.BaseStream.Position = SkipAllHeaders(message);
            if (r.ReadUInt16() != 0xFFFF)
            {
                // SQL Server runs any procedure named in an RPC; here any call not made by
                // procedure id throws IOException, which Serve catches as it does a lost client,
                // so the connection closes with no reply. The id that follows is read but not
                // checked.
                throw new IOException("only sp_executesql is served");
            }
            r.ReadUInt16();
            r.ReadUInt16();
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            string sql = null;
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadByte();
                object value = ReadValue(r);
                if (sql == null)
                {
                    sql = (string)value;
                }
                else if (name.Length > 0)
                {
                    parameters.Add(new SqliteParameter(name, value));
                }
            }
            return Execute(sql, parameters, true);
        }

        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                    r.ReadByte();
                    int length = r.ReadByte();
                    if (length == 0) return DBNull.Value;
                    return length == 8 ? r.ReadInt64() : length == 4 ? r.ReadInt32() : length == 2 ? r.ReadInt16() : (long)r.ReadByte();
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                    r.ReadUInt16();
                    r.ReadBytes(5);
                    ushort bytes = r.ReadUInt16();
                    if (bytes == 0xFFFF) return DBNull.Value;
                    return Encoding.Unicode.GetString(r.ReadBytes(bytes));
                default:
                    // SQL Server accepts parameters of many TDS types such as datetime or bit;
                    // here any type other than INTN, NVARCHAR or NCHAR throws IOException, and the
                    // connection closes without an error reply.
                    throw new IOException("parameter type 0x" + type.ToString("X2") + " is not served");
            }
        }

        /// <summary>
        /// Runs the statement on SQLite. A positional INSERT gets the column list without the
        /// INTEGER PRIMARY KEY, as SQL Server leaves out identity columns.
        /// </summary>
        static byte[] Execute(string sql, List<SqliteParameter> parameters, bool rpc)
        {
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            try
            {
                using (SqliteConnection conn = new SqliteConnection(connectionString))
                {
                    conn.Open();
                    Match insert = Regex.Match(sql, @"^\s*INSERT\s+INTO\s+(\[?\w+\]?)\s+VALUES", RegexOptions.IgnoreCase);
                    if (insert.Success)
                    {
                        sql = sql.Substring(0, insert.Groups[1].Index + insert.Groups[1].Length) + " (" + NonIdentityColumns(conn, insert.Groups[1].Value) + ")" + sql.Substring(insert.Groups[1].Index + insert.Groups[1].Length);
                    }
                    SqliteCommand command = new SqliteCommand(sql, conn);
                    command.Parameters.AddRange(parameters.ToArray());
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        // Inside an RPC a statement ends with DONEINPROC, in a batch with DONE.
                        byte done = rpc ? (byte)0xFF : (byte)0xFD;
                        if (reader.FieldCount > 0)
                        {
                            WriteRows(w, reader, done);
                        }
                        else
                        {
                            w.Write(Done(done, 0x10, 0xC3, reader.RecordsAffected));
                        }
                    }
                }
                if (rpc)
                {
                    w.Write(Done(0xFE, 0, 0, 0));
                }
            }
            catch (SqliteException ex)
            {
                s.SetLength(0);
                byte[] text = Encoding.Unicode.GetBytes(ex.Message);
                byte[] server = Encoding.Unicode.GetBytes("RulesServer");
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
                // SQL Server sends the number, state and severity of the actual error; here every
                // SQLite failure is reported as error 50000, state 1, class 16, with SQLite's
                // message as its text.
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)(text.Length / 2));
                w.Write(text);
                w.Write((byte)(server.Length / 2));
                w.Write(server);
                w.Write((byte)0);
                w.Write(0);
                w.Write(Done(rpc ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0));
            }
            return s.ToArray();
        }

        static string NonIdentityColumns(SqliteConnection conn, string table)
        {
            List<string> columns = new List<string>();
            using (SqliteDataReader info = new SqliteCommand("PRAGMA table_info(" + table + ")", conn).ExecuteReader())
            {
                while (info.Read())
                {
                    bool identity = Convert.ToInt64(info["pk"]) == 1 && string.Equals((string)info["type"], "INTEGER", StringComparison.OrdinalIgnoreCase);
                    if (!identity)
                    {
                        columns.Add((string)info["name"]);
                    }
                }
            }
            return string.Join(", ", columns.ToArray());
        }

        /// <summary>
        /// COLMETADATA (integers as INTN 4, the rest as NVARCHAR), a ROW each, then the done token
        /// with the row count.
        /// </summary>
        static void WriteRows(BinaryWriter w, SqliteDataReader reader, byte done)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                rows.Add(values);
            }
            bool[] integer = new bool[reader.FieldCount];
            w.Write((byte)0x81);
            w.Write((ushort)reader.FieldCount);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                object sample = rows.Count > 0 ? rows[0][i] : null;
                // SQL Server describes each column by its declared type; here the first row's
                // value picks INT or NVARCHAR, and the reader's field type decides only when there
                // is no row or that value is null.
                integer[i] = sample is long || sample is int || (sample == null || sample is DBNull) && (reader.GetFieldType(i) == typeof(long) || reader.GetFieldType(i) == typeof(int));
                w.Write(0);
                w.Write((ushort)0x0001);
                if (integer[i])
                {
                    w.Write(new byte[] { 0x26, 4 });
                }
                else
                {
                    w.Write((byte)0xE7);
                    w.Write((ushort)8000);
                    w.Write(Collation);
                }
                byte[] name = Encoding.Unicode.GetBytes(reader.GetName(i));
                w.Write((byte)(name.Length / 2));
                w.Write(name);
            }
            foreach (object[] values in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < values.Length; i++)
                {
                    bool isNull = values[i] == null || values[i] is DBNull;
                    if (integer[i])
                    {
                        w.Write((byte)(isNull ? 0 : 4));
                        if (!isNull) w.Write(Convert.ToInt32(values[i]));
                    }
                    else if (isNull)
                    {
                        w.Write((ushort)0xFFFF);
                    }
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(values[i]));
                        w.Write((ushort)text.Length);
                        w.Write(text);
                    }
                }
            }
            w.Write(Done(done, 0x10, 0xC1, rows.Count));
        }
    }
}
