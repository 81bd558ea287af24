using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Support
{
    class WebConfig
    {
        private const string ServiceAddressKey = "ServiceAddress";
        private static EndpointAddress _endpoint;
        private static BasicHttpBinding _binding;

        public static BasicHttpBinding Binding
        {
            get { Init(); return _binding; }
        }

        public static EndpointAddress EndPoint
        {
            get { Init(); return _endpoint; }
        }
        
        ///////////////////////////////////
        // Private
        ///////////////////////////////////
        static void Init()
        {
            // The endpoint doubles as the initialized flag, so binding and endpoint are built once
            // per process. (A raw IRequestChannel factory, which needs no service contract on
            // Windows, is refused under Mono, and nothing used its channel.)
            if (_endpoint != null) return;

            InitBinding();
            InitEndPoint();
        }

        private static void InitBinding()
        {
            var basicHttpBinding = new BasicHttpBinding();
            // One gigabyte limit, so large registry responses are not rejected by the default size
            // cap.
            basicHttpBinding.MaxReceivedMessageSize = 1073741824;
            basicHttpBinding.SendTimeout = new System.TimeSpan(0, 30, 0);
            basicHttpBinding.ReceiveTimeout = new System.TimeSpan(0, 30, 0);
            // Transport mode requires HTTPS and lets the client certificate authenticate the TLS
            // connection.
            basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;

            _binding = basicHttpBinding;
        }

        private static void InitEndPoint()
        {
            // The address may be changed in the settings registry key, e.g. to point at a local service.
            var address = AppSettings.GetSettingsRegistry().GetValue(ServiceAddressKey, "https://portal.rosreestr.ru:4433/cxf/External");
            _endpoint = new EndpointAddress(address.ToString());
        }
    }
}
