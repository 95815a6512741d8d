// Stand-in for UnityEngine.WWW (URL escaping) and UnityEngine.Networking's UNET ConnectionConfig
// (a value holder). No request is ever sent: there is no network here.
using System;

namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
    }
}

namespace UnityEngine.Networking
{
    public enum ConnectionAcksType { Acks32 = 1, Acks64 = 2, Acks96 = 3, Acks128 = 4 }

    /// <summary>UNET connection settings: a plain value holder (no transport here).</summary>
    public class ConnectionConfig
    {
        public ushort PacketSize { get; set; } = 1440;
        public ushort FragmentSize { get; set; } = 500;
        public uint ResendTimeout { get; set; } = 1200;
        public uint DisconnectTimeout { get; set; } = 2000;
        public uint ConnectTimeout { get; set; } = 2000;
        /// <summary>
        /// Zero is stored here, whereas Unity's setter throws ArgumentOutOfRangeException for it.
        /// </summary>
        public uint MinUpdateTimeout { get; set; } = 10;
        public uint PingTimeout { get; set; } = 500;
        public uint ReducedPingTimeout { get; set; } = 100;
        public uint AllCostTimeout { get; set; } = 20;
        public byte NetworkDropThreshold { get; set; } = 5;
        public byte OverflowDropThreshold { get; set; } = 5;
        public byte MaxConnectionAttempt { get; set; } = 10;
        public uint AckDelay { get; set; } = 33;
        public uint SendDelay { get; set; } = 10;
        public ushort MaxCombinedReliableMessageSize { get; set; } = 100;
        public ushort MaxCombinedReliableMessageCount { get; set; } = 10;
        public ushort MaxSentMessageQueueSize { get; set; } = 512;
        public ConnectionAcksType AcksType { get; set; } = ConnectionAcksType.Acks32;
        public bool UsePlatformSpecificProtocols { get; set; }
        public uint InitialBandwidth { get; set; }
        public float BandwidthPeakFactor { get; set; } = 2f;
        public ushort WebSocketReceiveBufferMaxSize { get; set; }
        public uint UdpSocketReceiveBufferMaxSize { get; set; }
        public string SSLCertFilePath { get; set; }
        public string SSLCAFilePath { get; set; }
    }
}
