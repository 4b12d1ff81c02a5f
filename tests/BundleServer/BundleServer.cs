// Stand-in for the game's asset-bundle server: serves the files under UnityFiles/ (bundles in the stand-in engine's
// JSON form and the manifest bundle "iOS") over HTTP on 127.0.0.1. Point the game at it with
// MAGNETISM_ASSET_URL=http://127.0.0.1:PORT/UnityFiles/iOS/
using System;
using System.IO;
using System.Net;
using System.Threading;

public static class BundleServer
{
    public static HttpListener Start(int port)
    {
        // Files are served only from the UnityFiles folder beside the running assembly.
        string root = Path.Combine(AppContext.BaseDirectory, "UnityFiles");
        var listener = new HttpListener();
        // Only requests whose path starts with /UnityFiles/ reach this listener.
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/UnityFiles/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once the listener is stopped, and that ends the serving
                    // thread.
                    return;
                }
                // The part after the prefix is unescaped, joined to root and normalized, so
                // "/UnityFiles/iOS/iOS" maps to root/iOS/iOS and any ".." segments collapse first.
                string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Substring("/UnityFiles/".Length)));
                // A path that normalizes to a place outside root, or names no existing file, gets
                // a 404 with an empty body.
                if (file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file))
                {
                    byte[] data = File.ReadAllBytes(file);
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
        Start(port);
        Console.WriteLine("serving bundles at http://127.0.0.1:" + port + "/UnityFiles/iOS/");
        // Main sleeps forever because the serving thread is a background thread.
        Thread.Sleep(Timeout.Infinite);
    }
}
