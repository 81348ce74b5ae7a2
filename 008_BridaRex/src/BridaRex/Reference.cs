#pragma warning disable 1591

namespace BridaRex {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class confirmSmsResponse1Body {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public BridaRex.ConfirmSmsResponse confirmSmsResult;
        
        public confirmSmsResponse1Body() {
        }
        
        public confirmSmsResponse1Body(BridaRex.ConfirmSmsResponse confirmSmsResult) {
            this.confirmSmsResult = confirmSmsResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class abortSmsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string requestXml;
        
        public abortSmsRequestBody() {
        }
        
        public abortSmsRequestBody(string requestXml) {
            this.requestXml = requestXml;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class abortSmsResponse1Body {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public BridaRex.AbortSmsResponse abortSmsResult;
        
        public abortSmsResponse1Body() {
        }
        
        public abortSmsResponse1Body(BridaRex.AbortSmsResponse abortSmsResult) {
            this.abortSmsResult = abortSmsResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy", ConfigurationName="BridaRex.SmsProxySoap")]
    public interface SmsProxySoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/getOriginator", ReplyAction="*")]
        BridaRex.getOriginatorResponse1 getOriginator(BridaRex.getOriginatorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/getOriginator", ReplyAction="*")]
        System.Threading.Tasks.Task<BridaRex.getOriginatorResponse1> getOriginatorAsync(BridaRex.getOriginatorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/getCredit", ReplyAction="*")]
        BridaRex.getCreditResponse1 getCredit(BridaRex.getCreditRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/getCredit", ReplyAction="*")]
        System.Threading.Tasks.Task<BridaRex.getCreditResponse1> getCreditAsync(BridaRex.getCreditRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/sendSms", ReplyAction="*")]
        BridaRex.sendSmsResponse1 sendSms(BridaRex.sendSmsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/sendSms", ReplyAction="*")]
        System.Threading.Tasks.Task<BridaRex.sendSmsResponse1> sendSmsAsync(BridaRex.sendSmsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/getStatus", ReplyAction="*")]
        BridaRex.getStatusResponse1 getStatus(BridaRex.getStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/getStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<BridaRex.getStatusResponse1> getStatusAsync(BridaRex.getStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/confirmSms", ReplyAction="*")]
        BridaRex.confirmSmsResponse1 confirmSms(BridaRex.confirmSmsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/confirmSms", ReplyAction="*")]
        System.Threading.Tasks.Task<BridaRex.confirmSmsResponse1> confirmSmsAsync(BridaRex.confirmSmsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/abortSms", ReplyAction="*")]
        BridaRex.abortSmsResponse1 abortSms(BridaRex.abortSmsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://webservice.bridarex.com.tr/SmsProxy/abortSms", ReplyAction="*")]
        System.Threading.Tasks.Task<BridaRex.abortSmsResponse1> abortSmsAsync(BridaRex.abortSmsRequest request);
    }
}

#pragma warning restore 1591
