// Stand-in for Unity's WWW and WWWForm: a real HTTP request (System.Net.Http) or file:// read, run in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private string failure;
        private byte[] data;
        private AssetBundle bundle;
        private static int pending;

        // While a request is in flight a frame lasts at least its real 1/40 s, as in Unity, so game time does not outrun the network.
        static WWW()
        {
            EngineLoop.PreUpdate += () =>
            {
                DateTime end = DateTime.UtcNow.AddSeconds(Time.FrameLength);
                while (pending > 0 && DateTime.UtcNow < end)
                {
                    Thread.Sleep(1);
                }
            };
        }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Interlocked.Increment(ref pending);
            Task.Run(() => Fetch(url, postData, headers));
        }

        public string url { get; }
        public bool isDone => done;
        /// <summary>
        /// Progress stays at 0 until the request ends and then jumps to 1, unlike Unity, where it
        /// rises in between as data arrives.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public string error => done ? failure : null;
        public byte[] bytes => done ? data ?? new byte[0] : new byte[0];
        public string text => done && data != null ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : "";
        public override bool keepWaiting => !done;

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && done && failure == null)
                {
                    bundle = AssetBundle.FromBytes(data, url.Substring(url.LastIndexOf('/') + 1));
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        private async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    data = await File.ReadAllBytesAsync(new Uri(url).LocalPath, cancel.Token);
                    return;
                }
                using var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
                {
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        request.Content ??= new ByteArrayContent(new byte[0]);
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using HttpResponseMessage response = await client.SendAsync(request, cancel.Token);
                data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                if (!response.IsSuccessStatusCode)
                {
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e is OperationCanceledException ? "Request aborted" : e.GetBaseException().Message;
            }
            finally
            {
                Interlocked.Decrement(ref pending);
                done = true;
            }
        }
    }

    public class WWWForm
    {
        private readonly List<(string name, byte[] value, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        private readonly string boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        private bool Multipart => fields.Any(f => f.file != null);

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = Multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!Multipart)
                {
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f =>
                        Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)))));
                }
                var body = new MemoryStream();
                void Put(string s) => body.Write(Encoding.UTF8.GetBytes(s));
                foreach ((string name, byte[] value, string file, string mime) in fields)
                {
                    Put("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"");
                    Put(file != null ? "; filename=\"" + file + "\"\r\nContent-Type: " + mime + "\r\n\r\n" : "\r\n\r\n");
                    body.Write(value);
                    Put("\r\n");
                }
                Put("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }
}
