/*
 * Sends log entries to an OpenObserve JSON ingestion endpoint. The client is built once from a
 * base URL, organization, stream and credentials. Each SendLogAsync call wraps one entry in a
 * single-element array and posts it to the stream's _json path with Basic authentication.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace OpenObserveLogger
{
    /// <summary>
    /// Serialized with its C# property names, since it has no JsonProperty attributes.
    /// </summary>
    public class LogEntry
    {
        public string Level { get; set; }
        public string Message { get; set; }
        public string LicenseEmail { get; set; }

        public Dictionary<string, object> Properties { get; set; }
    }

    public class OpenObserveClient
    {
        private readonly string _baseUrl;
        private readonly string _organization;
        private readonly string _stream;
        private readonly string _username;
        private readonly string _password;
        private readonly HttpClient _httpClient;

        public OpenObserveClient(string baseUrl, string organization, string stream, string username, string password)
        {
            // Trimming trailing slashes keeps the built URL free of a double slash; a base ending
            // in "/" still yields base/api/org/stream/_json.
            _baseUrl = baseUrl.TrimEnd('/');
            _organization = organization;
            _stream = stream;
            _username = username;
            _password = password;
            _httpClient = new HttpClient();

            var authenticationString = $"{username}:{password}";
            // The "username:password" text is ASCII-encoded, then Base64-encoded, and set once as
            // a default header for every post from this client.
            var base64EncodedAuthenticationString = Convert.ToBase64String(Encoding.ASCII.GetBytes(authenticationString));
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString);
        }

        public async Task SendLogAsync(string level, string message, string licenseEmail = null, Dictionary<string, object> properties = null)
        {
            var logEntry = new LogEntry
            {
                Level = level,
                Message = message,
                LicenseEmail = licenseEmail,
                Properties = properties ?? new Dictionary<string, object>()
            };

            var jsonContent = new StringContent(JsonConvert.SerializeObject(new[] { logEntry }), Encoding.UTF8, "application/json");
            var url = $"{_baseUrl}/api/{_organization}/{_stream}/_json";

            try
            {
                // The post is started but not awaited, so the method returns before the request
                // finishes; only exceptions thrown while starting it reach the catch below, which
                // prints and rethrows them.
                _httpClient.PostAsync(url, jsonContent);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Log gönderimi başarısız: {ex.Message}");
                throw;
            }
        }
    }

}
