// Replacement of the BestHTTP library over System.Net.Http: HttpClient does the work, answers reach the game on the frame loop.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.Forms
{
    public enum HTTPFormUsage { Automatic, UrlEncoded }
}

namespace BestHTTP
{
    using BestHTTP.Forms;

    public enum HTTPMethods { Get, Post }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public byte[] Data { get; internal set; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
        Texture2D texture;
        // Nothing is drawn: the texture takes only the size of a PNG (8x8 otherwise, as a failed load in Unity).
        public Texture2D DataAsTexture2D => texture ??= Data?.Length > 24 && Data[1] == 'P' && Data[2] == 'N' && Data[3] == 'G'
            ? new Texture2D(BinaryPrimitives.ReadInt32BigEndian(Data.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(Data.AsSpan(20))) : new Texture2D(8, 8);
    }

    /// <summary>An IEnumerator that runs until its answer is in, so a coroutine can yield on it.</summary>
    public class HTTPRequest : IEnumerator
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal Task<HTTPResponse> task;
        internal int handedFrames;
        public HTTPFormUsage FormUsage;
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public HTTPRequest(Uri uri, HTTPMethods method) { this.uri = uri; this.method = method; }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get) { this.callback = callback; }

        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            task = Run();
            HTTPManager.Add(this);
            return this;
        }

        async Task<HTTPResponse> Run()
        {
            var msg = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
            if (fields.Count > 0) msg.Content = new FormUrlEncodedContent(fields);
            using var r = await client.SendAsync(msg).ConfigureAwait(false);
            return new HTTPResponse { StatusCode = (int)r.StatusCode, Message = r.ReasonPhrase, Data = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false) };
        }

        // Called on the frame loop once the task is done.
        internal void Finish()
        {
            if (task.IsCompletedSuccessfully) { Response = task.Result; State = HTTPRequestStates.Finished; }
            else
            {
                Exception = task.Exception?.InnerException ?? new TaskCanceledException();
                State = Exception is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            }
            try { callback?.Invoke(this, Response); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        public object Current => null;
        public bool MoveNext() => State < HTTPRequestStates.Finished;
        public void Reset() { }
    }

    public static class HTTPManager
    {
        /// <summary>Requests sent whose answer has not yet been handed to the game on the frame loop.</summary>
        public static int RequestsUnderWay;
        static readonly List<HTTPRequest> requests = new List<HTTPRequest>();
        static HTTPUpdateDelegator updater;

        internal static void Add(HTTPRequest r)
        {
            if (updater == null) updater = new GameObject("HTTP Update Delegator").AddComponent<HTTPUpdateDelegator>();
            requests.Add(r);
            RequestsUnderWay++;
        }

        // A finished request stays counted for two more frames, so that a coroutine yielding on it has resumed by then.
        internal static void OnUpdate()
        {
            foreach (var r in requests.ToArray())
                if (r.handedFrames > 0) { if (++r.handedFrames > 2) { requests.Remove(r); RequestsUnderWay--; } }
                else if (r.task.IsCompleted) { r.handedFrames = 1; r.Finish(); }
        }
    }

    /// <summary>The hidden per-frame updater.</summary>
    class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update() => HTTPManager.OnUpdate();
    }
}
