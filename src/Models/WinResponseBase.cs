namespace EDC.Platform.ServiceHelper.Models
{
    /// <summary>
    /// Common response returned by the service helper methods
    /// </summary>
    public class WinResponseBase
    {
        /// <summary>
        /// 0 on success, non-zero on failure
        /// </summary>
        public int ResponseCode { get; set; }

        /// <summary>
        /// Message describing the outcome
        /// </summary>
        public string ResponseMessage { get; set; }
    }
}
