// Stand-in for the tenant's web portal: an HTTP server on 127.0.0.1 with pages, the session cookie, the share uploads and the files.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Webkit;

namespace StandIn
{
    public sealed class Portal : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;
        public readonly string Url;

        public Portal(string folder)
        {
            this.folder = Directory.CreateDirectory(folder).FullName;
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () => { while (true) Handle(await listener.GetContextAsync()); });
        }

        void Handle(HttpListenerContext context)
        {
            var (request, response) = (context.Request, context.Response);
            Console.WriteLine($"portal: {request.HttpMethod} {request.Url.PathAndQuery}");
            var part = request.Url.AbsolutePath.Split('/');
            var session = request.Cookies["session"] != null;
            var body = Array.Empty<byte>();
            if (part[1] == "api" && part.Length == 6 && request.HttpMethod == "POST")
            {
                var name = Path.GetFileName(request.QueryString["filename"]);
                name = string.IsNullOrEmpty(name) ? $"{part[3]}-{part[4]}.txt" : name;
                response.StatusCode = session ? 200 : 401;
                using (var file = session ? File.Create(Path.Combine(folder, name)) : Stream.Null) request.InputStream.CopyTo(file);
                if (session) Console.WriteLine($"portal: received {name} ({request.ContentLength64} bytes, {request.ContentType}) item {part[4]} of {part[5]}");
            }
            else if (part[1] == "files")
            {
                var file = Path.Combine(folder, Path.GetFileName(part[2]));
                response.StatusCode = !session ? 401 : File.Exists(file) ? 200 : 404;
                if (response.StatusCode == 200)
                {
                    body = File.ReadAllBytes(file);
                    response.ContentType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(file).TrimStart('.')) ?? "application/octet-stream";
                    response.AddHeader("Content-Disposition", $"attachment; filename=\"{part[2]}\"");
                }
            }
            else if (!session)
            {
                response.AddHeader("Set-Cookie", $"session={Guid.NewGuid():N}; Path=/");
            }
            response.OutputStream.Write(body);
            response.Close();
        }

        public void Dispose() => listener.Close();
    }
}
