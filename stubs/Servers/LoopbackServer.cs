// Shared part of the stand-in servers under stubs/Servers: an HttpListener on 127.0.0.1 at the
// port it is given, taking POSTs one at a time and answering each with the server's JSON.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

public abstract class LoopbackServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();

    protected LoopbackServer(int port)
    {
        Url = $"http://127.0.0.1:{port}/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(Serve);
    }

    public string Url { get; }

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    protected abstract (int Status, object Answer) Handle(HttpListenerRequest request, string body);

    private async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return; // stopped
            }
            using (var response = context.Response)
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                var (status, answer) = context.Request.HttpMethod == "POST"
                    ? Handle(context.Request, body)
                    : (405, new { message = "Only POST is taken" });
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                response.StatusCode = status;
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    public void Dispose()
    {
        _listener.Close();
    }
}
