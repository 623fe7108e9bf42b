// Stand-in for the update source that FormUpdate asks: answers GET /version with the newest
// version number as plain text. It listens on 127.0.0.1 only.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace StubHosts
{
    public class UpdateHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string version;

        public UpdateHost(int port, string version)
        {
            this.version = version;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                bool found = ctx.Request.Url.AbsolutePath == "/version";
                byte[] body = Encoding.UTF8.GetBytes(found ? version : "not found");
                ctx.Response.StatusCode = found ? 200 : 404;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }
    }
}
