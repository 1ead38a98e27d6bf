/*
 * A plain data carrier with four settable string properties and no logic or validation of its own.
 */
namespace Open_Locally
{
    public class DownloadFileStreamToObjectResponse
    {
        public string directurl { get; set; }
        public string cdnurl { get; set; }      
        public string ResultCode { get; set; }
        public string ResultDescription { get; set; }

    }
}
