/*
 * A plain data carrier of settable properties with no logic; its array and string properties start
 * as null.
 */
namespace Open_Locally
{
    public class LocalApp
    {
        public string LocalAppLaunchType { get; set; }
        public string[] path { get; set; }
        public string param { get; set; }
        public int ignorepath { get; set; }
        public string url { get; set; }
        public string browser { get; set; }
    }
}
