/*
 * Sends one sale to the payment endpoint over HTTP and turns the reply into an
 * IposTransactResponse. SendRequest builds the request from its arguments plus fixed preference
 * values, prints it, and blocks on SendAsync. SendAsync serializes the request, logs it, sets the
 * token header and posts it. Each instance owns one HttpClient and one log client, and the token
 * header lives on that HttpClient, replaced before each post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Security.Cryptography;
using OpenObserveLogger;

public class TransactSaleRequest
{
    /// <summary>
    /// Read once per instance; when IPOS_TRANSACT_URL is unset, ProductionURL is used.
    /// </summary>
    private readonly string EndpointUrl = Environment.GetEnvironmentVariable("IPOS_TRANSACT_URL") ?? ProductionURL;
    private readonly HttpClient _httpClient;
    public const string SandBoxURL =
        "https://payment.ipospays.tech/api/v1/iposTransact";

    public const string ProductionURL =
        "https://payment.ipospays.com/api/v2/iposTransact"; 
    
    private readonly OpenObserveClient _logClient;
    public TransactSaleRequest()
    {
        _httpClient = new HttpClient();
        _httpClient.DefaultRequestHeaders.Accept.Add(
            new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));


        // Missing OPENOBSERVE_USERNAME or OPENOBSERVE_PASSWORD values become empty text in the
        // Basic header.
        _logClient = new OpenObserveClient(
          baseUrl: "https://oo.logs.example",
          organization: "posorg",
          stream: "dejavoo_manual",
          username: Environment.GetEnvironmentVariable("OPENOBSERVE_USERNAME"),
          password: Environment.GetEnvironmentVariable("OPENOBSERVE_PASSWORD")
      );
    }

    public IposTransactResponse SendRequest(string merchantId, string transactionReferenceId, string paymentTokenId, string zip, string amount, string licenseEmail, string token)
    {
        var requestObj = new IposTransactRequest
        {
            MerchantAuthentication = new MerchantAuthentication
            {
                MerchantId = merchantId,
                TransactionReferenceId = transactionReferenceId,

            },
            TransactionRequest = new TransactionRequest
            {
                TransactionType = 1,
                PaymentTokenId = paymentTokenId,
                Amount = amount,
                ApplySteamSettingTipFeeTax = false
            },
            Preferences = new Preferences
            {
                EReceipt = false,
                CustomerName = "Jordan",
                CustomerEmail = "user@mail.example",
                CustomerMobile = "",
            },
            Avs = new Avs
            {
                StreetNo = "",
                Zip = zip
            },
            GooglePay = null
        };


        Console.WriteLine("Sending Sale Request: " + JsonConvert.SerializeObject(requestObj, Formatting.Indented));
        try
        {
            // Task.Run moves the async work to the thread pool, so blocking with GetResult does
            // not wait on the caller's synchronization context (such as the WPF dispatcher), which
            // the awaits would otherwise need to resume on.
            return Task.Run(() => SendAsync(token, requestObj, licenseEmail)).GetAwaiter().GetResult();
        }
        catch (AggregateException ex)
        {
            if (ex.InnerExceptions.Count == 1)
            {
                // Tek hata varsa onu fırlat
                throw ex.InnerException;
            }
            else
            {
                // Birden fazla hata varsa tüm AggregateException'ı fırlat
                throw;
            }
        }
    }
    public async Task<IposTransactResponse> SendAsync(string token, IposTransactRequest request, string licenseEmail)
    {
        // Include writes null members, such as GooglePay, as JSON null instead of dropping them;
        // no indentation keeps the sent and logged body compact.
        var jsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Include,
            Formatting = Formatting.None
        };

        var jsonRaw = JsonConvert.SerializeObject(request, jsonSettings);
        var content = new StringContent(jsonRaw, Encoding.UTF8, "application/json");
        // OpenObserve'a log gönder
        _logClient.SendLogAsync(
         "INFO",
         "Sale Request Raw Token " + (string.IsNullOrEmpty(token) ? "" : "***"),
         licenseEmail,
         null
        );

        // The log calls are not awaited, so the sale post does not wait on them; the logged body
        // contains the full serialized request.
        _logClient.SendLogAsync(
         "INFO",
         "Sale Request Raw " + jsonRaw,
         licenseEmail,
         null
        );

        // Removing before adding keeps exactly one token value across repeated calls on this
        // instance; Add alone would append another value.
        _httpClient.DefaultRequestHeaders.Remove("token");
        _httpClient.DefaultRequestHeaders.Add("token", token);

        try
        {
            var response = await _httpClient.PostAsync(EndpointUrl, content);
            var responseString = await response.Content.ReadAsStringAsync();

            // Failure is decided by text search: a body containing "error" or "Failed" anywhere is
            // parsed as an error list, whatever the HTTP status, which is never checked.
            if (responseString.Contains("error") || responseString.Contains("Failed"))
            {
                _logClient.SendLogAsync(
    "INFO",
    "Sale Fail " + responseString,
    licenseEmail,
    null
);

                // A body without an errors array gives the single message "Unknown error";
                // otherwise each error becomes "field: message".
                var errorResponse = JsonConvert.DeserializeObject<IposErrorResponse>(responseString);
                return new IposTransactResponse
                {
                    IsSuccessful = false,
                    ErrorMessages = errorResponse?.Errors?.ConvertAll(e => $"{e.Field}: {e.Message}") ?? new List<string> { "Unknown error" }
                };
            }

            _logClient.SendLogAsync(
    "INFO",
    "Sale Success " + responseString,
    licenseEmail,
    null
);

            var wrapper = JsonConvert.DeserializeObject<IposTransactResponseWrapper>(responseString);
            // A body lacking the iposhpresponse key still deserializes, with a null inner object,
            // so this check turns that case into a failure result.
            if (wrapper?.IposTransactResponse == null)
            {
                return new IposTransactResponse
                {
                    IsSuccessful = false,
                    ErrorMessages = new List<string> { "Missing response from wrapper" }
                };
            }

            return wrapper.IposTransactResponse;
        }
        catch (HttpRequestException ex)
        {
            // Only HttpClient transport errors are rewrapped, with a prefix and the original kept
            // as the inner exception; JSON parse errors propagate as they are.
            throw new Exception("HTTP request failed: " + ex.Message, ex);
        }

    }
}
