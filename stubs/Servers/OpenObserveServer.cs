// Stand-in for an OpenObserve ingestion endpoint (not reachable here): a small working one on
// loopback. POST /api/{organization}/{stream}/_json under Basic authentication takes a JSON
// array of log entries and keeps each with its organization, stream and sending user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

public class OpenObserveServer : LoopbackServer
{
    private readonly List<ReceivedLog> _logs = new List<ReceivedLog>();

    public OpenObserveServer(int port) : base(port)
    {
    }

    public List<ReceivedLog> Entries(string organization, string stream)
    {
        lock (_logs)
            return _logs.Where(x => x.Organization == organization && x.Stream == stream).ToList();
    }

    protected override (int Status, object Answer) Handle(HttpListenerRequest request, string body)
    {
        var authorization = request.Headers["Authorization"];
        // Only the user name is taken, and the password after the colon is never checked.
        // OpenObserve rejects wrong credentials.
        if (authorization == null || !authorization.StartsWith("Basic "))
            return (401, new { message = "Basic authentication is required" });
        var user = Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':')[0];
        var path = request.Url.AbsolutePath.Trim('/').Split('/');
        if (path.Length != 4 || path[0] != "api" || path[3] != "_json")
            return (404, new { message = "Not found" });

        var entries = JArray.Parse(body);
        lock (_logs)
            _logs.AddRange(entries.Select(x => new ReceivedLog { Organization = path[1], Stream = path[2], User = user, Entry = (JObject)x }));
        return (200, new { successful = entries.Count });
    }
}

public class ReceivedLog
{
    public string Organization { get; set; }
    public string Stream { get; set; }
    public string User { get; set; }
    public JObject Entry { get; set; }
}
