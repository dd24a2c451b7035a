using System;
using Xunit;

public class TransactSaleRequestTests : IDisposable
{
    private readonly IposTransactGateway _gateway = new IposTransactGateway(LoopbackServer.FreePort());

    public TransactSaleRequestTests()
    {
        Environment.SetEnvironmentVariable("IPOS_TRANSACT_URL", _gateway.Url + "api/v2/iposTransact");
    }

    public void Dispose()
    {
        _gateway.Dispose();
    }

    [Fact]
    public void ApprovedSaleComesBackWithTheGatewaysTransaction()
    {
        var response = new TransactSaleRequest().SendRequest("TPN000042", "123456789012345678", "payment-token", "10001", "2500", "cashier@pos.example", "ecom-token");

        Assert.True(response.IsSuccessful);
        Assert.Equal("123456789012345678", response.TransactionReferenceId);
        Assert.Equal("2500", response.Amount);
        Assert.False(string.IsNullOrEmpty(response.TransactionId));
        Assert.False(string.IsNullOrEmpty(response.ResponseApprovalCode));
        Assert.False(string.IsNullOrEmpty(response.Rrn));
    }

    [Fact]
    public void RefusedSaleGivesTheGatewaysFieldMessages()
    {
        var response = new TransactSaleRequest().SendRequest("TPN000042", "123456789012345678", "payment-token", "10001", "2500.5", "cashier@pos.example", "ecom-token");

        Assert.False(response.IsSuccessful);
        Assert.Equal("transactionRequest.amount: Amount must be a positive whole number of cents", response.ErrorMessageText);
    }

    [Fact]
    public void UnreachableGatewayFailsTheRequest()
    {
        // FreePort stops its probe listener before returning, so no server listens on this port
        // and the request cannot connect.
        Environment.SetEnvironmentVariable("IPOS_TRANSACT_URL", "http://127.0.0.1:" + LoopbackServer.FreePort() + "/");

        var error = Assert.Throws<Exception>(() => new TransactSaleRequest().SendRequest("TPN000042", "1", "payment-token", "10001", "2500", "", "ecom-token"));
        Assert.StartsWith("HTTP request failed", error.Message);
    }
}
