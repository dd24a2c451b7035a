// Stand-in for the Cymenia POS host program (domain models): a plain stand-in with only the
// members that the plug-in calls, and the records they are computed from.
using System.Collections.Generic;
using System.Linq;

namespace Cymenia.Domain.Models.Tickets
{
    public class Order
    {
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
    }

    public class Payment
    {
        public decimal Amount { get; set; }
    }

    public class Ticket
    {
        public List<Order> Orders { get; } = new List<Order>();
        public List<Payment> Payments { get; } = new List<Payment>();

        public decimal RemainingAmount => GetSum() - Payments.Sum(x => x.Amount);

        public decimal GetSum()
        {
            return Orders.Sum(x => x.Price * x.Quantity);
        }
    }

    public class CalculationSelector
    {
    }

    public class PaymentType
    {
        public string Name { get; set; }
    }
}

namespace Cymenia.Domain.Models.Settings
{
    public class AddonLicense
    {
        public string Name { get; set; }
    }

    public interface IProgramSetting
    {
        string StringValue { get; set; }
    }

    public class ProgramSetting : IProgramSetting
    {
        public string StringValue { get; set; }
    }
}
