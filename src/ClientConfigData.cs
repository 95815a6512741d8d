/*
 * Defines the client's configuration shapes. Small factories build virtual currency prices. JSON
 * records cover buy-ins, level XP rules, ad values and per-key overrides, app settings with offer
 * rate limits, server builds with connection settings, and title news. OfferLimit sorts by period,
 * and ConnectionConfigEnvelope turns its deserialized fields into a Unity networking
 * ConnectionConfig. Only members marked JsonProperty are read from or written to JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

/// <summary>
/// Unlike the records below, this plain pair has no JSON attributes.
/// </summary>
public class VirtualCurrencyPrice {
	public string currency;
	public int amount;

	/// <summary>
	/// Each factory sets a fixed currency code and copies the price into amount unchanged, so
	/// GetXP(50) gives currency "XP" and amount 50.
	/// </summary>
	public static VirtualCurrencyPrice GetXP(int price) {
		return new VirtualCurrencyPrice {
			currency = "XP",
			amount = price
		};
	}

	public static VirtualCurrencyPrice GetSoftCurrency(int price) {
		return new VirtualCurrencyPrice {
			currency = "SC",
			amount = price
		};
	}

	public static VirtualCurrencyPrice GetHardCurrency(int price) {
		return new VirtualCurrencyPrice {
			currency = "HC",
			amount = price
		};
	}
}

[JsonObject(MemberSerialization.OptIn)]
public class BuyinData
{
    [JsonProperty]
    public float multiplier;
    [JsonProperty]
    public int maxPrize;
    [JsonProperty]
    public int minPrize;
    [JsonProperty]
    public string gameMode;
    [JsonProperty]
    public string image;
    [JsonProperty]
    public string location;

}

[JsonObject(MemberSerialization.OptIn)]
public class LevelConfig {
    [JsonProperty]
    public int[] requiredXP;

    [JsonProperty] 
	public float xpPerMovedChecker;

	[JsonProperty]
	public float xpPerBlotHit;

    [JsonProperty]
	public float xpPerNormalVictory;

    [JsonProperty]
	public float xpPerGammonVictory;

    [JsonProperty]
	public float xpPerBackgammonVictory;

    [JsonProperty]
	public float xpPerDefeat;

    [JsonProperty]
	public float xpPerFTUEGame;
}

[JsonObject(MemberSerialization.OptIn)]
public class Configuration {
	[JsonProperty]
	public AdConfiguration adConfiguration;
	[JsonProperty]
	public Dictionary<string, AdConfiguration> adConfigurationOverrides;
	[JsonProperty]
	public AppSettings settings;
}

[JsonObject(MemberSerialization.OptIn)]
public class AdConfiguration {
	/// <summary>
	/// Json.NET leaves these initial values in place when the JSON omits a property.
	/// AppsFlyerManager divides the value by 1000 before reporting it as revenue, so the default of
	/// 0.017 is reported as 0.000017.
	/// </summary>
	[JsonProperty]
	public float InterstitialAdValue = 0.017F;
	[JsonProperty]
	public float RewardedVideoValue = 0.010F;
}

[JsonObject(MemberSerialization.OptIn)]
public class AppSettings {
	[JsonProperty]
	public uint DisableAdsSpendThreshold;
    [JsonProperty]
	public string MinBundleVersion;
    [JsonProperty]
	public string PreferredBundleVersion;
    [JsonProperty]
	public string appDownloadUrl;
	[JsonProperty]
	public float specialOfferSessionLengthThreshold;
	[JsonProperty]
	public OfferLimit[] specialOfferRateLimits;
}

[JsonObject(MemberSerialization.OptIn)]
public class OfferLimit : IComparable {
	[JsonProperty]
	public float period;
	[JsonProperty]
	public int limit;

	/// <summary>
	/// The other limit's period is compared with this one's, which reverses the usual order, so
	/// sorting puts longer periods first: periods 60 and 3600 sort as 3600, then 60. Null or any
	/// argument that is not an OfferLimit throws ArgumentException.
	/// </summary>
	public int CompareTo(object value) {
		OfferLimit otherLimit = value as OfferLimit;
		if (otherLimit == null) {
			throw new ArgumentException();
		}

		return otherLimit.period.CompareTo(period);
	}
}

[JsonObject(MemberSerialization.OptIn)]
public class ServerBuilds {
	[JsonProperty]
	public string ServerBuildVersion;
    [JsonProperty]
	public string DevBuildVersion;
	[JsonProperty]
    public ConnectionConfigEnvelope ConnectionConfig;
    [JsonProperty]
	public ConnectionConfigEnvelope DevConnectionConfig;
}

/// <summary>
/// The fields carry ConnectionConfig settings with matching names and types, so a connection setup
/// can be filled from JSON.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ConnectionConfigEnvelope {
	[JsonProperty]
	public ushort MaxCombinedReliableMessageSize;
	[JsonProperty]
	public ushort MaxCombinedReliableMessageCount;
	[JsonProperty]
	public ushort MaxSentMessageQueueSize;
	[JsonProperty]
	public ConnectionAcksType AcksType;
	[JsonProperty]
	public bool UsePlatformSpecificProtocols;
	[JsonProperty]
	public uint InitialBandwidth;
	[JsonProperty]
	public float BandwidthPeakFactor;
	[JsonProperty]
	public ushort WebSocketReceiveBufferMaxSize;
	[JsonProperty]
	public uint UdpSocketReceiveBufferMaxSize;
	[JsonProperty]
	public string SSLCertFilePath;
	[JsonProperty]
	public string SSLPrivateKeyFilePath;
	[JsonProperty]
	public string SSLCAFilePath;
	[JsonProperty]
	public uint SendDelay;
	[JsonProperty]
	public uint AckDelay;
	[JsonProperty]
	public byte MaxConnectionAttempt;
	[JsonProperty]
	public byte OverflowDropThreshold;
	[JsonProperty]
	public byte NetworkDropThreshold;
	[JsonProperty]
	public uint AllCostTimeout;
	[JsonProperty]
	public uint ReducedPingTimeout;
	[JsonProperty]
	public uint PingTimeout;
	[JsonProperty]
	public uint MinUpdateTimeout;
	[JsonProperty]
	public uint ConnectTimeout;
	[JsonProperty]
	public uint DisconnectTimeout;
	[JsonProperty]
	public uint ResendTimeout;
	[JsonProperty]
	public ushort FragmentSize;
	[JsonProperty]
	public ushort PacketSize;

	/// <summary>
	/// Every get builds a new ConnectionConfig from the current field values. Changes made to the
	/// returned object never reach the envelope, and they are not kept for the next get.
	/// </summary>
	public ConnectionConfig connectionConfig {
			get{
                return new ConnectionConfig() {
                    MaxCombinedReliableMessageCount = MaxCombinedReliableMessageCount,
                    MaxCombinedReliableMessageSize = MaxCombinedReliableMessageSize,
                    MaxSentMessageQueueSize = MaxSentMessageQueueSize,
                    AcksType = AcksType,
                    UsePlatformSpecificProtocols = UsePlatformSpecificProtocols,
                    InitialBandwidth = InitialBandwidth,
                    BandwidthPeakFactor = BandwidthPeakFactor,
                    WebSocketReceiveBufferMaxSize = WebSocketReceiveBufferMaxSize,
                    UdpSocketReceiveBufferMaxSize = UdpSocketReceiveBufferMaxSize,
                    SSLCertFilePath = SSLCertFilePath,
                    SSLCAFilePath = SSLCAFilePath,
                    SendDelay = SendDelay,
                    AckDelay = AckDelay,
                    MaxConnectionAttempt = MaxConnectionAttempt,
                    OverflowDropThreshold = OverflowDropThreshold,
                    NetworkDropThreshold = NetworkDropThreshold,
                    AllCostTimeout = AllCostTimeout,
                    ReducedPingTimeout = ReducedPingTimeout,
                    PingTimeout = PingTimeout,
                    MinUpdateTimeout = MinUpdateTimeout,
                    ConnectTimeout = ConnectTimeout,
                    DisconnectTimeout = DisconnectTimeout,
                    ResendTimeout = ResendTimeout,
                    FragmentSize = FragmentSize,
                    PacketSize = PacketSize
                };
            }
		}
}

[JsonObject(MemberSerialization.OptIn)]
public class TitleNewsBody
{
    [JsonProperty]
    public string location;
    [JsonProperty]
    public bool blocking;
    [JsonProperty]
    public string message;
    [JsonProperty]
    public string retryButtonTitle;
}
