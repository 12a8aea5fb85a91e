// Stand-in for the BfLogger platform library's implementation: sends each log as one JSON body
// by HTTP POST to the base URL given to Initialize.
using BfLogger;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace BfPlatformLib
{
    public class BfPlatformLibrary : IBfPlatformLib
    {
        string clientId;
        string appId;
        string appVersion;
        string logVersion;
        string baseUrl;
        bool permission;
        IWebProxy proxy;

        /// <summary>
        /// The stand-in keeps no local data, so logRotate, logCount and dataFolder are not used.
        /// </summary>
        public void Initialize(string clientId, int logRotate, int logCount, string appId, string appVersion,
            string logVersion, string baseUrl, string dataFolder)
        {
            this.clientId = clientId;
            this.appId = appId;
            this.appVersion = appVersion;
            this.logVersion = logVersion;
            this.baseUrl = baseUrl;
        }

        public void SetPermission(bool permission)
        {
            this.permission = permission;
        }

        public void SetProxy(IWebProxy proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Sends nothing without permission; a failed send or an error status throws.
        /// </summary>
        public async Task WriteLog(Dictionary<string, string> log)
        {
            if (!permission)
            {
                return;
            }

            string body = JsonSerializer.Serialize(new { clientId, appId, appVersion, logVersion, log });
            using (var client = new HttpClient(new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null }))
            {
                var response = await client.PostAsync(baseUrl, new StringContent(body, Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
