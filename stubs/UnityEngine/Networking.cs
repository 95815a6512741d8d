// Stand-in for UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest: there is no network
// here, so every request completes (on a later frame) with a connection error.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public string text => "";
        public byte[] data => new byte[0];
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        public string url { get; set; }
        public string method { get; set; } = "GET";
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public Result result { get; private set; }
        public long responseCode => 0;

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;
        public string GetResponseHeader(string name) => null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Engine.Post(() =>
            {
                result = Result.ConnectionError;
                error = "Cannot resolve destination host";
                isDone = true;
                op.Complete();
            });
            return op;
        }
        public void Abort() { }
        public void Dispose() { }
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
