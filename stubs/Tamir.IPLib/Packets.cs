// Stand-in for the packet classes of the old Tamir.IPLib capture library: only the members this
// project calls, decoded by PacketDotNet.
using System;

namespace Tamir.IPLib.Packets
{
    public class PcapHeader
    {
        public DateTime Date { get; internal set; }
        public int PacketLength { get; internal set; }
    }

    public class Packet
    {
        public PcapHeader PcapHeader { get; internal set; }

        /// <summary>
        /// Every captured packet becomes a Packet; a TCP one over IP a TCPPacket.
        /// </summary>
        internal static Packet FromCapture(global::SharpPcap.RawCapture raw)
        {
            PcapHeader header = new PcapHeader { Date = raw.Timeval.Date.ToLocalTime(), PacketLength = raw.PacketLength };
            PacketDotNet.Packet parsed = PacketDotNet.Packet.ParsePacket(raw.LinkLayerType, raw.Data);
            PacketDotNet.IPPacket ip = parsed.Extract<PacketDotNet.IPPacket>();
            PacketDotNet.TcpPacket tcp = parsed.Extract<PacketDotNet.TcpPacket>();
            if (ip == null || tcp == null)
            {
                return new Packet { PcapHeader = header };
            }
            return new TCPPacket
            {
                PcapHeader = header,
                SourceAddress = ip.SourceAddress.ToString(),
                DestinationAddress = ip.DestinationAddress.ToString(),
                SourcePort = tcp.SourcePort,
                DestinationPort = tcp.DestinationPort
            };
        }
    }

    public class TCPPacket : Packet
    {
        public string SourceAddress { get; internal set; }
        public string DestinationAddress { get; internal set; }
        public int SourcePort { get; internal set; }
        public int DestinationPort { get; internal set; }
    }
}
