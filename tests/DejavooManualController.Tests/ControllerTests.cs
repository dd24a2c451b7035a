/*
 * Exercises the parts of the Dejavoo manual payment controller that need no terminal or gateway.
 * These are the refusal of calculations on a paid ticket, the unsupported tip adjustment, the
 * empty answers of the other payment calls, a licence count of zero and the numeric reference ids.
 * The controller is built over an in-memory SettingService whose user name is set. It gets a
 * settings object sharing that service and null for the dialog service.
 */
using System;
using System.Threading.Tasks;
using Cymenia.Domain.Models.Tickets;
using Cymenia.Modules.DejavooManualController;
using Cymenia.Services;
using Xunit;

public class ControllerTests
{
    private readonly DejavooManualController _controller;

    /// <summary>
    /// xUnit builds a new instance of this class for each test, so every test gets its own
    /// controller and its own settings store.
    /// </summary>
    public ControllerTests()
    {
        var settingService = new SettingService();
        settingService.ProgramSettings.UserName = "cashier@pos.example";
        _controller = new DejavooManualController(null, settingService, new DejavooManualControllerSettings { SettingService = settingService });
    }

    /// <summary>
    /// The one order sums to 12.50 × 2 = 25.00, and each argument adds a payment: CreateTicket(5)
    /// leaves RemainingAmount at 20, while CreateTicket() has no payments at all.
    /// </summary>
    private static Ticket CreateTicket(params decimal[] payments)
    {
        var ticket = new Ticket();
        ticket.Orders.Add(new Order { Price = 12.50m, Quantity = 2 });
        foreach (var amount in payments)
            ticket.Payments.Add(new Payment { Amount = amount });
        return ticket;
    }

    [Fact]
    public void CalculationIsRefusedOnlyOnATicketThatHasPayments()
    {
        Assert.Equal("Ödemesi alınmış belgeye hesaplama eklenemez.", _controller.ProcessCalculationSelectorAndReturn(CreateTicket(5), new CalculationSelector()));
        Assert.Equal("", _controller.ProcessCalculationSelectorAndReturn(CreateTicket(), new CalculationSelector()));
    }

    [Fact]
    public void TipAdjustmentIsNotSupported()
    {
        // The single payment of 25 equals the 25.00 sum, so this ticket is fully paid and its
        // RemainingAmount is 0.
        var ticket = CreateTicket(25);

        Assert.False(_controller.SupportsTipAdjustment());
        Assert.Equal("Not Supported", _controller.AdjustTipAndReturn(ticket, ticket.Payments[0], 2, "", null).ErrorMessage);
    }

    [Fact]
    public void TheOtherPaymentCallsAnswerEmpty()
    {
        // The account payment is expected to return a result object with both fields null, not an
        // error message.
        var account = _controller.ProcessAccountPayment("Credit Card", "", "", "", 10, 0);

        Assert.Equal(0, _controller.IsPreAuth());
        Assert.Null(account.ErrorMessage);
        Assert.Null(account.PaymentData);
        Assert.Equal("", _controller.ClosePaymentScreenAndReturn(CreateTicket()));
        Assert.Empty(_controller.GetProcessingScreenCommands());
    }

    [Fact]
    public async Task LicenceCountIsZeroWhenTheLicenceServerCannotBeReached()
    {
        Assert.Equal(0, await _controller.GetValidLicenseRegistrationNumbers("cashier@pos.example"));
    }

    [Fact]
    public void ReferenceIdsAreNumericOfTheAskedLength()
    {
        // Eighteen characters, all digits, are expected; a length of 0 is expected to throw
        // ArgumentException.
        Assert.Matches("^[0-9]{18}$", DejavooManualController.GenerateNumericGuid(18));
        Assert.Throws<ArgumentException>(() => DejavooManualController.GenerateNumericGuid(0));
    }
}
