// Stand-in for the activation/licence server behind the brand's ActivateUri (076 resources).
// It refuses every request: activation (POST form field "data" = {"username","password","brand_id"})
// and validation (ActivateUri + "/getname") both get {"code":-1,"reason":...,"user":null},
// the shape 078 ActivationUtils parses; -1 is StatusCodes.userNotExists (013), as no account exists here.
// It never answers with a licence. Run: ActivationServer.exe <port>, or build Refusing(port) in process
// and hand Uri to ActivationUtils as its activateUri.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ActivationServer
{
    public sealed class Refusing : IDisposable
    {
        public const string Answer = "{\"code\":-1,\"reason\":\"no such account\",\"user\":null}";

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>Base address to hand in as activateUri, e.g. http://127.0.0.1:8123</summary>
        public string Uri { get; }

        public Refusing(int port)
        {
            Uri = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Uri + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                using (var body = new StreamReader(ctx.Request.InputStream))
                {
                    Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + body.ReadToEnd().Length + " bytes: refused");
                }
                var bytes = Encoding.UTF8.GetBytes(Answer);
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new Refusing(int.Parse(args[0])))
            {
                Console.WriteLine("refusing activation server at " + server.Uri);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
