/*
 * Adds a card payment controller that works only for the configured credit-card payment type. For
 * that type it opens a modal dialog with an embedded browser and loads a hosted payment page using
 * a token, the amount and an optional dark theme. It then polls a field on that page for the
 * outcome. On a success status it sends a sale request with the returned payment token and zip and
 * stores the response fields; ProcessPaymentAndReturn turns them into JSON payment data once the
 * dialog closes. The result object and the D_ fields are shared by the UI thread and a background
 * polling task, so each payment resets them before the dialog opens.
 */
using Newtonsoft.Json.Linq;
using PropertyTools.DataAnnotations;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Threading.Tasks;
using Cymenia.Domain.Models.Settings;
using Cymenia.Domain.Models.Tickets;
using Cymenia.Infrastructure;
using Cymenia.Infrastructure.Helpers;
using Cymenia.Infrastructure.Settings;
using Cymenia.Persistance.Data;
using Cymenia.Services.Common;
using Cymenia.Services;
using Cymenia.Services.Common.Payment;
using CefSharp;
using CefSharp.Wpf;
using OpenObserveLogger;
using System.Net.Http;
using System.Net;

namespace Cymenia.Modules.DejavooManualController
{
    /// <summary>
    /// Exported through MEF as an IPaymentController, so the host discovers it and supplies the
    /// three constructor dependencies.
    /// </summary>
    [Export(typeof(IPaymentController))]
    public class DejavooManualController : IPaymentController
    {
        private readonly IDialogService _dialogService;
        private readonly ISettingService _settingService;
        /// <summary>
        /// Created fresh for each payment. The dialog's Cancel callback and the polling task write
        /// its ErrorMessage, and ProcessPaymentAndReturn returns it after ShowDialog returns.
        /// </summary>
        private PaymentControllerResult _paymentControllerResult;
        private readonly DejavooManualControllerSettings _settings;
        private readonly OpenObserveClient _logClient;
        /// <summary>
        /// Amount of the current payment; the polling task reads it to build both the page URL and
        /// the sale amount in cents.
        /// </summary>
        private decimal processAmount = 0;
        /// <summary>
        /// Zero blocks card payments. It is set to 1 from a local add-on record, then replaced by
        /// the remote registration count once the background check succeeds.
        /// </summary>
        private int dejavooLicense = 0;
        private bool darkMode = false;
        private static  string _baseUrl = "https://licenses.example/customer-licenses/";
        private static string _licenseKey = "DejavooManual";
        public string licenseEmail = "";
        /// <summary>
        /// Response fields of the last successful sale, written from the background task and
        /// serialized into the payment data.
        /// </summary>
        private string D_transactionReferenceId = "";
        private string D_transactionId = "";
        private string D_transactionNumber = "";
        private string D_batchNumber = "";
        private string D_customFee = "";
        private string D_responseApprovalCode  = "";
        private string D_RRN  = "";
        /// <summary>
        /// Unlike the other response fields, this one is not cleared at the start of a payment, so
        /// it keeps the value from the last successful sale.
        /// </summary>
        private string D_TPN = "";

        [ImportingConstructor]
        public DejavooManualController(IDialogService dialogService, ISettingService settingService, DejavooManualControllerSettings settings)
        {
            _dialogService = dialogService;
            _settingService = settingService;
            _settings = settings;
            _logClient = new OpenObserveClient(
            "https://logs.example",
            "vendor-org",
            "dejavoo_manual",
            Environment.GetEnvironmentVariable("OPENOBSERVE_USERNAME"),
            Environment.GetEnvironmentVariable("OPENOBSERVE_PASSWORD")
        );


            // Any add-on license record with this name marks the module as licensed locally;
            // several matching records set the same flag.
            var licensed = Dao.Query<AddonLicense>().ToList();
            foreach (var licenses in licensed)
            {
                if (licenses.Name == "DejavooManual")
                {
                    dejavooLicense = 1;
                }
                
            }

            darkMode = LocalSettings.IsDarkTheme;
            licenseEmail = _settingService.ProgramSettings.UserName;

            // Fire-and-forget: until this finishes, the local flag above decides, and its result
            // (possibly 0) replaces it afterwards.
            _ = Task.Run(() => CheckLicenseAsync());
            
        }

