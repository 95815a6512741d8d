// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result types, delegates and access
// token of its calls. Nobody is ever signed in here, so no access token exists.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		/// <summary>The error text, or null when the call did not fail.</summary>
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface IPayResult : IResult
	{
		long? ErrorCode { get; }
	}

	public interface IAppRequestResult : IResult
	{
	}

	public class AccessToken
	{
		/// <summary>The signed-in user's token; always null here.</summary>
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
	}

	/// <summary>One result object for every call; the SDK's results carry these same fields.</summary>
	class Result : ILoginResult, IGraphResult, IPayResult, IAppRequestResult
	{
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
		public Texture2D Texture { get { return null; } }
		public long? ErrorCode { get; private set; }

		public static Result WithCancel()
		{
			var dictionary = new Dictionary<string, object> { { "cancelled", true } };
			return new Result { Cancelled = true, ResultDictionary = dictionary, RawResult = "{\"cancelled\":true}" };
		}

		/// <summary>An error as the Graph API gives it: ResultDictionary["error"] holds the error object.</summary>
		public static Result WithError(string message, long code)
		{
			var error = new Dictionary<string, object> { { "message", message }, { "type", "OAuthException" }, { "code", code } };
			return new Result
			{
				Error = message,
				ErrorCode = code,
				ResultDictionary = new Dictionary<string, object> { { "error", error } },
				RawResult = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object> { { "error", error } }),
			};
		}
	}
}
