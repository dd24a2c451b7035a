// Stand-in for the Cymenia POS host program (services and the payment plug-in contract): a
// plain stand-in with only the members that the plug-in calls. Global settings are kept in
// memory; a module's local settings live in its JSON file, as the host keeps them.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using Cymenia.Domain.Models.Settings;
using Cymenia.Infrastructure.Settings;
using Newtonsoft.Json;

namespace Cymenia.Services
{
    public class ProgramSettings
    {
        public string UserName { get; set; }
        public string AppKey { get; set; }
    }

    public interface ISettingService
    {
        ProgramSettings ProgramSettings { get; }
        IProgramSetting ReadGlobalSetting(string settingName);
    }

    public class SettingService : ISettingService
    {
        private readonly Dictionary<string, ProgramSetting> _globalSettings = new Dictionary<string, ProgramSetting>();

        public ProgramSettings ProgramSettings { get; } = new ProgramSettings();

        public IProgramSetting ReadGlobalSetting(string settingName)
        {
            if (!_globalSettings.TryGetValue(settingName, out var setting))
                _globalSettings[settingName] = setting = new ProgramSetting();
            return setting;
        }
    }
}

namespace Cymenia.Services.Common
{
    public interface IDialogService
    {
    }

    public interface IModuleSettings
    {
        object LocalSettingObject { get; }
        object GlobalSettingObject { get; }
        void BeforeEditingGlobalSettings();
        void SaveLocalSettings();
        void SaveGlobalSettings(object settingObject);
    }

    public abstract class AbstractModuleSettings : IModuleSettings
    {
        private object _localSettingObject;
        private object _globalSettingObject;

        [Import]
        public ISettingService SettingService { get; set; }

        public object LocalSettingObject => _localSettingObject ?? (_localSettingObject = LoadLocalSettings());
        public object GlobalSettingObject => _globalSettingObject ?? (_globalSettingObject = LoadGlobalSettings());

        protected abstract string GetModuleName();
        protected abstract string GetSettingPrefix();
        protected abstract object LoadLocalSettings();
        protected abstract object LoadGlobalSettings();
        public abstract void SaveGlobalSettings(object settingObject);

        public virtual void BeforeEditingGlobalSettings()
        {
        }

        public void SaveLocalSettings()
        {
            File.WriteAllText(GetModuleFileName(), JsonConvert.SerializeObject(LocalSettingObject));
        }

        protected string GetModuleFileName()
        {
            return Path.Combine(LocalSettings.DocumentPath, GetModuleName() + ".json");
        }

        protected IProgramSetting GetGlbSetting(string settingName)
        {
            return SettingService.ReadGlobalSetting(GetSettingPrefix() + settingName);
        }
    }
}

namespace Cymenia.Services.Common.Payment
{
    using Cymenia.Domain.Models.Tickets;

    public class PaymentControllerResult
    {
        public string ErrorMessage { get; set; }
        public string PaymentData { get; set; }
    }

    public class PaymentPersistor
    {
    }

    public class TipAdjustmentResult
    {
        public string ErrorMessage { get; set; }
    }

    public interface IPaymentController
    {
        int IsPreAuth();
        PaymentControllerResult ProcessAccountPayment(string paymentTypeName, string accountName, string accountTaxNo, string documentNo, decimal amount, int type);
        PaymentControllerResult ProcessPaymentAndReturn(Ticket ticket, string paymentTypeName, string accountName, decimal amount, decimal tenderedAmount, PaymentPersistor persistor);
        string ClosePaymentScreenAndReturn(Ticket ticket);
        string ProcessCalculationSelectorAndReturn(Ticket ticket, CalculationSelector calculationSelector);
        bool SupportsTipAdjustment();
        TipAdjustmentResult AdjustTipAndReturn(Ticket ticket, Payment payment, decimal tipAmount, string paymentData, Action<string> updateProgress);
        IEnumerable<string> GetProcessingScreenCommands();
        void HandleProcessingScreenCommand(string commandName, object context);
        void PaymentProcessed(Ticket ticket, Payment payment, string accountName, decimal tenderedAmount);
    }
}