        /// <summary>
        /// Replaces the license flag with the remote count only when the connectivity probe reports
        /// a connection. With no connection, or on any exception, the current value stays.
        /// </summary>
        private async Task CheckLicenseAsync()
{
    try
    {
        if (await IsInternetAvailableAsync())
        {
            dejavooLicense = await GetValidLicenseRegistrationNumbers(licenseEmail);
        }
        else
        {
            Console.WriteLine("No internet connection. Cannot validate license.");
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine("License check failed: " + ex.Message);
    }
}
        public int IsPreAuth()
        {
            return 0;
        }

        public PaymentControllerResult ProcessAccountPayment(string paymentTypeName, string accountName, string accountTaxNo, string documentNo, decimal amount, int type)
        {
            return new PaymentControllerResult();
        }

        /// <summary>
        /// Creates a new telemetry client for each tracked event. It carries the app key as user, a
        /// session id from the current file time, and the market user, machine id and executing
        /// assembly file version as properties.
        /// </summary>
        private TelemetryClient CreateClient()
        {
            return  new TelemetryClient{InstrumentationKey = "YOUR_INSTRUMENTATION_KEY",
                                        Context = { User = { Id = _settingService.ProgramSettings.AppKey}
                                                     , Session = { Id = SystemTime.Now.ToFileTime().ToString() }
                                                     , Properties = { 
                                                                      ["MarketUserName"] = _settingService.ProgramSettings.UserName,
                                                                      ["ClientKey"] = LocalSettings.MachineId,
                                                                      ["CymeniaPOSVersion"] =FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion}}};
        }
        protected IProgramSetting GetGlbSetting(string settingName)
        {
            return _settingService.ReadGlobalSetting(settingName);
        }
        
        /// <summary>
        /// Runs on the caller's thread, and ShowDialog blocks until the dialog is closed. It
        /// returns an empty result when the controller is disabled or the payment type is not the
        /// configured credit-card name. The caller detects failure through ErrorMessage.
        /// </summary>
        public PaymentControllerResult ProcessPaymentAndReturn(Ticket ticket, string paymentTypeName, string accountName, decimal amount, decimal tenderedAmount, PaymentPersistor persistor)
        {
            
            _paymentControllerResult = new PaymentControllerResult();
            processAmount = amount;
            D_transactionReferenceId  = "";
            D_transactionId  = "";
            D_transactionNumber  = "";
            D_batchNumber  = "";
            D_customFee = "";
            D_responseApprovalCode  = "";
            D_RRN  = "";
            if (!_settings.LSettings.EnableController)
            {
                return _paymentControllerResult;
            }
            
            // Only the configured credit-card payment type opens the dialog; any other type falls
            // through to an empty result.
            if (paymentTypeName == _settings.GSettings.CreditCardPaymentTypeName)
            {
                if (dejavooLicense == 0)
                {
                    _paymentControllerResult.ErrorMessage = "Please Check Your Dejavoo License";                    
                    return _paymentControllerResult;
                }
                
                DejavooManualDialog dialog = new DejavooManualDialog();
                dialog.Owner = Application.Current.MainWindow;

                var viewModel = new DejavooManualViewModel
                {
                    DisplayProgress = false,
                    
                ExternalMethod = (complete) => {
                    // Hands the dialog's browser and the completion callback to
                    // TransactionProgress, which does its work on a background task.
                    TransactionProgress(dialog.Browser, complete);
                },
                    
                CloseDialog = () => dialog.Dispatcher.Invoke(() => dialog.Close()),

                Cancel = () =>
                {
                    
                        // Cancel only records the error; the payment data below is still built
                        // from whatever response fields are set.
                        _paymentControllerResult.ErrorMessage =  "Cancelled";
                        dialog.Close();
                    
                }
                };
                dialog.DataContext = viewModel;
                dialog.ShowDialog();
                
                
                
                // Built after failures and cancels too; in that case the fields hold the empty
                // strings set above, with TPN excepted.
                JObject paymentData = new JObject(
                 new JProperty("TransactionReferenceId", D_transactionReferenceId),
                 new JProperty("TransactionId", D_transactionId),
                 new JProperty("TransactionNumber", D_transactionNumber),
                 new JProperty("BatchNumber", D_batchNumber),
                 new JProperty("TPN", D_TPN),
                 new JProperty("ResponseApprovalCode", D_responseApprovalCode),
                 new JProperty("RRN", D_RRN)
              );
              _paymentControllerResult.PaymentData = paymentData.ToString();
              return _paymentControllerResult;
            }

            return _paymentControllerResult;
        }


    
          /// <summary>
          /// Loads the payment page and polls it on a thread-pool task so the modal dialog stays
          /// responsive. Every exit path calls complete: load timeout, a recognized or unrecognized
          /// status, poll timeout, or an exception.
          /// </summary>
          public void TransactionProgress(ChromiumWebBrowser browser, Action complete)
          {
              // Captures this payment's result. Later branches write _paymentControllerResult
              // directly, which is the same object unless another payment has started.
              var paymentResult = _paymentControllerResult;
              _ = Task.Run(() =>
              {
                  try
                  {
           
                      var pageLoaded = new System.Threading.ManualResetEventSlim(false);

              
                      // Attached before the address is set so the end of loading cannot be missed;
                      // the handler is not removed afterwards.
                      browser.LoadingStateChanged +=  (sender, args) =>
                      {
                          if (!args.IsLoading)
                          {
                              pageLoaded.Set();
                          }
                      };

                      string dark = "";
                      if (darkMode)
                      {
                          dark = "&theme=dark";
                      }
                      string token =  _settings.GSettings.EcomToken;
                      _logClient.SendLogAsync("INFO","Manual Sale Token " + (string.IsNullOrEmpty(token) ? "missing" : "set"), licenseEmail);
                      
                      browser.Dispatcher.Invoke(() =>
                      {
                          // Example: amount 12.5 with dark mode gives
                          // ...?token=T&theme=dark&amount=12.5. The invariant culture keeps a
                          // decimal point whatever the machine locale.
                          browser.Address =   "https://payments.example/?token=" + token + dark + "&amount=" + processAmount.ToString(System.Globalization.CultureInfo.InvariantCulture);
                      });
              
 
                      // Waits up to 20 seconds for the page to finish loading.
                      if (!pageLoaded.Wait(20000))
                      {
                          Console.WriteLine("Sayfa yüklenemedi (timeout)");
                          paymentResult.ErrorMessage = "Payment page could not be loaded (timeout)";
                          complete(); 
                          return;
                      }
              
                 
                      // i counts milliseconds in 500 ms steps, so there are at most 2,400 polls
                      // (about 20 minutes), plus the time each script evaluation takes.
                      for (int i = 0; i < 1200000; i += 500)
                      {
                          // Optional chaining returns undefined, seen as a null result, while the
                          // element is absent, so polling simply continues.
                          var jsTask = browser.EvaluateScriptAsync("document.getElementById('paymentStatus')?.value");
                  
                          jsTask.Wait();
                  
                          if (jsTask.Result.Success && jsTask.Result.Result != null)
                          {
                              string result = jsTask.Result.Result.ToString();

                              if (!string.IsNullOrEmpty(result))
                              {
                                  Console.WriteLine("Input değişti: " + result);
                                  _logClient.SendLogAsync("INFO","Manual Sale Input Changed " + result, licenseEmail);
                                 
                                  // The status is semicolon-separated: a header, then a payload.
                                  // For success the payload is expected as paymentToken;zip.
                                  string[] parts = result.Split(';');
                                  string header = parts[0].Trim().ToLower();
                                 
                                  switch (header)
                                  {
                                           case "success":
                                               if (parts.Length > 1)
                                               {
                                                   string tpn = _settings.LSettings.TPN;
                                                   string ecomToken = _settings.GSettings.EcomToken;
                                                   // Random 18-digit reference id for the sale request.
                                                   string referenceIdGuid = GenerateNumericGuid(18);
                                           
                                                   string paymentTokenId = parts[1];
                                                   string zip = parts[2];
                                                   var transactSale = new TransactSaleRequest();
                                                   // Example: 12.34 becomes 1234. The comma replacement
                                                   // covers cultures that format with a decimal comma,
                                                   // and a sub-cent amount such as 12.345 keeps a
                                                   // fraction (1234.5).
                                                   string amountInCents = Convert.ToDouble(processAmount*100).ToString().Replace(",",".");
                                                   IposTransactResponse response = transactSale.SendRequest(tpn, referenceIdGuid, paymentTokenId, zip,  amountInCents, licenseEmail, ecomToken);
                                                   _logClient.SendLogAsync("INFO","Manual Sale Finished " + response.IsSuccessful.ToString() , licenseEmail);
                                                   
                                                   // Only a successful response fills the fields that
                                                   // ProcessPaymentAndReturn serializes and records a
                                                   // telemetry event.
                                                   if(response.IsSuccessful)
                                                   {
                                                         D_transactionReferenceId = response.TransactionReferenceId;
                                                         D_transactionId  = response.TransactionId;
                                                         D_transactionNumber  = response.TransactionNumber;
                                                         D_batchNumber  = response.BatchNumber;
                                                         D_TPN = tpn;
                                                         D_responseApprovalCode  = response.ResponseApprovalCode;
                                                         D_RRN  = response.Rrn;
                                           
                                                                     var client = CreateClient(); 
                                                        
                                                                     client.TrackEvent("Dejavoo Transaction", new Dictionary<string,
                                                                     string> { { "Phase", "Manual Sale" }, { "PaymentType" , "" }, { "EntryMode" , "" }, { "Merchant" , licenseEmail } }, new Dictionary<string, double> { { "Amount", Convert.ToDouble(processAmount) } });
                                                         
                                                   }else
                                                   {
                                                       // The error text arrives percent-encoded and is
                                                       // decoded before it becomes the result's message.
                                                       string errorMessageText = Uri.UnescapeDataString(response.ErrorMessageText);
                        
                        
                                                         var logData = new Dictionary<string, object>
                                                         {
                                                            { "RequestType", "Tip Adjust" },
                                                            { "Amount", Convert.ToDouble(processAmount) },
                                                            { "EntryMode" , "" },
                                                            { "PaymentType", errorMessageText}
                                                         };

                                                         _logClient.SendLogAsync("ERROR", "Manual Sale Failed Last Step", licenseEmail, logData);
                                                         _paymentControllerResult.ErrorMessage = errorMessageText;
                                                   }

                                               }
                                               break;

                                           case "error":
                                               // An error status without a payload becomes "Unknown
                                               // error".
                                               string message = parts.Length > 1 ? parts[1] : "Unknown error";
                                               _paymentControllerResult.ErrorMessage = message;
                                               break;

                                           default:
                                               // Any other non-empty header is treated as a final
                                               // failure, so the page must leave the field empty
                                               // until it has a final status.
                                               _paymentControllerResult.ErrorMessage = "Unrecognized status: " + header;
                                               break;
                                  }
                        
                                  complete();
                                  return;
                              }
                          }
                  
                          System.Threading.Thread.Sleep(500);
                      }
              
                      // Reached only after every poll returned an empty or missing value.
                      paymentResult.ErrorMessage = "Payment page timed out";
                      complete();
                  }
                  catch (Exception ex)
                  {
                      Console.WriteLine("Hata: " + ex.Message);
                      paymentResult.ErrorMessage = ex.Message;
                      complete();     
                  }
              });
          }

   
      /// <summary>
      /// Appends the decimal form of random 64-bit values (1 to 20 digits each) until at least
      /// length digits exist, then truncates. Example: for length 18, a first value of 9876543210
      /// gives 10 digits, so a second value is appended and the first 18 digits are returned. Zero
      /// or a negative length throws.
      /// </summary>
      public static string GenerateNumericGuid(int length = 20)
      {
          if (length <= 0)
              throw new ArgumentException("Length must be positive");

          var sb = new System.Text.StringBuilder(length);
          using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
          {
              while (sb.Length < length)
              {
                  byte[] bytes = new byte[8];
                  rng.GetBytes(bytes);
                  ulong value = BitConverter.ToUInt64(bytes, 0);
                  sb.Append(value.ToString());
              }
          }

          return sb.ToString().Substring(0, length);
      }

      public string ClosePaymentScreenAndReturn(Ticket ticket)
        {
            return "";
        }
        /// <summary>
        /// Rejects a calculation once any part of the ticket is paid, i.e. when the remaining
        /// amount differs from the ticket sum. A non-empty return is the refusal message; an empty
        /// string allows it.
        /// </summary>
        public string ProcessCalculationSelectorAndReturn(Ticket ticket, CalculationSelector calculationSelector)
        {
            if (ticket.RemainingAmount != ticket.GetSum())
                return "Ödemesi alınmış belgeye hesaplama eklenemez.";
            return "";
        }

        public bool SupportsTipAdjustment()
        {
            return false;
        }

        public TipAdjustmentResult AdjustTipAndReturn(Ticket ticket, Payment payment, decimal tipAmount, string paymentData, Action<string> updateProgress)
        {
            return new TipAdjustmentResult() {ErrorMessage = "Not Supported"};
        }

        public IEnumerable<string> GetProcessingScreenCommands()
        {
            return Enumerable.Empty<string>();
        }
        public void HandleProcessingScreenCommand(string commandName, object context)
        {
        }
        public void PaymentProcessed(Ticket ticket, Payment payment, string accountName, decimal tenderedAmount)
        {
           
        }
        
        /// <summary>
        /// Runs synchronously despite the async signature, because the blocking web request happens
        /// on the calling thread. Returns the JSON count field; an empty response, a missing count
        /// or any error gives 0.
        /// </summary>
        public async Task<int> GetValidLicenseRegistrationNumbers(string licenseEmail)
        {
            try
            {
                string jsonContent = FetchLicenseData( licenseEmail);
                if (string.IsNullOrEmpty(jsonContent))
                    return 0;
                JObject jsonObject = JObject.Parse(jsonContent);
                var result = Convert.ToInt32(jsonObject["count"]);
               
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Hata oluştu: " + ex.Message);
                return 0;
            }
        }
        
        
        /// <summary>
        /// Treats any response other than 204 No Content as connected; only a thrown exception
        /// gives false.
        /// </summary>
        private async Task<bool> IsInternetAvailableAsync()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    using (var response = await client.GetAsync("https://google.com"))
                    {
                        return response.StatusCode != HttpStatusCode.NoContent;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the query from the escaped email (null is sent as empty) and the fixed license
        /// key, accepts gzip, and times out after 10 seconds. Returns the body, or null for a
        /// status of 400 or above or on any exception.
        /// </summary>
        private static string FetchLicenseData(string licenseEmail)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"{_baseUrl}?format=json&license_email={Uri.EscapeDataString(licenseEmail ?? "")}&license_key={_licenseKey}");
            request.AutomaticDecompression = DecompressionMethods.GZip;
            request.Timeout = 10000; 

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if ((int)response.StatusCode >= 400)
                    {
                        return null;
                    }

                    using (Stream responseStream = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(responseStream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception )
            {
                return null;
            }
        }
    }
}
