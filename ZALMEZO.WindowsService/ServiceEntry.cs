/*
 * Hosts a Windows service that does two jobs: it answers requests passed in through a
 * PipelineServerWorker by running Exchange operations with ExchangeHelper, and a timer polls the
 * web service for schedule settings to trigger an old-device cleanup. The constructor reads the
 * API base address from app.config and wires the worker to MessageReceivedCallback. It also builds
 * the timer and the flag list. OnStart starts the worker and the timer, and OnStop stops the timer
 * and clears the flags. The timeFlags list is shared between timer ticks and OnStop, so every
 * access to it is made under a lock on the list itself.
 */
using ZALMEZO.Exchange;
using ZALMEZO.Exchange.CommonConstants;
using ZALMEZO.Exchange.Extensions;
using ZALMEZO.Exchange.Generic;
using ZALMEZO.Exchange.Helpers;
using ZALMEZO.Exchange.Items;
using ZALMEZO.Exchange.License;
using ZALMEZO.Exchange.Workers;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceProcess;

namespace ZALMEZO.WindowsService
{
    public partial class ServiceEntry : ServiceBase
    {
        #region Fields

        /// <summary>
        /// Receives MessageReceivedCallback through its WorkerParameterItem and is started in
        /// OnStart; each reply the callback returns is a CommunicationItem.
        /// </summary>
        private readonly PipelineServerWorker oMessageServer;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads when no synchronizing object
        /// is set, so two ticks can run at the same time.
        /// </summary>
        private readonly System.Timers.Timer timer;

        /// <summary>
        /// Holds one "year-month-day-hour" key for each hour in which the cleanup request was
        /// already posted, so later ticks in the same minute 0 do not post it again.
        /// </summary>
        private readonly List<string> timeFlags;

        /// <summary>
        /// Prefix for both web service endpoints the timer calls; read once in the constructor.
        /// </summary>
        private readonly string ZalmezoApiURLBase;
        #endregion /Fields

        #region Constructors

        public ServiceEntry()
        {
            InitializeComponent();
            // A missing or blank setting is handled by the check that follows.
            ZalmezoApiURLBase = Convert.ToString(ConfigurationManager.AppSettings["BaseApiProductionAddress"]);
            if (ZalmezoApiURLBase.IsNullOrEmpty())
            {
                // Logs event 7000 and returns early, leaving the worker, timer and flag list
                // unassigned.
                LogHelper.Instance.Write("BaseApiProductionAddress value could not be found app.config", 7000, System.Diagnostics.EventLogEntryType.Error, null, "Service Constructor");
                return;
            }

            // The callback is passed by named argument; the other parameters of
            // WorkerParameterItem keep their defaults.
            var oWorkerParameterItem = new WorkerParameterItem(MessageReceivedCallback: MessageReceivedCallback);

            oMessageServer = new PipelineServerWorker(oWorkerParameterItem, Statics.PipelineGuidStr);

            timer = new System.Timers.Timer();
            // A tick every 17000 ms (17 s) means a 60-second window holds three or four ticks, so
            // minute 0 of the target hour is always seen at least three times.
            timer.Interval = 17000;
            timer.Elapsed += Timer_Elapsed;

            timeFlags = new List<string>();
        }
        #endregion /Constructors

        #region Methods

