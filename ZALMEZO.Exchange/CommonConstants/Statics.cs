namespace ZALMEZO.Exchange.CommonConstants
{
    public static class Statics
    {
        /// <summary>
        /// The name of the pipe between the API and the Windows service.
        /// </summary>
        public const string PipelineGuidStr = "7d3f0c52-9a1e-4b8d-a6c4-2e5f81b09d37";
    }
}
