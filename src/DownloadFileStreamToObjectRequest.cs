/*
 * A plain data carrier with eight settable string properties and no logic, so every value, null
 * included, is stored exactly as given.
 */
namespace Open_Locally
{
    public class DownloadFileStreamToObjectRequest
    {
        public string rest_service { get; set; }
        public string type { get; set; }
        public string token { get; set; }
        public string file_id { get; set; }
        public string parentfolder_id { get; set; }
        public string filename { get; set; }
        public string can_write { get; set; }
        public string signature { get; set; }
    }
}
