using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading.Tasks;
using ZALMEZO.Exchange.Extensions;
using ZALMEZO.Exchange.Generic;
using ZALMEZO.Exchange.Helpers;

namespace ZALMEZO.Exchange.Workers
{
    /// <summary>
    /// What the pipe server calls with each message it receives; the returned object is the reply.
    /// </summary>
    public class WorkerParameterItem
    {
        public WorkerParameterItem(Func<object, object> MessageReceivedCallback)
        {
            this.MessageReceivedCallback = MessageReceivedCallback;
        }

        public Func<object, object> MessageReceivedCallback { get; }
    }

    /// <summary>
    /// The Windows service's pipe server: each connection brings one message, whose reply is
    /// written back before the connection closes. Connections are served side by side.
    /// </summary>
    public class PipelineServerWorker
    {
        private readonly WorkerParameterItem _parameter;
        private readonly string _pipeName;

        public PipelineServerWorker(WorkerParameterItem parameter, string pipeName)
        {
            _parameter = parameter;
            _pipeName = pipeName;
        }

        /// <summary>
        /// Starts accepting connections in the background; with wait, the caller's thread stays
        /// in the accept loop.
        /// </summary>
        public void StartOperation(bool wait)
        {
            var loop = Task.Run(AcceptAsync);
            if (wait)
                loop.GetAwaiter().GetResult();
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await pipe.WaitForConnectionAsync();
                }
                catch (Exception ex)
                {
                    pipe.Dispose();
                    LogHelper.Instance.Write(ex.Message, 7001, EventLogEntryType.Error, ex, "PipelineServerWorker");
                    await Task.Delay(1000);
                    continue;
                }
                _ = Task.Run(() => ServeAsync(pipe));
            }
        }

        private async Task ServeAsync(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                try
                {
                    var message = await PipeFraming.ReadAsync(pipe);
                    var reply = _parameter.MessageReceivedCallback(message);
                    await PipeFraming.WriteAsync(pipe, reply as string ?? reply.Serialize());
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Write(ex.Message, 7002, EventLogEntryType.Error, ex, "PipelineServerWorker");
                }
            }
        }
    }

    public class LogHelper : Singleton<LogHelper>
    {
        /// <summary>
        /// Writes to the Application event log under the source "ZALMEZO"; where there is no event
        /// log, the entry goes to the standard error output instead.
        /// </summary>
        public void Write(string message, int eventId, EventLogEntryType entryType, Exception exception, string category)
        {
            var text = exception == null ? $"{category}: {message}" : $"{category}: {message}{Environment.NewLine}{exception}";
            try
            {
                if (!EventLog.SourceExists("ZALMEZO"))
                {
                    EventLog.CreateEventSource("ZALMEZO", "Application");
                }
                EventLog.WriteEntry("ZALMEZO", text, entryType, eventId);
            }
            catch (Exception)
            {
                Console.Error.WriteLine($"{entryType} {eventId} {text}");
            }
        }
    }
}
