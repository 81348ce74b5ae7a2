/*
 * Generic result envelope holding IsOk, Data, Message and ProcessCode. The parameterless
 * constructor starts as success with an empty message and code 0, so callers must set the failure
 * fields themselves.
 */
namespace ZALMEZO.Exchange
{
    public class PowerShellResultItem<T>
    {
        public bool IsOk { get; set; }
        public T Data { get; set; }
        public string Message { get; set; }
        public int ProcessCode { get; set; }
        public PowerShellResultItem()
        {
            IsOk = true;
            Data = default;
            Message = string.Empty;
            ProcessCode = 0;
        }
        public PowerShellResultItem(bool isOk, T data, string message, int processCode = 0)
        {
            IsOk = isOk;
            Data = data;
            Message = message;
            ProcessCode = processCode;
        }
    }
}
