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

namespace BridaRex {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetOriginatorResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class GetOriginatorResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetCreditResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class GetCreditResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SendSmsResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class SendSmsResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetStatusResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class GetStatusResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfirmSmsResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class ConfirmSmsResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AbortSmsResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class AbortSmsResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class getOriginatorRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string requestXml;
        
        public getOriginatorRequestBody() {
        }
        
        public getOriginatorRequestBody(string requestXml) {
            this.requestXml = requestXml;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class getOriginatorResponse1Body {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public BridaRex.GetOriginatorResponse getOriginatorResult;
        
        public getOriginatorResponse1Body() {
        }
        
        public getOriginatorResponse1Body(BridaRex.GetOriginatorResponse getOriginatorResult) {
            this.getOriginatorResult = getOriginatorResult;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getOriginatorRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="getOriginator", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.getOriginatorRequestBody Body;
        
        public getOriginatorRequest() {
        }
        
        public getOriginatorRequest(BridaRex.getOriginatorRequestBody Body) {
            this.Body = Body;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getOriginatorResponse1 {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="getOriginatorResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.getOriginatorResponse1Body Body;
        
        public getOriginatorResponse1() {
        }
        
        public getOriginatorResponse1(BridaRex.getOriginatorResponse1Body Body) {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class getCreditRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string requestXml;
        
        public getCreditRequestBody() {
        }
        
        public getCreditRequestBody(string requestXml) {
            this.requestXml = requestXml;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class getCreditResponse1Body {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public BridaRex.GetCreditResponse getCreditResult;
        
        public getCreditResponse1Body() {
        }
        
        public getCreditResponse1Body(BridaRex.GetCreditResponse getCreditResult) {
            this.getCreditResult = getCreditResult;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getCreditRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="getCredit", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.getCreditRequestBody Body;
        
        public getCreditRequest() {
        }
        
        public getCreditRequest(BridaRex.getCreditRequestBody Body) {
            this.Body = Body;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getCreditResponse1 {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="getCreditResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.getCreditResponse1Body Body;
        
        public getCreditResponse1() {
        }
        
        public getCreditResponse1(BridaRex.getCreditResponse1Body Body) {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class sendSmsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string requestXml;
        
        public sendSmsRequestBody() {
        }
        
        public sendSmsRequestBody(string requestXml) {
            this.requestXml = requestXml;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class sendSmsResponse1Body {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public BridaRex.SendSmsResponse sendSmsResult;
        
        public sendSmsResponse1Body() {
        }
        
        public sendSmsResponse1Body(BridaRex.SendSmsResponse sendSmsResult) {
            this.sendSmsResult = sendSmsResult;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class sendSmsRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="sendSms", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.sendSmsRequestBody Body;
        
        public sendSmsRequest() {
        }
        
        public sendSmsRequest(BridaRex.sendSmsRequestBody Body) {
            this.Body = Body;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class sendSmsResponse1 {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="sendSmsResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.sendSmsResponse1Body Body;
        
        public sendSmsResponse1() {
        }
        
        public sendSmsResponse1(BridaRex.sendSmsResponse1Body Body) {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class getStatusRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string requestXml;
        
        public getStatusRequestBody() {
        }
        
        public getStatusRequestBody(string requestXml) {
            this.requestXml = requestXml;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class getStatusResponse1Body {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public BridaRex.GetStatusResponse getStatusResult;
        
        public getStatusResponse1Body() {
        }
        
        public getStatusResponse1Body(BridaRex.GetStatusResponse getStatusResult) {
            this.getStatusResult = getStatusResult;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getStatusRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="getStatus", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.getStatusRequestBody Body;
        
        public getStatusRequest() {
        }
        
        public getStatusRequest(BridaRex.getStatusRequestBody Body) {
            this.Body = Body;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getStatusResponse1 {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="getStatusResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.getStatusResponse1Body Body;
        
        public getStatusResponse1() {
        }
        
        public getStatusResponse1(BridaRex.getStatusResponse1Body Body) {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://webservice.bridarex.com.tr/SmsProxy")]
    public partial class confirmSmsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string requestXml;
        
        public confirmSmsRequestBody() {
        }
        
        public confirmSmsRequestBody(string requestXml) {
            this.requestXml = requestXml;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class confirmSmsRequest {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="confirmSms", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.confirmSmsRequestBody Body;
        
        public confirmSmsRequest() {
        }
        
        public confirmSmsRequest(BridaRex.confirmSmsRequestBody Body) {
            this.Body = Body;
        }
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class confirmSmsResponse1 {
        
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="confirmSmsResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.confirmSmsResponse1Body Body;
        
        public confirmSmsResponse1() {
        }
        
        public confirmSmsResponse1(BridaRex.confirmSmsResponse1Body Body) {
            this.Body = Body;
        }
    }
}

#pragma warning restore 1591

namespace BridaRex {
    
    
    /// <summary>
    /// Request message for abortSms. Body carries the requestXml string unchanged, and no checks
    /// are made on it before it is sent.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class abortSmsRequest {
        
        /// <summary>
        /// With IsWrapped=false this member is the SOAP body element itself. Its Name and
        /// Namespace, not the class name, must match what the service expects.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="abortSms", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.abortSmsRequestBody Body;
        
        /// <summary>
        /// Leaves Body null. A request sent in that state has no body element, which is why the
        /// wrappers always assign Body before sending.
        /// </summary>
        public abortSmsRequest() {
        }
        
        public abortSmsRequest(BridaRex.abortSmsRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class abortSmsResponse1 {
        
        /// <summary>
        /// Matches the abortSmsResponse element in the reply. A different Name or Namespace leaves
        /// Body unset rather than throwing.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="abortSmsResponse", Namespace="https://webservice.bridarex.com.tr/SmsProxy", Order=0)]
        public BridaRex.abortSmsResponse1Body Body;
        
        public abortSmsResponse1() {
        }
        
        public abortSmsResponse1(BridaRex.abortSmsResponse1Body Body) {
            this.Body = Body;
        }
    }

    /// <summary>
    /// Each operation is exposed twice, once as an explicit interface member taking the message
    /// contract and once as a public wrapper taking the raw requestXml string.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    public class SmsProxySoapClient : global::System.ServiceModel.ClientBase<BridaRex.SmsProxySoap>, BridaRex.SmsProxySoap {
        
        /// <summary>
        /// Uses the binding and address of the single SmsProxySoap configuration.
        /// </summary>
        public SmsProxySoapClient() : 
                base(SmsProxySoapClient.GetDefaultBinding(), SmsProxySoapClient.GetDefaultEndpointAddress()) {
            // The endpoint name is set after the base constructor runs. The constructor taking a
            // Binding and address leaves it unset.
            this.Endpoint.Name = EndpointConfiguration.SmsProxySoap.ToString();
        }
        
        public SmsProxySoapClient(EndpointConfiguration endpointConfiguration) : 
                base(SmsProxySoapClient.GetBindingForEndpoint(endpointConfiguration), SmsProxySoapClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// The string must be an absolute URI. A null or malformed value throws here, before any
        /// call is made.
        /// </summary>
        public SmsProxySoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(SmsProxySoapClient.GetBindingForEndpoint(endpointConfiguration), new global::System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public SmsProxySoapClient(EndpointConfiguration endpointConfiguration, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(SmsProxySoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// The caller's binding is used as given, so the HTTPS and size settings above do not apply
        /// unless the caller sets them.
        /// </summary>
        public SmsProxySoapClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        BridaRex.getOriginatorResponse1 BridaRex.SmsProxySoap.getOriginator(BridaRex.getOriginatorRequest request) {
            // The channel is created and opened on first use. Errors from the call propagate as
            // WCF communication or fault exceptions, and a faulted client cannot be reused.
            return base.Channel.getOriginator(request);
        }
        
        /// <summary>
        /// The blocking wrappers unwrap Body and return the result object. The async wrappers
        /// return the whole response message, so their callers read Body themselves.
        /// </summary>
        public BridaRex.GetOriginatorResponse getOriginator(string requestXml) {
            BridaRex.getOriginatorRequest inValue = new BridaRex.getOriginatorRequest();
            inValue.Body = new BridaRex.getOriginatorRequestBody();
            inValue.Body.requestXml = requestXml;
            // The cast is needed to reach the explicit interface method. No public overload takes
            // the request message, so without the cast this line does not compile.
            BridaRex.getOriginatorResponse1 retVal = ((BridaRex.SmsProxySoap)(this)).getOriginator(inValue);
            return retVal.Body.getOriginatorResult;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<BridaRex.getOriginatorResponse1> BridaRex.SmsProxySoap.getOriginatorAsync(BridaRex.getOriginatorRequest request) {
            return base.Channel.getOriginatorAsync(request);
        }
        
        /// <summary>
        /// The returned task completes with the response message, and its Body holds
        /// getOriginatorResult. Faults and transport errors come out when the task is awaited.
        /// </summary>
        public global::System.Threading.Tasks.Task<BridaRex.getOriginatorResponse1> getOriginatorAsync(string requestXml) {
            BridaRex.getOriginatorRequest inValue = new BridaRex.getOriginatorRequest();
            inValue.Body = new BridaRex.getOriginatorRequestBody();
            inValue.Body.requestXml = requestXml;
            return ((BridaRex.SmsProxySoap)(this)).getOriginatorAsync(inValue);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        BridaRex.getCreditResponse1 BridaRex.SmsProxySoap.getCredit(BridaRex.getCreditRequest request) {
            return base.Channel.getCredit(request);
        }
        
        public BridaRex.GetCreditResponse getCredit(string requestXml) {
            BridaRex.getCreditRequest inValue = new BridaRex.getCreditRequest();
            inValue.Body = new BridaRex.getCreditRequestBody();
            inValue.Body.requestXml = requestXml;
            BridaRex.getCreditResponse1 retVal = ((BridaRex.SmsProxySoap)(this)).getCredit(inValue);
            return retVal.Body.getCreditResult;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<BridaRex.getCreditResponse1> BridaRex.SmsProxySoap.getCreditAsync(BridaRex.getCreditRequest request) {
            return base.Channel.getCreditAsync(request);
        }
        
        public global::System.Threading.Tasks.Task<BridaRex.getCreditResponse1> getCreditAsync(string requestXml) {
            BridaRex.getCreditRequest inValue = new BridaRex.getCreditRequest();
            inValue.Body = new BridaRex.getCreditRequestBody();
            inValue.Body.requestXml = requestXml;
            return ((BridaRex.SmsProxySoap)(this)).getCreditAsync(inValue);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        BridaRex.sendSmsResponse1 BridaRex.SmsProxySoap.sendSms(BridaRex.sendSmsRequest request) {
            return base.Channel.sendSms(request);
        }
        
        public BridaRex.SendSmsResponse sendSms(string requestXml) {
            BridaRex.sendSmsRequest inValue = new BridaRex.sendSmsRequest();
            inValue.Body = new BridaRex.sendSmsRequestBody();
            inValue.Body.requestXml = requestXml;
            BridaRex.sendSmsResponse1 retVal = ((BridaRex.SmsProxySoap)(this)).sendSms(inValue);
            return retVal.Body.sendSmsResult;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<BridaRex.sendSmsResponse1> BridaRex.SmsProxySoap.sendSmsAsync(BridaRex.sendSmsRequest request) {
            return base.Channel.sendSmsAsync(request);
        }
        
        public global::System.Threading.Tasks.Task<BridaRex.sendSmsResponse1> sendSmsAsync(string requestXml) {
            BridaRex.sendSmsRequest inValue = new BridaRex.sendSmsRequest();
            inValue.Body = new BridaRex.sendSmsRequestBody();
            inValue.Body.requestXml = requestXml;
            return ((BridaRex.SmsProxySoap)(this)).sendSmsAsync(inValue);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        BridaRex.getStatusResponse1 BridaRex.SmsProxySoap.getStatus(BridaRex.getStatusRequest request) {
            return base.Channel.getStatus(request);
        }
        
        public BridaRex.GetStatusResponse getStatus(string requestXml) {
            BridaRex.getStatusRequest inValue = new BridaRex.getStatusRequest();
            inValue.Body = new BridaRex.getStatusRequestBody();
            inValue.Body.requestXml = requestXml;
            BridaRex.getStatusResponse1 retVal = ((BridaRex.SmsProxySoap)(this)).getStatus(inValue);
            return retVal.Body.getStatusResult;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<BridaRex.getStatusResponse1> BridaRex.SmsProxySoap.getStatusAsync(BridaRex.getStatusRequest request) {
            return base.Channel.getStatusAsync(request);
        }
        
        public global::System.Threading.Tasks.Task<BridaRex.getStatusResponse1> getStatusAsync(string requestXml) {
            BridaRex.getStatusRequest inValue = new BridaRex.getStatusRequest();
            inValue.Body = new BridaRex.getStatusRequestBody();
            inValue.Body.requestXml = requestXml;
            return ((BridaRex.SmsProxySoap)(this)).getStatusAsync(inValue);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        BridaRex.confirmSmsResponse1 BridaRex.SmsProxySoap.confirmSms(BridaRex.confirmSmsRequest request) {
            return base.Channel.confirmSms(request);
        }
        
        public BridaRex.ConfirmSmsResponse confirmSms(string requestXml) {
            BridaRex.confirmSmsRequest inValue = new BridaRex.confirmSmsRequest();
            inValue.Body = new BridaRex.confirmSmsRequestBody();
            inValue.Body.requestXml = requestXml;
            BridaRex.confirmSmsResponse1 retVal = ((BridaRex.SmsProxySoap)(this)).confirmSms(inValue);
            return retVal.Body.confirmSmsResult;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<BridaRex.confirmSmsResponse1> BridaRex.SmsProxySoap.confirmSmsAsync(BridaRex.confirmSmsRequest request) {
            return base.Channel.confirmSmsAsync(request);
        }
        
        public global::System.Threading.Tasks.Task<BridaRex.confirmSmsResponse1> confirmSmsAsync(string requestXml) {
            BridaRex.confirmSmsRequest inValue = new BridaRex.confirmSmsRequest();
            inValue.Body = new BridaRex.confirmSmsRequestBody();
            inValue.Body.requestXml = requestXml;
            return ((BridaRex.SmsProxySoap)(this)).confirmSmsAsync(inValue);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        BridaRex.abortSmsResponse1 BridaRex.SmsProxySoap.abortSms(BridaRex.abortSmsRequest request) {
            return base.Channel.abortSms(request);
        }
        
        public BridaRex.AbortSmsResponse abortSms(string requestXml) {
            BridaRex.abortSmsRequest inValue = new BridaRex.abortSmsRequest();
            inValue.Body = new BridaRex.abortSmsRequestBody();
            inValue.Body.requestXml = requestXml;
            BridaRex.abortSmsResponse1 retVal = ((BridaRex.SmsProxySoap)(this)).abortSms(inValue);
            return retVal.Body.abortSmsResult;
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.Threading.Tasks.Task<BridaRex.abortSmsResponse1> BridaRex.SmsProxySoap.abortSmsAsync(BridaRex.abortSmsRequest request) {
            return base.Channel.abortSmsAsync(request);
        }
        
        public global::System.Threading.Tasks.Task<BridaRex.abortSmsResponse1> abortSmsAsync(string requestXml) {
            BridaRex.abortSmsRequest inValue = new BridaRex.abortSmsRequest();
            inValue.Body = new BridaRex.abortSmsRequestBody();
            inValue.Body.requestXml = requestXml;
            return ((BridaRex.SmsProxySoap)(this)).abortSmsAsync(inValue);
        }
        
        /// <summary>
        /// Wraps the Begin/End open pair in a Task. Opening is optional, because the first call
        /// opens the channel anyway.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task OpenAsync() {
            return global::System.Threading.Tasks.Task.Factory.FromAsync(((global::System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new global::System.Action<global::System.IAsyncResult>(((global::System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        /// <summary>
        /// Closing a faulted client throws, so after a failed call the client should be aborted
        /// instead of closed.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task CloseAsync() {
            return global::System.Threading.Tasks.Task.Factory.FromAsync(((global::System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new global::System.Action<global::System.IAsyncResult>(((global::System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }
        
        private static global::System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.SmsProxySoap)) {
                global::System.ServiceModel.BasicHttpBinding result = new global::System.ServiceModel.BasicHttpBinding();
                // Buffered transfer requires MaxBufferSize to equal MaxReceivedMessageSize, or
                // channel creation fails. int.MaxValue and 2147483647 are the same value, so
                // change both together.
                result.MaxBufferSize = int.MaxValue;
                // Max quotas lift the limits on XML depth, string length and array length, so
                // large responses are read rather than rejected by the reader.
                result.ReaderQuotas = global::System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                // Cookies returned by the service are resent on later calls through the same
                // client instance. Separate instances do not share them.
                result.AllowCookies = true;
                // Transport mode means HTTPS only. An address with an http scheme passed to the
                // address-taking constructors is rejected when the channel is built, not when the
                // client is constructed.
                result.Security.Mode = global::System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            // SmsProxySoap is the only endpoint configuration handled. A new enum value, or any
            // undefined cast value, ends up here unless both this method and GetEndpointAddress
            // gain a branch for it.
            throw new global::System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static global::System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.SmsProxySoap)) {
                return new global::System.ServiceModel.EndpointAddress("https://webservice.bridarex.com.tr/SmsProxy.asmx");
            }
            // Must stay in step with GetBindingForEndpoint, because the constructors call both and
            // either one throwing fails construction.
            throw new global::System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static global::System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return SmsProxySoapClient.GetBindingForEndpoint(EndpointConfiguration.SmsProxySoap);
        }
        
        private static global::System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return SmsProxySoapClient.GetEndpointAddress(EndpointConfiguration.SmsProxySoap);
        }
        
        public enum EndpointConfiguration {
            
            SmsProxySoap,
        }
    }
}
