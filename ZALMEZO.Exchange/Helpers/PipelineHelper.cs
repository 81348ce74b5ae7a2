using System;
using System.IO.Pipes;
using ZALMEZO.Exchange.Extensions;
using ZALMEZO.Exchange.Generic;
using ZALMEZO.Exchange.Items;

namespace ZALMEZO.Exchange.Helpers
{
    public class PipelineHelper : Singleton<PipelineHelper>
    {
        /// <summary>
        /// Sends one message to the Windows service over the named pipe and waits for its reply;
        /// null when the service can't be reached (5 seconds to connect) or the reply can't be read.
        /// </summary>
        public CommunicationItem SendSync(CommunicationItem request, string pipeName)
        {
            try
            {
                using var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
                pipe.Connect(5000);
                PipeFraming.WriteAsync(pipe, request.Serialize()).GetAwaiter().GetResult();
                return PipeFraming.ReadAsync(pipe).GetAwaiter().GetResult().Deserialize<CommunicationItem>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
