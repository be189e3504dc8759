// Stand-in for the commercial FM WebSync server library, which is not served.
// Only the members the project calls. There is no push server here: Publish only traces
// each publication.
using System;
using System.Collections.Specialized;

namespace FM.WebSync.Server
{
	/// <summary>Kinds of server events a handler can be attached to.</summary>
	public enum EventType
	{
		AuthenticateSubscribe,
	}

	public static class WebSyncServer
	{
		public static bool Publish(string channel, string dataJson)
		{
			System.Diagnostics.Trace.WriteLine("WebSync publish " + channel + ": " + dataJson);
			return true;
		}

		public static bool Publish(string channel, string dataJson, object tag, object onComplete, object onSuccess, object onFailure)
		{
			return Publish(channel, dataJson);
		}
	}

	/// <summary>Marks a static method as a handler of a server event.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class WebSyncEventAttribute : Attribute
	{
		public EventType EventType { get; private set; }

		public WebSyncEventAttribute(EventType eventType)
		{
			EventType = eventType;
		}
	}

	/// <summary>The request a subscribe event is about.</summary>
	public class WebSyncRequestContext
	{
		public Uri RequestUri { get; set; }
		public string UserHostAddress { get; set; }
	}

	public class SubscribeInfo
	{
		public string[] Channels { get; set; }
	}

	public class WebSyncEventArgs : EventArgs
	{
		public string MetaJson { get; set; }
		public NameValueCollection RequestHeaders { get; set; }
		public WebSyncRequestContext Context { get; set; }
		public SubscribeInfo SubscribeInfo { get; set; }

		private string cancelReason;

		/// <summary>Refuses the request, giving the client the reason.</summary>
		public void Cancel(string reason)
		{
			cancelReason = reason;
		}
	}
}
