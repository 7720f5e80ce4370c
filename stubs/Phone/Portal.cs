// Stand-in for the tenant's web portal: a small HTTP server on 127.0.0.1 with the pages, the session cookie, the share uploads and the files the app uses.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.Webkit;

namespace StandIn
{
    public sealed class Portal : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public Portal(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Handle(context.Request, context.Response);
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            Console.WriteLine($"portal: {request.HttpMethod} {request.Url.PathAndQuery}");
            var path = request.Url.AbsolutePath;
            var part = path.Split('/');
            var session = request.Cookies["session"] != null;
            var body = Array.Empty<byte>();
            if (request.HttpMethod == "POST" && path.StartsWith("/api/appsendto/") && part.Length == 6)
            {
                response.StatusCode = session ? 200 : 401;
                if (session)
                {
                    var name = request.QueryString["filename"];
                    name = string.IsNullOrEmpty(name) ? $"{part[3]}-{part[4]}.txt" : Path.GetFileName(name);
                    using (var file = File.Create(Path.Combine(folder, name)))
                    {
                        request.InputStream.CopyTo(file);
                    }
                    Console.WriteLine($"portal: received {name} ({new FileInfo(Path.Combine(folder, name)).Length} bytes, {request.ContentType}) item {part[4]} of {part[5]}");
                }
            }
            else if (path.StartsWith("/files/"))
            {
                var file = Path.Combine(folder, Path.GetFileName(path));
                response.StatusCode = !session ? 401 : File.Exists(file) ? 200 : 404;
                if (response.StatusCode == 200)
                {
                    body = File.ReadAllBytes(file);
                    response.ContentType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(file).TrimStart('.')) ?? "application/octet-stream";
                    response.AddHeader("Content-Disposition", $"attachment; filename=\"{Path.GetFileName(file)}\"");
                }
            }
            else
            {
                if (!session)
                {
                    response.AddHeader("Set-Cookie", $"session={Guid.NewGuid():N}; Path=/");
                }
                response.ContentType = "text/html";
                body = Encoding.UTF8.GetBytes($"<html><body><h1>{WebUtility.HtmlEncode(path)}</h1></body></html>");
            }
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body);
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
