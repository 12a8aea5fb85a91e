// Stand-in for the BfLogger platform library, which no registry serves: only the members that
// BfLoggerc calls. The uploads go to the stand-in log server in stubs/LogServer.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace BfLogger
{
    public interface IBfPlatformLib
    {
        void Initialize(string clientId, int logRotate, int logCount, string appId, string appVersion,
            string logVersion, string baseUrl, string dataFolder);

        void SetPermission(bool permission);

        void SetProxy(IWebProxy proxy);

        Task WriteLog(Dictionary<string, string> log);
    }

    /// <summary>
    /// Maps an interface to the class that Resolve creates for it.
    /// </summary>
    public static class BDI
    {
        private static readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();

        public static void RegisterType<TInterface, TImplementation>()
            where TImplementation : TInterface, new()
        {
            types[typeof(TInterface)] = typeof(TImplementation);
        }

        public static T Resolve<T>()
        {
            return (T)Activator.CreateInstance(types[typeof(T)]);
        }
    }

    public static class BfConstParam
    {
        public const string BFIRST_LOG_VERSION_100 = "1.0.0";
        public const string BFIRST_SERVER_BASE_URL_FOR_RELEASE = "http://localhost:5080/release/";
        public const string BFIRST_SERVER_BASE_URL_FOR_DEVELOPMENT = "http://localhost:5080/development/";
    }
}
