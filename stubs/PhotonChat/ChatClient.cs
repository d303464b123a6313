// Stand-in for the Photon Chat client library (ExitGames.Client.Photon.Chat): ChatClient talks to an
// in-process ChatServer that keeps every channel's history; what the server sends a client reaches
// its listener only inside that client's Service().
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
	public interface IChatClientListener
	{
		void OnConnected();
		void OnDisconnected();
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnSubscribed(string[] channels, bool[] results);
	}

	public class AuthenticationValues
	{
		public string UserId;

		public AuthenticationValues(string userId)
		{
			UserId = userId;
		}
	}

	public static class ChatServer
	{
		internal static readonly Dictionary<string, List<KeyValuePair<string, object>>> history = new Dictionary<string, List<KeyValuePair<string, object>>>();
		internal static readonly List<ChatClient> clients = new List<ChatClient>();

		public static void Reset()
		{
			history.Clear();
			clients.Clear();
		}

		internal static List<KeyValuePair<string, object>> History(string channel)
		{
			List<KeyValuePair<string, object>> h;
			if (!history.TryGetValue(channel, out h)) history[channel] = h = new List<KeyValuePair<string, object>>();
			return h;
		}
	}

	public class ChatClient
	{
		readonly IChatClientListener listener;
		readonly Queue<Action> pending = new Queue<Action>();
		readonly HashSet<string> channels = new HashSet<string>();
		string userId;

		public ChatClient(IChatClientListener listener)
		{
			this.listener = listener;
		}

		public bool CanChat { get; private set; }

		/// <summary>
		/// The appId and appVersion arguments are ignored and the connection always succeeds on the
		/// next Service call, whereas the real Photon Chat client needs a valid app id to reach its
		/// servers.
		/// </summary>
		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			userId = authValues.UserId;
			pending.Enqueue(() => {
				CanChat = true;
				ChatServer.clients.Add(this);
				listener.OnConnected();
			});
			return true;
		}

		// Delivers what arrived before this call; what the listener causes waits for the next call.
		public void Service()
		{
			for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
		}

		// messagesFromHistory: 0 none, -1 all, else the last that many of each channel.
		public bool Subscribe(string[] channels, int messagesFromHistory)
		{
			if (!CanChat) return false;
			this.channels.UnionWith(channels);
			// Every channel is reported as subscribed, whereas the real chat server answers for
			// each channel and can report a failed subscription.
			bool[] results = channels.Select(c => true).ToArray();
			pending.Enqueue(() => listener.OnSubscribed(channels, results));
			foreach (string channel in channels) {
				List<KeyValuePair<string, object>> h = ChatServer.History(channel);
				int count = messagesFromHistory < 0 ? h.Count : Math.Min(messagesFromHistory, h.Count);
				if (count > 0) Deliver(channel, h.GetRange(h.Count - count, count));
			}
			return true;
		}

		public bool PublishMessage(string channelName, object message)
		{
			if (!CanChat) return false;
			var sent = new KeyValuePair<string, object>(userId, message);
			ChatServer.History(channelName).Add(sent);
			foreach (ChatClient client in ChatServer.clients)
				if (client.channels.Contains(channelName))
					client.Deliver(channelName, new List<KeyValuePair<string, object>> { sent });
			return true;
		}

		public void Disconnect()
		{
			CanChat = false;
			channels.Clear();
			ChatServer.clients.Remove(this);
			pending.Enqueue(listener.OnDisconnected);
		}

		void Deliver(string channel, List<KeyValuePair<string, object>> messages)
		{
			pending.Enqueue(() => listener.OnGetMessages(channel, messages.Select(m => m.Key).ToArray(), messages.Select(m => m.Value).ToArray()));
		}
	}
}
