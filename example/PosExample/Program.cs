// Plays the Cymenia POS: creates the plug-in's classes with the host stand-in's services and
// calls them as the POS does while a ticket is paid, printing each answer.
using System;
using System.IO;
using Cymenia.Domain.Models.Tickets;
using Cymenia.Infrastructure.Settings;
using Cymenia.Modules.DejavooManualController;
using Cymenia.Persistance.Data;
using Cymenia.Services;
using Cymenia.Services.Common.Payment;

namespace PosExample
{
    internal static class Program
    {
        private static void Main()
        {
            // Points the document folder at a temp subfolder and creates it before any payment
            // type is saved, so the example writes nothing into a real install.
            LocalSettings.DocumentPath = Path.Combine(Path.GetTempPath(), "CymeniaPosExample");
            Directory.CreateDirectory(LocalSettings.DocumentPath);
            // Saves three payment types so the settings below have names to list and to pick the
            // card type from.
            foreach (var name in new[] { "Cash", "Credit Card", "Voucher" })
                Dao.Save(new PaymentType { Name = name });
            // Gives the settings service a user name and app key before the plug-in settings are
            // built on it.
            var settingService = new SettingService();
            settingService.ProgramSettings.UserName = "cashier@pos.example";
            settingService.ProgramSettings.AppKey = "example-app-key";

            var settings = new DejavooManualControllerSettings { SettingService = settingService };
            // Runs before GSettings is read, just as the host does before showing global settings.
            settings.BeforeEditingGlobalSettings();
            Console.WriteLine("Payment types: " + string.Join(", ", settings.GSettings.PaymentTypeNames));
            Console.WriteLine("Card payment type: " + settings.GSettings.CreditCardPaymentTypeName);
            settings.GSettings.EcomToken = "example-ecom-token";
            // Global settings are saved after the e-commerce token is set; local settings then
            // enable the controller with a terminal number.
            settings.SaveGlobalSettings(settings.GSettings);
            settings.LSettings.EnableController = true;
            settings.LSettings.TPN = "EXAMPLETPN01";
            settings.SaveLocalSettings();

            // The plug-in never calls the dialog service, so the example hands in none
            var controller = new DejavooManualController(null, settingService, settings);
            var ticket = new Ticket();
            // The ticket has one order of 12.50 × 2 and one payment of 5 already taken.
            ticket.Orders.Add(new Order { Price = 12.50m, Quantity = 2 });
            ticket.Payments.Add(new Payment { Amount = 5 });
            Console.WriteLine("Calculation on a paid ticket: " + controller.ProcessCalculationSelectorAndReturn(ticket, new CalculationSelector()));
            Console.WriteLine("Tip adjustment: " + controller.AdjustTipAndReturn(ticket, ticket.Payments[0], 1, "", null).ErrorMessage);
            try
            {
                // Charges the ticket's remaining amount on the card payment type, passing it for
                // both amount arguments.
                var result = controller.ProcessPaymentAndReturn(ticket, settings.GSettings.CreditCardPaymentTypeName, "", ticket.RemainingAmount, ticket.RemainingAmount, new PaymentPersistor());
                Console.WriteLine("Card payment: " + (result.ErrorMessage ?? result.PaymentData));
            }
            catch (Exception ex)
            {
                // Any exception is printed, so the example still ends normally.
                Console.WriteLine("Card payment could not run (the dialog needs WPF): " + ex.Message);
            }
        }
    }
}