        /// <summary>
        /// Fetches the schedule settings on each tick and, at minute 0 of the configured hour, asks
        /// the web service to remove devices older than the configured month count. Any failure
        /// while parsing or posting is logged, and the next tick simply tries again.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Settings are fetched on every tick, whatever the time; a response that is not IsOk
            // or has null Data ends the tick without logging.
            var exchangeSettingsResponse = HttpHelper.Instance.Get($"{ZalmezoApiURLBase}/zalmezo/Settings/GetExchangeSettings");
            if (exchangeSettingsResponse.Result.IsOk && exchangeSettingsResponse.Result.Data != null)
            {
                try
                {
                    // The response is an envelope: ResultItem.Data holds the settings JSON, which
                    // is deserialized again into ExchangeSettingsDto.
                    var resultItem = JsonHelper.Instance.DeserializeObject<ResultItem>(exchangeSettingsResponse.Result.Data);
                    if (resultItem.IsOk && resultItem.Data != null)
                    {
                        var exchangeSettingsDto = JsonHelper.Instance.DeserializeObject<ExchangeSettingsDto>(resultItem.Data);
                        var exchangeScheduleJobSettingsDto = exchangeSettingsDto.ExchangeScheduleJobSettingsItem;
                        if (exchangeScheduleJobSettingsDto.IsActive)
                        {
                            int hour = exchangeScheduleJobSettingsDto.Hour;
                            // Zone 1 adds 12 to the configured hour: Hour 3 with Zone 1 gives 15,
                            // with Zone 0 it gives 3; Hour 12 with Zone 1 gives 24, brought back
                            // to 12 below.
                            hour += exchangeScheduleJobSettingsDto.Zone == 1 ? 12 : 0;
                            // Hour 12 starts its half of the day: with Zone 0 it is midnight (0),
                            // with Zone 1 noon (12).
                            if (exchangeScheduleJobSettingsDto.Hour == 12)
                            {
                                hour -= 12;
                            }
                            // Compared against local time, so the job fires only during minute 0
                            // of that local hour.
                            if (DateTime.Now.Hour == hour)
                            {
                                if (DateTime.Now.Minute == 0)
                                {
                                    // The key has hour resolution, so the ticks within the same
                                    // minute 0 produce the same key and only the first one posts.
                                    string timeFlag = $"{DateTime.Now.Year}-{DateTime.Now.Month}-{DateTime.Now.Day}-{DateTime.Now.Hour}";
                                    // Ticks may overlap on pool threads, so the check and the add
                                    // are made under one lock.
                                    lock (timeFlags)
                                    if (!timeFlags.Contains(timeFlag))
                                    {
                                        // The key is added before the POST, so a failing POST is
                                        // not retried within that hour.
                                        timeFlags.Add(timeFlag);
                                        var oldDeviceRemoveIntervalItem = new OldDeviceRemoveIntervalItem();
                                        // The month count is taken from the delete settings and
                                        // sent as the serialized body; the POST result is not
                                        // inspected.
                                        oldDeviceRemoveIntervalItem.Month = exchangeSettingsDto.ExcahngeOldDeviceDeleteSettingsItem.Month;
                                        
                                        HttpHelper.Instance.Post(
                                            $"{ZalmezoApiURLBase}/zalmezo/Exchange/RemoveOldDevices",
                                            oldDeviceRemoveIntervalItem.Serialize()
                                        );
                                    }
                                    
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged as event 7003; this covers deserialization errors and missing nested
                    // settings, after which the next tick starts over.
                    LogHelper.Instance.Write(ex.Message, 7003, System.Diagnostics.EventLogEntryType.Error, ex, "Timer_Elapsed");
                }
            }
        }

        /// <summary>
        /// Mesaj alındığı zaman gerçekleşen olay yaratıcı
        /// </summary>
        private object MessageReceivedCallback(object message)
        {

            // The reply always has MessageType NONE; only AdditionalMessage carries data, and it
            // stays unset when the request is null, has an empty AdditionalMessage, deserializes
            // to null, or has an unlisted type.
            CommunicationItem oCommunicationItem = new CommunicationItem()
            {
                MessageType = Enumerations.MessageTypesEnum.NONE,
            };

            try
            {
                // A request that deserializes to null gets the empty reply.
                CommunicationItem oParentItem = message.Deserialize<CommunicationItem>();
                if (oParentItem == null)
                {
                    return oCommunicationItem;
                }

                // Every case except Type1 first calls CheckConnection with true and, if that
                // result is not IsOk, returns that result serialized, so the Exchange operation
                // runs only after a successful check.
                switch (oParentItem.MessageType)
                {
                    // Type1 passes false to CheckConnection and returns its result as the whole
                    // answer, with no further operation.
                    case Enumerations.MessageTypesEnum.Type1:
                        {
                            if (oParentItem.AdditionalMessage.IsNullOrEmpty())
                            {
                                return oCommunicationItem;
                            }
                            // For Type1, Type3 and Type4 the AdditionalMessage itself is the login
                            // item; the other types wrap a LoginItem inside a larger request item.
                            var oLoginItem = oParentItem.AdditionalMessage.Deserialize<ExchangeLoginItem>();
                            // The using block disposes the helper on every path out of the case,
                            // including the early returns.
                            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
                            {
                                var oPowerShellResultItem = exchangeHelper.CheckConnection(oLoginItem, false);
                                oCommunicationItem.AdditionalMessage = oPowerShellResultItem.Serialize();
                            }
                        }
                        break;
                    case Enumerations.MessageTypesEnum.Type3:
                        {
                            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
                            {
                                if (oParentItem.AdditionalMessage.IsNullOrEmpty())
                                {
                                    return oCommunicationItem;
                                }
                                var oLoginItem = oParentItem.AdditionalMessage.Deserialize<ExchangeLoginItem>();
                                var oPowerShellResultItem = exchangeHelper.CheckConnection(oLoginItem, true);
                                if (!oPowerShellResultItem.IsOk)
                                {
                                    oCommunicationItem.AdditionalMessage = oPowerShellResultItem.Serialize();
                                    return oCommunicationItem;
                                }

                                // Type3 reads the ActiveSync organization settings.
                                var oPowerShellResultItemResult = exchangeHelper.GetActiveSyncOrganizationSettings();
                                oCommunicationItem.AdditionalMessage = oPowerShellResultItemResult.Serialize();
                            }
                        }
                        break;
                    case Enumerations.MessageTypesEnum.Type6:
                        {
                            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
                            {
                                if (oParentItem.AdditionalMessage.IsNullOrEmpty())
                                {
                                    return oCommunicationItem;
                                }
                                var oRequestItem = oParentItem.AdditionalMessage.Deserialize<SearchDevicesItem>();
                                if (oRequestItem == null)
                                {
                                    return oCommunicationItem;
                                }
                                var oPowerShellResultItem = exchangeHelper.CheckConnection(oRequestItem.LoginItem, true);
                                if (!oPowerShellResultItem.IsOk)
                                {
                                    oCommunicationItem.AdditionalMessage = oPowerShellResultItem.Serialize();
                                    return oCommunicationItem;
                                }

                                // Type6 searches mobile devices with the request's SearchItem.
                                var oPowerShellResultItemResult = exchangeHelper.GetMobileDevices(oRequestItem.SearchItem);
                                oCommunicationItem.AdditionalMessage = oPowerShellResultItemResult.Serialize();
                            }
                        }
                        break;
                    case Enumerations.MessageTypesEnum.Type4:
                        {
                            if (oParentItem.AdditionalMessage.IsNullOrEmpty())
                            {
                                return oCommunicationItem;
                            }
                            var oLoginItem = oParentItem.AdditionalMessage.Deserialize<ExchangeLoginItem>();
                            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
                            {
                                var oPowerShellResultItem = exchangeHelper.CheckConnection(oLoginItem, true);
                                if (!oPowerShellResultItem.IsOk)
                                {
                                    oCommunicationItem.AdditionalMessage = oPowerShellResultItem.Serialize();
                                    return oCommunicationItem;
                                }
                                // Type4 removes all sessions.
                                var oRemoveSessionsResultItem = exchangeHelper.RemoveAllSessions();
                                oCommunicationItem.AdditionalMessage = oRemoveSessionsResultItem.Serialize();
                            }
                        }
                        break;
                    case Enumerations.MessageTypesEnum.Type5:
                        {
                            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
                            {
                                if (oParentItem.AdditionalMessage.IsNullOrEmpty())
                                {
                                    return oCommunicationItem;
                                }
                                var oSetOrganizationRequestItem = oParentItem.AdditionalMessage.Deserialize<SetOrganizationRequestItem>();
                                if (oSetOrganizationRequestItem == null)
                                {
                                    return oCommunicationItem;
                                }
                                var oPowerShellResultItem = exchangeHelper.CheckConnection(oSetOrganizationRequestItem.LoginItem, true);
                                if (!oPowerShellResultItem.IsOk)
                                {
                                    oCommunicationItem.AdditionalMessage = oPowerShellResultItem.Serialize();
                                    return oCommunicationItem;
                                }

                                // Type5 writes the supplied ActiveSync organization settings.
                                var oPowerShellResultItemResult = exchangeHelper.SetActiveSyncOrganizationSettings(oSetOrganizationRequestItem.SettingsItem);
                                oCommunicationItem.AdditionalMessage = oPowerShellResultItemResult.Serialize();
                            }
                        }
                        break;
                    case Enumerations.MessageTypesEnum.Type2:
                        {
                            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
                            {
                                if (oParentItem.AdditionalMessage.IsNullOrEmpty())
                                {
                                    return oCommunicationItem;
                                }
                                var oRemoveMobileDevicesRequest = oParentItem.AdditionalMessage.Deserialize<RemoveDeviceRequestItem>();
                                if (oRemoveMobileDevicesRequest == null)
                                {
                                    return oCommunicationItem;
                                }
                                var oPowerShellResultItem = exchangeHelper.CheckConnection(oRemoveMobileDevicesRequest.LoginItem, true);
                                if (!oPowerShellResultItem.IsOk)
                                {
                                    oCommunicationItem.AdditionalMessage = oPowerShellResultItem.Serialize();
                                    return oCommunicationItem;
                                }

                                // Type2 passes the whole request item, not only its login, to
                                // RemoveSingleDevice.
                                var oPowerShellResultItemResult = exchangeHelper.RemoveSingleDevice(oRemoveMobileDevicesRequest);
                                oCommunicationItem.AdditionalMessage = oPowerShellResultItemResult.Serialize();
                            }
                        }
                        break;
                    case Enumerations.MessageTypesEnum.Type7:
                        {
                            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
                            {
                                if (oParentItem.AdditionalMessage.IsNullOrEmpty())
                                {
                                    return oCommunicationItem;
                                }
                                var oRemoveOldDeviceRequestItem = oParentItem.AdditionalMessage.Deserialize<RemoveOldDeviceRequestItem>();
                                if (oRemoveOldDeviceRequestItem == null)
                                {
                                    return oCommunicationItem;
                                }
                                var oPowerShellResultItem = exchangeHelper.CheckConnection(oRemoveOldDeviceRequestItem.LoginItem, true);
                                if (!oPowerShellResultItem.IsOk)
                                {
                                    oCommunicationItem.AdditionalMessage = oPowerShellResultItem.Serialize();
                                    return oCommunicationItem;
                                }

                                // Type7 removes old devices using the request's IntervalItem.
                                var oPowerShellResultItemResult = exchangeHelper.RemoveOldDevices(oRemoveOldDeviceRequestItem.IntervalItem);
                                oCommunicationItem.AdditionalMessage = oPowerShellResultItemResult.Serialize();
                            }
                        }
                        break;
                    case Enumerations.MessageTypesEnum.Type8:
                        {
                            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
                            {
                                if (oParentItem.AdditionalMessage.IsNullOrEmpty())
                                {
                                    return oCommunicationItem;
                                }
                                var obj = oParentItem.AdditionalMessage.Deserialize<GetMobileDeviceStatisticsRequestItem>();
                                if (obj == null)
                                {
                                    return oCommunicationItem;
                                }
                                var oPowerShellResultItem = exchangeHelper.CheckConnection(obj.LoginItem, true);
                                if (!oPowerShellResultItem.IsOk)
                                {
                                    oCommunicationItem.AdditionalMessage = oPowerShellResultItem.Serialize();
                                    return oCommunicationItem;
                                }
                                // Type8 reads statistics for the single device named by
                                // IdentityItem.
                                var oMobileDevicePowerShellResultItem = exchangeHelper.GetMobileDeviceStatisticsByIdentity(obj.IdentityItem);

                                oCommunicationItem.AdditionalMessage = oMobileDevicePowerShellResultItem.Serialize();
                            }
                        }
                        break;
                    default:
                        // Unlisted types fall through to the empty reply.
                        break;
                }
            }
            catch (Exception e)
            {
                // The full exception text, with stack trace, is returned as plain text rather than
                // as a serialized result object.
                oCommunicationItem.AdditionalMessage = e.ToString();
            }

            return oCommunicationItem;
        }

        protected override void OnStart(string[] args)
        {
            oMessageServer.StartOperation(false);
            timer.Start();
        }

        protected override void OnStop()
        {
            timer.Stop();
            // After a stop and start within minute 0 of the scheduled hour, the key is gone, so
            // the cleanup request is posted again.
            lock (timeFlags)
                timeFlags.Clear();
        }

        #endregion /Methods
    }
}
