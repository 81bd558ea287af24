/*
 * Receives request descriptions from other processes over a local named pipe and hands each one to
 * a callback. Init stores the callback and starts a background listener thread. That thread
 * accepts one connection at a time, reads it to the end, base64-decodes it, parses the XML and
 * calls the callback with a RequestObject on that same thread. Destroy sets a stop flag and makes
 * a dummy connection, so the blocked wait returns and the loop can check the flag. GetInstance
 * throws until Init has run.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace Support
{
    class PipeServer
    {
        #region Singleton
        private static PipeServer _server;
        private Thread _listenerThread;
        private readonly Action<RequestObject> _action;
        /// <summary>
        /// Read and written under LockObj. The loop only sees a change after the current wait for a
        /// connection returns.
        /// </summary>
        private bool _endListen; 

        #endregion

        #region Connection

        /// <summary>
        /// Shared with PipeClient so both ends open the same pipe.
        /// </summary>
        public static string PipeServerStreamName = "0E6216E9-61CF-4B96-9585-E02CA4E25DA5_PipeServerRequestMonitor";
        private NamedPipeServerStream _pipe;
        private static readonly object LockObj = new object();

        #endregion

        #region SingletonMethods

        public static void Init(Action<RequestObject> action)
        {
            _server = new PipeServer(action);
            _server.InitServer();
        }

        public static void Destroy()
        {
            _server.DestoryServer();
            _server = null;
        }

        public static PipeServer GetInstance()
        {
            if (_server == null)
            {
                throw new SubsystemNotInitialized("PipeServer");
            }
            return _server;
        }

        #endregion

        #region Local Methods

        private PipeServer(Action<RequestObject> action)
           {
               _action = action;
           
           }

        private void InitServer()
        {
            _listenerThread = new Thread(PipeConnection);
            // The callback runs on this thread, not the UI thread, so any code it reaches that
            // touches forms has to marshal to the UI thread.
            _listenerThread.SetApartmentState(ApartmentState.STA);
            _listenerThread.IsBackground = true;
            _listenerThread.Start();

        }

        private void DestoryServer()
        {
            lock (LockObj)
            {
                _endListen = true;
                PipeClient.TryConnect();
            }
            // The listener leaves its loop after the wake-up connection and releases the pipe, so
            // the next Init can create it again. The wait is bounded: a request being handled may
            // be waiting for a lock that the caller of Destroy holds.
            _listenerThread.Join(10000);
        }

        private void PipeConnection()
        {
            // At most one server instance of this name exists. The listener thread owns it for the
            // life of the loop and disposes it on exit.
            _pipe = new NamedPipeServerStream(PipeServerStreamName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            byte[] buffer = new byte[512];

            while (true)
            {
                lock (LockObj)
                {
                    if (_endListen) break;
                }
                
                _pipe.WaitForConnection();
                
                string message = "";
                int numBytes;
                // One message per connection: the client closes its end after writing it, so Read
                // returns 0 at the message's end.
                while ((numBytes = _pipe.Read(buffer, 0, buffer.Length)) > 0)
                {
                    message += Encoding.Default.GetString(buffer, 0, numBytes);
                }

                // Disconnect frees the single instance for the next client before the message is
                // processed.
                _pipe.Disconnect();

                // The dummy connection from TryConnect sends nothing. The empty string decodes to
                // zero bytes, XML loading fails on the empty stream, and ParseMessage returns
                // without calling the callback.
                Byte[] messageBytes = Convert.FromBase64String(message);
                ParseMessage(new MemoryStream(messageBytes));
            }
            _pipe.Dispose();
        }

        private void ParseMessage(Stream s)
         {
            XDocument xDoc;
            try
            {
                // DTDs are refused and no resolver is set, so only the document's own content is
                // parsed.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = System.Xml.XmlReader.Create(s, settings))
                {
                    xDoc = XDocument.Load(reader);
                }
            }
            catch
             {
                 // Input that is not well-formed XML is dropped, and the client receives no reply
                 // either way.
                 return;
             }
            XElement xRequest = xDoc.Root;
            if (xRequest == null)
                return;
            try
            {
                // A missing required element makes .Value throw NullReferenceException, which the
                // catch below turns into dropping the whole message. TypeDoc and ObjDef are
                // optional.
                string path = xRequest.Element("DocumentsDir").Value;
                string arhpath = xRequest.Element("ArhivePath").Value;
                string number = xRequest.Element("Number").Value;
                string regionCode = xRequest.Element("RegionCode").Value;
                string typeCode = xRequest.Element("TypeCode").Value;
                string okato = xRequest.Element("Okato").Value;
                string oktmo = xRequest.Element("Oktmo").Value;
                var td = xRequest.Element("TypeDoc");
                var od = xRequest.Element("ObjDef");
                string typeDoc = td != null ? td.Value : null;
                string objDef = od != null ? od.Value : null;
                // The request time is the moment of receipt, because the client sends none. A
                // NullReferenceException raised inside the callback is swallowed by the same
                // catch.
                _action(new RequestObject
                                          {
                                              DocumentPath = path,
                                              ArchivePath = arhpath,
                                              RequestNumber = number,
                                              RegionCode = regionCode,
                                              RequestType = typeCode,
                                              Okato = okato,
                                              Oktmo = oktmo,
                                              RequestDateTime = DateTime.Now,
                                              TypeDoc = typeDoc,
                                              ObjDef = objDef,
                                          });
            }
            catch(NullReferenceException){}
         }
        #endregion 
    }
}
