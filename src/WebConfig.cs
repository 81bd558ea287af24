using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Support
{
    class WebConfig
    {
        private static EndpointAddress _endpoint;
        private static BasicHttpBinding _binding;
        private static IRequestChannel _channel;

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
            // The channel doubles as the initialized flag, so binding and endpoint are built once
            // per process.
            if (_channel != null) return;

            InitBinding();
            InitEndPoint();

            var channelFactory1 = new ChannelFactory<IRequestChannel>(_binding, _endpoint);
            _channel = channelFactory1.CreateChannel(_endpoint);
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
            _endpoint = new EndpointAddress("https://portal.rosreestr.ru:4433/cxf/External");
        }
    }
}
