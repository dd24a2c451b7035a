/*
 * Holds the module's settings. Local settings (the enable flag and TPN) come from a JSON module
 * file. Global settings (the credit-card payment type name and e-commerce token) are read from and
 * written to global program settings by key. The controller reads both through the typed LSettings
 * and GSettings accessors.
 */
using System;
using System.IO;
using System.ComponentModel.Composition;
using System.Linq;
using Cymenia.Domain.Models.Tickets;
using Cymenia.Infrastructure.Helpers;
using System.ComponentModel;
using System.Runtime.Serialization;
using Cymenia.Persistance.Data;
using Newtonsoft.Json;
using PropertyTools.DataAnnotations;
using Cymenia.Services.Common;
using Cymenia.Services.Common.Payment;

namespace Cymenia.Modules.DejavooManualController
{
    [Export(typeof(DejavooManualControllerSettings))]
    [Export(typeof(IModuleSettings))]
    public class DejavooManualControllerSettings : AbstractModuleSettings
    {
        protected override string GetModuleName()
        {
            return "DejavooManual";
        }
        protected override Object LoadLocalSettings()
        {
            var moduleFile = GetModuleFileName();
            // A missing file yields defaults: the controller is disabled and TPN is null.
            return File.Exists(moduleFile) ? JsonHelper.Deserialize<DejavooManualControllerLocalSettingObject>(File.ReadAllText(moduleFile)) : new DejavooManualControllerLocalSettingObject();
        }
        protected override object LoadGlobalSettings()
        {
            var result = new DejavooManualControllerGlobalSettingObject();
            result.CreditCardPaymentTypeName = GetGlbSetting("CreditCardPaymentName").StringValue;
            result.EcomToken = GetGlbSetting("EcomToken").StringValue;


            // Falls back to "Credit Card" when no name is stored, so the controller matches that
            // payment type by default.
            if (string.IsNullOrEmpty(result.CreditCardPaymentTypeName)) result.CreditCardPaymentTypeName = "Credit Card";
            return result;
        }
        public override void SaveGlobalSettings(object settingObject)
        {
            // Writes back to the same keys that LoadGlobalSettings reads.
            var gs = settingObject as DejavooManualControllerGlobalSettingObject;
            GetGlbSetting("CreditCardPaymentName").StringValue = gs.CreditCardPaymentTypeName;
            GetGlbSetting("EcomToken").StringValue = gs.EcomToken;
        }
        
        public override void BeforeEditingGlobalSettings()
        {
            base.BeforeEditingGlobalSettings();
            // Fills the dropdown source for CreditCardPaymentTypeName with every payment type name
            // before the editor opens.
            GSettings.PaymentTypeNames = Dao.Query<PaymentType>().Select(x => x.Name).ToArray();
        }
        protected override string GetSettingPrefix()
        {
            return "DejavooManual_";
        }
        public DejavooManualControllerLocalSettingObject LSettings { get { return LocalSettingObject as DejavooManualControllerLocalSettingObject; } }
        public DejavooManualControllerGlobalSettingObject GSettings { get { return GlobalSettingObject as DejavooManualControllerGlobalSettingObject; } }
    }
    [DataContract]
    public class DejavooManualControllerLocalSettingObject
    {
        [Category(("Dejavoo Settings"))]
        
        [DataMember]
        public bool EnableController { get; set; }
        [DataMember]
        public string TPN { get; set; }

    }

    public class DejavooManualControllerGlobalSettingObject
    {
        [Category("Payment Settings")]
        [ItemsSourceProperty("PaymentTypeNames")]
        public string CreditCardPaymentTypeName { get; set; }
        
        /// <summary>
        /// Hidden from the editor; it only supplies the item list for the payment type dropdown.
        /// </summary>
        [Browsable(false)]
        public string[] PaymentTypeNames { get; set; }
        public string EcomToken { get; set; }

    }
}
