/*
 * Defines the JSON shape of a sale request. The root object holds merchant authentication,
 * transaction details, AVS data, preferences and a Google Pay field. Newtonsoft writes each member
 * under the exact key given in its attribute. TransactSaleRequest fills one instance per sale and
 * serializes it with nulls included, so unset members such as GooglePay are sent as JSON null.
 */
using Newtonsoft.Json;


    public class IposTransactRequest
    {


        [JsonProperty("merchantAuthentication")]
        public MerchantAuthentication MerchantAuthentication { get; set; }

        [JsonProperty("transactionRequest")]
        public TransactionRequest TransactionRequest { get; set; }

        [JsonProperty("GooglePay")]
        public string GooglePay { get; set; }

        [JsonProperty("Avs")]
        public Avs Avs { get; set; }

            /// <summary>
            /// Serialized under the key exactly as written in the attribute, not under the property
            /// name, so changing that string changes the field the endpoint receives.
            /// </summary>
            [JsonProperty("prefereces")]
        public Preferences Preferences { get; set; }

   
    }

    public class MerchantAuthentication
    {
        [JsonProperty("merchantId")]
        public string MerchantId { get; set; }

        [JsonProperty("transactionReferenceId")]
        public string TransactionReferenceId { get; set; }



    }
    public class TransactionRequest
    {   
        /// <summary>
        /// TransactSaleRequest always sets this to 1 for the requests it builds.
        /// </summary>
        [JsonProperty("transactionType")]
        public int TransactionType { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }
        
        [JsonProperty("paymentTokenId")]
        public string PaymentTokenId { get; set; }



        [JsonProperty("applySteamSettingTipFeeTax")]
        public bool ApplySteamSettingTipFeeTax { get; set; }

    }
    public class Preferences
    {
    
        [JsonProperty("eReceipt")]
        public bool EReceipt { get; set; }


        [JsonProperty("customerName")]
        public string CustomerName { get; set; }

        [JsonProperty("customerEmail")]
        public string CustomerEmail { get; set; }

        [JsonProperty("customerMobile")]
        public string CustomerMobile { get; set; }

    }
    public class Avs
    {
        [JsonProperty("StreetNo")]
        public string StreetNo { get; set; }

        [JsonProperty("Zip")]
        public string Zip { get; set; }

    }
