/*
 * Two shapes for an SMS send: one carries serialized provider settings, message text and target
 * numbers, the other pairs a provider enum with structured settings.
 */
using SMS.Provider.Enums;
using SMS.Provider.Helpers;
using SMS.Provider.Providers.Base;
using System.Collections.Generic;


namespace ZALMEZO.Domain.Dto.SMS
{
    public class SMSProviderItem
    {
        public SMSProviderItem()
        {
            // Provider defaults to My_Jeeb unless the caller sets another.
            ProviderEnum = SmsProviderEnum.My_Jeeb;
        }
        public string SMSProviderJson { get; set; }
        public string MessageContent { get; set; }
        public SmsProviderEnum ProviderEnum { get; set; }
        public List<string> MobileNumbers { get; set; }
    }

    public class SmsProviderItem
    {
        public SmsProviderEnum smsProviderEnum { get; set; }

        public SMSSettingsDTO smsProvider { get; set; }
    }

}
