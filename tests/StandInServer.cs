/*
 * Serves HTTP on the loopback interface at a free port, records each request and answers analytics
 * and Kakao calls with fixed replies. The constructor picks the port and starts listening.
 * PointGameHere sets environment variables that send the game to Url, and Dispose closes the
 * listener and clears those variables. Serve handles each request: it re-arms the listener,
 * records method, path, Authorization header and body under a lock, then replies with what Answer
 * returns. The token from /oauth/token embeds the posted code, and every /v1/ path requires that
 * token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace Tests
{
    // A small stand-in, on 127.0.0.1, for the servers the game names at fixed addresses: the analytics server (POST /q,
    // recorded) and the Kakao endpoints (token exchange, story-user check, link and photo posts, image upload).
    public sealed class StandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Written on listener threads and read by tests, so every access in this class goes
        /// through a lock on this list.
        /// </summary>
        private readonly List<(string method, string path, string authorization, string body)> requests = new List<(string, string, string, string)>();

        public StandInServer()
        {
            // Binding to port 0 lets the system choose a free port. It is released at once,
            // because HttpListener prefixes need a concrete port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // Only one accept is pending at a time; Serve starts the next one.
            listener.BeginGetContext(Serve, null);
        }

        public string Url { get; }

        public bool StoryUser { get; set; } = true;

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while requests keep
        /// arriving.
        /// </summary>
        public (string method, string path, string authorization, string body)[] Requests
        {
            get
            {
                lock (requests)
                {
                    return requests.ToArray();
                }
            }
        }

        // The settings that point the game's fixed addresses here.
        public void PointGameHere()
        {
            Environment.SetEnvironmentVariable("MAGNETISM_ANALYTICS_URL", Url + "/q");
            Environment.SetEnvironmentVariable("MAGNETISM_KAKAO_AUTH_URL", Url);
            Environment.SetEnvironmentVariable("MAGNETISM_KAKAO_API_URL", Url);
            Environment.SetEnvironmentVariable("MAGNETISM_KAKAO_REDIRECT_URL", Url + "/oauth");
        }

        private void Serve(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                // Re-arming before handling lets the next request be accepted while this one is
                // answered. After Close, EndGetContext throws, and the catch ends the chain.
                listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                return;
            }
            HttpListenerRequest request = context.Request;
            // The whole body is read as UTF-8, so form and multipart bodies can be searched as
            // text.
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            string auth = request.Headers["Authorization"];
            lock (requests)
            {
                // Recording happens before Answer, so a post's id counts itself. For example, a
                // token exchange, a story-user check and then a link post give "post-3".
                requests.Add((request.HttpMethod, request.Url.AbsolutePath, auth, body));
            }
            (int status, string reply) = Answer(request.HttpMethod, request.Url.AbsolutePath, auth, body);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, string) Answer(string method, string path, string auth, string body)
        {
            // Analytics posts are accepted without any authorization.
            if (path == "/q" && method == "POST")
            {
                return (200, "ok");
            }
            if (path == "/oauth/token" && method == "POST")
            {
                // The body is parsed as a form. Code "abc" yields access token "token-abc"; a
                // missing or empty code gives 400 invalid_grant.
                string code = HttpUtility.ParseQueryString(body)["code"];
                return string.IsNullOrEmpty(code) ? (400, "{\"error\":\"invalid_grant\"}")
                    : (200, "{\"token_type\":\"bearer\",\"access_token\":\"token-" + code + "\"}");
            }
            // The scheme match is case-sensitive, so "Bearer token-abc" gets 401. Any path outside
            // /v1/ other than the two above also gets 401, not 404.
            if (!path.StartsWith("/v1/") || auth == null || !auth.StartsWith("bearer token-"))
            {
                return (401, "{\"msg\":\"unauthorized\"}");
            }
            switch (path)
            {
                case "/v1/api/story/isstoryuser":
                    // Tests set StoryUser to switch this reply between true and false.
                    return (200, "{\"isStoryUser\":" + (StoryUser ? "true" : "false") + "}");
                case "/v1/api/story/upload/multi":
                    // An upload needs a multipart part named file[0], and the reply always lists
                    // the same single image path.
                    return body.Contains("name=\"file[0]\"") ? (200, "[\"/story/img/1.png\"]") : (400, "{\"msg\":\"no file\"}");
                case "/v1/api/story/post/link":
                case "/v1/api/story/post/photo":
                    return (200, "{\"id\":\"post-" + requests.Count + "\"}");
                default:
                    return (404, "{}");
            }
        }

        public void Dispose()
        {
            // Closing makes the pending accept fail, which Serve's catch absorbs.
            listener.Close();
            foreach (string setting in new[] { "MAGNETISM_ANALYTICS_URL", "MAGNETISM_KAKAO_AUTH_URL", "MAGNETISM_KAKAO_API_URL", "MAGNETISM_KAKAO_REDIRECT_URL" })
            {
                // Setting a variable to null removes it, so later processes no longer see these
                // addresses.
                Environment.SetEnvironmentVariable(setting, null);
            }
        }
    }
}
