// Stand-in for the old Tamir.IPLib capture library, which no registry serves: only the members
// this project calls, handing the capture on to SharpPcap and the decoding on to PacketDotNet.
using System.Collections.Generic;
using System.Net.Sockets;
using Tamir.IPLib.Packets;

namespace Tamir.IPLib
{
    public class SharpPcap
    {
        public delegate void PacketArrivalEvent(object sender, Packet packet);

        /// <summary>
        /// A new list of new device objects on each call, in the order libpcap gives them.
        /// </summary>
        public static PcapDeviceList GetAllDevices()
        {
            PcapDeviceList list = new PcapDeviceList();
            foreach (global::SharpPcap.LibPcap.LibPcapLiveDevice dev in global::SharpPcap.LibPcap.LibPcapLiveDeviceList.New())
            {
                list.Add(new PcapDevice(dev));
            }
            return list;
        }
    }

    public class PcapDeviceList : List<PcapDevice>
    {
    }

    public class PcapDevice
    {
        private readonly global::SharpPcap.LibPcap.LibPcapLiveDevice dev;

        public event SharpPcap.PacketArrivalEvent PcapOnPacketArrival;

        internal PcapDevice(global::SharpPcap.LibPcap.LibPcapLiveDevice dev)
        {
            this.dev = dev;
        }

        /// <summary>
        /// Linux adapters often have no description; their name stands in for it.
        /// </summary>
        public string PcapDescription
        {
            get { return string.IsNullOrEmpty(dev.Description) ? dev.Name : dev.Description; }
        }

        /// <summary>
        /// The adapter's IPv4 address as a dotted string, null where it has none.
        /// </summary>
        public string PcapIpAddress
        {
            get
            {
                foreach (global::SharpPcap.LibPcap.PcapAddress address in dev.Addresses)
                {
                    if (address.Addr != null && address.Addr.ipAddress != null && address.Addr.ipAddress.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return address.Addr.ipAddress.ToString();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// SharpPcap drops the device's handlers when it is closed, so each open subscribes anew.
        /// </summary>
        public void PcapOpen(bool promiscuous, int readTimeout)
        {
            dev.OnPacketArrival += dev_OnPacketArrival;
            dev.Open(new global::SharpPcap.DeviceConfiguration { Mode = promiscuous ? global::SharpPcap.DeviceModes.Promiscuous : global::SharpPcap.DeviceModes.None, ReadTimeout = readTimeout });
        }

        public void PcapStartCapture()
        {
            dev.StartCapture();
        }

        public void PcapStopCapture()
        {
            dev.StopCapture();
        }

        public void PcapClose()
        {
            dev.Close();
        }

        // Runs on SharpPcap's capture thread, as the old library's event did.
        private void dev_OnPacketArrival(object sender, global::SharpPcap.PacketCapture e)
        {
            SharpPcap.PacketArrivalEvent handler = PcapOnPacketArrival;
            if (handler != null)
            {
                handler(this, Packet.FromCapture(e.GetPacket()));
            }
        }
    }

    public static class Version
    {
        /// <summary>
        /// The version of the capture library in use.
        /// </summary>
        public static string GetVersionString()
        {
            return global::SharpPcap.Pcap.SharpPcapVersion.ToString();
        }
    }
}
