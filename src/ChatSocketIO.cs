using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UnityEngine;
using Newtonsoft.Json;
using SocketIOClient;

/// <summary>
/// Chat feed: listens to the "chat" event of the chat server (CHAT_SERVER) and shows each message as a
/// msg_prefab row under background_panel. Messages arrive on the socket's thread and are shown in Update.
/// </summary>
public class ChatSocketIO : MonoBehaviour
{
	public GameObject msg_prefab;
	public GameObject background_panel;
	private static ChatSocketIO chat;
	private SocketIO client;
	private readonly ConcurrentQueue<msgchat> inbox = new ConcurrentQueue<msgchat> ();

	public class msgchat
	{
		public string chan;
		public int row_id;
		public string data;
		public string asset2;
		public string msg;
		public string player_name;
		public string iplayer;
		public string ifamily;
	}

	public static ChatSocketIO Instance ()
	{
		if (!chat) {
			chat = FindObjectOfType (typeof(ChatSocketIO)) as ChatSocketIO;
			if (!chat)
				Debug.LogError ("Neet to have one ChatSocketIO in your scene.");
		}
		return chat;
	}

	public void OpenConnection ()
	{
		client = new SocketIO (new Uri (Environment.GetEnvironmentVariable ("CHAT_SERVER") ?? "http://127.0.0.1:5081"));
		client.On ("chat", ctx => {
			inbox.Enqueue (JsonConvert.DeserializeObject<msgchat> (ctx.GetValue<System.Text.Json.JsonElement> (0).GetRawText ()));
			return Task.CompletedTask;
		});
		StartCoroutine (Connect (client.ConnectAsync ()));
	}

	IEnumerator Connect (Task connecting)
	{
		while (!connecting.IsCompleted)
			yield return null;
		if (connecting.IsFaulted)
			Debug.LogWarning ("Chat server not reachable: " + connecting.Exception.GetBaseException ().Message);
	}

	void Update ()
	{
		while (inbox.TryDequeue (out msgchat m))
			Instantiate (msg_prefab).GetComponent<msg_controller> ().show (m, background_panel);
	}
}
