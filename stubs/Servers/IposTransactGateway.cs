// Stand-in for the Dejavoo iPOS Transact gateway (not reachable here): a small working gateway
// on loopback. It checks a sale as iPOS Transact takes it, answers each fault as
// {"errors":[{"field","message"}]} and approves a sale without faults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Newtonsoft.Json.Linq;

public class IposTransactGateway : LoopbackServer
{
    private readonly Random _random = new Random();
    private int _transactionNumber;

    public IposTransactGateway(int port) : base(port)
    {
    }

    protected override (int Status, object Answer) Handle(HttpListenerRequest request, string body)
    {
        var sale = JObject.Parse(body);
        var errors = new List<object>();
        if (string.IsNullOrEmpty(request.Headers["token"]))
            errors.Add(new { field = "token", message = "Token is required" });
        if (string.IsNullOrEmpty((string)sale.SelectToken("merchantAuthentication.merchantId")))
            errors.Add(new { field = "merchantAuthentication.merchantId", message = "Merchant id is required" });
        if (string.IsNullOrEmpty((string)sale.SelectToken("transactionRequest.paymentTokenId")))
            errors.Add(new { field = "transactionRequest.paymentTokenId", message = "Payment token id is required" });
        var amount = (string)sale.SelectToken("transactionRequest.amount");
        if (!long.TryParse(amount, NumberStyles.None, CultureInfo.InvariantCulture, out var cents) || cents <= 0)
            errors.Add(new { field = "transactionRequest.amount", message = "Amount must be a positive whole number of cents" });
        if (errors.Count > 0)
            return (400, new { errors });

        _transactionNumber++;
        return (200, new
        {
            iposhpresponse = new
            {
                responseCode = "200",
                responseMessage = "Approved",
                transactionReferenceId = (string)sale.SelectToken("merchantAuthentication.transactionReferenceId"),
                transactionType = (string)sale.SelectToken("transactionRequest.transactionType"),
                amount,
                transactionId = Guid.NewGuid().ToString("N"),
                responseApprovalCode = _random.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture),
                rrn = DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture) + _transactionNumber.ToString("D6", CultureInfo.InvariantCulture),
                transactionNumber = _transactionNumber.ToString(CultureInfo.InvariantCulture),
                batchNumber = "1"
            }
        });
    }
}
