/*
 * Models the two bodies the payment endpoint returns: a success body nested under a wrapper key,
 * or an error body listing field and message pairs. SendAsync deserializes one or the other
 * depending on the response text. It reports failures by returning an IposTransactResponse with
 * IsSuccessful false and ErrorMessages filled, rather than by throwing. The JSON-ignored members
 * carry that locally computed status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

public class IposTransactResponseWrapper
{
    [JsonProperty("iposhpresponse")]
    public IposTransactResponse IposTransactResponse { get; set; }
}


public class IposTransactResponse
{
    [JsonProperty("responseCode")]
    public string ResponseCode { get; set; }

    [JsonProperty("responseMessage")]
    public string ResponseMessage { get; set; }


    [JsonProperty("errResponseCode")]
    public string ErrResponseCode { get; set; }

    [JsonProperty("errResponseMessage")]
    public string ErrResponseMessage { get; set; }


    /// <summary>
    /// Defaults to true, so a response deserialized from a success body counts as successful; only
    /// the failure results SendAsync builds itself set it false.
    /// </summary>
    [JsonIgnore]
    public bool IsSuccessful { get; set; } = true;

    [JsonIgnore]
    public List<string> ErrorMessages { get; set; } = new List<string>();

    /// <summary>
    /// Joins the messages with comma and space, e.g. ["amount: required", "zip: invalid"] gives
    /// "amount: required, zip: invalid"; a null or empty list yields an empty string.
    /// </summary>
    [JsonIgnore]
    public string ErrorMessageText => string.Join(", ", ErrorMessages ?? new List<string>());

    [JsonProperty("transactionReferenceId")]
    public string TransactionReferenceId { get; set; }

    [JsonProperty("transactionType")]
    public string TransactionType { get; set; }

    [JsonProperty("transactionId")]
    public string TransactionId { get; set; }

    [JsonProperty("amount")]
    public string Amount { get; set; }

    [JsonProperty("responseApprovalCode")]
    public string ResponseApprovalCode { get; set; }


    [JsonProperty("rrn")]
    public string Rrn { get; set; }


    
    [JsonProperty("transactionNumber")]
    public string TransactionNumber { get; set; }

    [JsonProperty("batchNumber")]
    public string BatchNumber { get; set; }


}
public class IposErrorResponse
{
    [JsonProperty("errors")]
    public List<IposError> Errors { get; set; }
}
public class IposError
{
    [JsonProperty("field")]
    public string Field { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }
}


public class IposException : Exception
{
    public IposErrorResponse ErrorResponse { get; }

    public IposException(string message, IposErrorResponse errorResponse)
        : base(message)
    {
        ErrorResponse = errorResponse;
    }
}
