// Calls each operation of the BridaRex SMS gateway through the generated client. The address is
// the first argument (default: the SMS gateway stand-in, http://127.0.0.1:5082/SmsProxy.asmx);
// plain HTTP, so the binding has no transport security.
using System.ServiceModel;
using BridaRex;

var address = args.Length > 0 ? args[0] : "http://127.0.0.1:5082/SmsProxy.asmx";
var client = new SmsProxySoapClient(new BasicHttpBinding(), new EndpointAddress(address));

var request = "<request><originator>ZALMEZO</originator><to>5321234567</to><text>Hello from BridaRex</text></request>";
Console.WriteLine($"getOriginator: {client.getOriginator("<request/>") is not null}");
Console.WriteLine($"getCredit: {client.getCredit("<request/>") is not null}");
Console.WriteLine($"sendSms: {client.sendSms(request) is not null}");
Console.WriteLine($"getStatus: {client.getStatus("<request><id>1</id></request>") is not null}");
Console.WriteLine($"confirmSms: {client.confirmSms("<request><id>1</id></request>") is not null}");
Console.WriteLine($"abortSms: {client.abortSms("<request><id>1</id></request>") is not null}");
await client.CloseAsync();
