/*
 * Checks DejavooManualControllerSettings against the in-memory SettingService, the module's JSON
 * file and the in-memory Dao. It covers the default card payment type, global settings stored
 * under the DejavooManual_ prefix and read back, local settings that default without a file and
 * reload after saving, and payment type names loaded before editing. Every settings object here
 * shares one SettingService, so a second object sees what the first saved.
 */
using System;
using System.IO;
using Cymenia.Domain.Models.Tickets;
using Cymenia.Infrastructure.Settings;
using Cymenia.Modules.DejavooManualController;
using Cymenia.Persistance.Data;
using Cymenia.Services;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// xUnit creates a new test class instance per test, so each test starts with an empty settings
    /// store.
    /// </summary>
    private readonly SettingService _settingService = new SettingService();

    private DejavooManualControllerSettings CreateSettings()
    {
        return new DejavooManualControllerSettings { SettingService = _settingService };
    }

    [Fact]
    public void CardPaymentTypeDefaultsToCreditCard()
    {
        Assert.Equal("Credit Card", CreateSettings().GSettings.CreditCardPaymentTypeName);
    }

    [Fact]
    public void GlobalSettingsAreSavedUnderTheModulePrefixAndReadBack()
    {
        var settings = CreateSettings();
        settings.GSettings.CreditCardPaymentTypeName = "Visa";
        settings.GSettings.EcomToken = "ecom-token";
        settings.SaveGlobalSettings(settings.GSettings);

        // The test expects these exact keys, prefix plus name; note CreditCardPaymentName differs
        // from the property name CreditCardPaymentTypeName.
        Assert.Equal("Visa", _settingService.ReadGlobalSetting("DejavooManual_CreditCardPaymentName").StringValue);
        Assert.Equal("ecom-token", _settingService.ReadGlobalSetting("DejavooManual_EcomToken").StringValue);
        // A second settings object over the same service must load its values from the stored
        // settings rather than from the first object.
        var reloaded = CreateSettings().GSettings;
        Assert.Equal("Visa", reloaded.CreditCardPaymentTypeName);
        Assert.Equal("ecom-token", reloaded.EcomToken);
    }

    [Fact]
    public void LocalSettingsComeFromTheModuleFileAndDefaultWithoutOne()
    {
        // DocumentPath is static; pointing it at a new empty temp directory means no module file
        // exists yet, so the defaults checked next come from no file.
        LocalSettings.DocumentPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(LocalSettings.DocumentPath);
        var settings = CreateSettings();
        Assert.False(settings.LSettings.EnableController);
        Assert.Null(settings.LSettings.TPN);

        settings.LSettings.EnableController = true;
        settings.LSettings.TPN = "TPN000042";
        // Writes LocalSettingObject as JSON to the module's file in DocumentPath, which the new
        // settings object below reads back.
        settings.SaveLocalSettings();

        var reloaded = CreateSettings().LSettings;
        Assert.True(reloaded.EnableController);
        Assert.Equal("TPN000042", reloaded.TPN);
    }

    [Fact]
    public void PaymentTypeNamesAreReadFromTheDatabaseBeforeEditing()
    {
        // Dao keeps records in a static list for the whole test run, so other payment types may
        // also be present; hence Contains rather than an exact match.
        Dao.Save(new PaymentType { Name = "Gift Card" });
        var settings = CreateSettings();

        settings.BeforeEditingGlobalSettings();

        Assert.Contains("Gift Card", settings.GSettings.PaymentTypeNames);
    }
}
