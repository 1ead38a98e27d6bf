    /*
     * Four settable string properties; the PingService shown here reads only apiurl and token.
     */
    namespace Open_Locally
{
    public class PingCallBack
    {
        public string apiurl { get; set; }
        public string process { get; set; }
        public string token { get; set; }
        public string signature { get; set; }
    }
}
