/*
 * Reads key/value lines from a text file into a dictionary, skipping deny-listed keys and renaming
 * duplicates, then initializes the platform logging library and sends the dictionary through it.
 * The constructor builds all of this state, so AdditionalData and WriteLogAsync only work on what
 * it prepared.
 */
using BfLogger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace BfLoggerc
{
    public class SendLogFile
    {
        BfLogger.IBfPlatformLib lib;
        Dictionary<string,string> sendLogData;
        /// <summary>
        /// Last suffix number handed out for each duplicated key.
        /// </summary>
        Dictionary<string,int> overlapsSuffix;
        readonly int sendLogRotate = 1;
        /// <summary>
        /// Keys matching this list case-insensitively are skipped while parsing.
        /// </summary>
        private readonly string[] denyKeylist = {"bt pincode", "pincode", "ssid", "ssid/networkkey", "wfd ssid",
                                    "wfd name", "wlan name(ssid)", "local name" };

        public SendLogFile(string clientId, string appId, string appVersion, bool serverType, string readLogFile)
        {
            sendLogData = new Dictionary<string,string>();
            overlapsSuffix = new Dictionary<string, int>();

            try
            {
                // Parsing runs before library setup, so an unreadable file fails before the
                // library is initialized.
                ParseLogFile(readLogFile);
                InitializeLog(clientId, appId, appVersion, serverType);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ParseLogFile(string readLogFile)
        {
            if(string.IsNullOrEmpty(readLogFile))
            {
                return;
            }

            try
            {
                using (var reader = new StreamReader(readLogFile))
                {
                    string buf;
                    char[] separator = new char[] { '=', ':' };

                    while ((buf = reader.ReadLine()) != null)
                    {
                        // Splits at the first '=' or ':' and trims, so "Name: a=b" gives key Name
                        // and value a=b; lines with neither separator give one part and are
                        // skipped.
                        var split = buf.Split(separator, 2).Select(str => str.Trim()).ToList();
                        if (split.Count >= 2 && !denyKeylist.Any(s => string.Compare(split[0], s, true) == 0))
                        {
                            if (!sendLogData.ContainsKey(split[0]))
                            {
                                sendLogData.Add(split[0], split[1]);
                                continue;
                            }
                            // Duplicates get _2, _3 and so on: three Name lines yield Name,
                            // Name_2, Name_3; if the suffixed key already exists, Add throws and
                            // parsing fails with ParseLogFileException.
                            sendLogData.Add(split[0] + GetSuffixKeyNum(split[0]).ToString("_0"), split[1]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw new ParseLogFileException();
            }
        }

        /// <summary>
        /// Returns 2 for a key's first duplicate and one more on each later call; an empty key gets
        /// 0, giving the key "_0".
        /// </summary>
        private int GetSuffixKeyNum(string Key)
        {
            if (string.IsNullOrEmpty(Key))
            {
                return 0;
            }
            
            if(overlapsSuffix.ContainsKey(Key))
            {
                return ++overlapsSuffix[Key];
            }
            else
            {
                overlapsSuffix.Add(Key, 2);
            }
            
            return 2;
        }

        private void InitializeLog(string clientId, string appId, string appVersion, bool serverType)
        {
            BDI.RegisterType<IBfPlatformLib, BfPlatformLib.BfPlatformLibrary>();
            lib = BDI.Resolve<IBfPlatformLib>();

            try
            {

                // The release base URL constant is used when serverType is true, otherwise the
                // development one.
                lib.Initialize(
                    clientId,
                    sendLogRotate,
                    1,
                    appId,
                    appVersion,
                    BfConstParam.BFIRST_LOG_VERSION_100,
                    serverType ? BfConstParam.BFIRST_SERVER_BASE_URL_FOR_RELEASE :
                                        BfConstParam.BFIRST_SERVER_BASE_URL_FOR_DEVELOPMENT,
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

                lib.SetPermission(true);

                // Proxy setup sits inside this try, so its failures also surface as
                // InializeLogException.
                SetProxy();
            }
            catch (Exception)
            {
                throw new InializeLogException();
            }
        }

        private void SetProxy()
        {
            // Uses the system proxy with the current user's default network credentials.
            IWebProxy proxy = WebRequest.GetSystemWebProxy();

            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

                try
                {
                    lib.SetProxy(proxy);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public void AdditionalData(Dictionary<string, string> addDic)
        {
            foreach (var pair in addDic)
            {
                // The indexer overwrites a parsed entry with the same exact key, where Add would
                // throw.
                sendLogData[pair.Key] = pair.Value;
            }
        }

        public async Task WriteLogAsync()
        {
            try
            {
                await lib.WriteLog(sendLogData);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
