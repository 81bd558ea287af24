/*
 * Sends one request description to the running PipeServer over the local named pipe. SendMessage
 * builds an XML root with fixed element names that the server's ParseMessage reads back. SendXml
 * connects, writes the document as base64 text and closes the pipe, so each PipeClient instance
 * carries exactly one message.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Xml.Linq;

namespace Support
{
    public class PipeClient
    {
        readonly NamedPipeClientStream _pipe;

        /// <summary>
        /// Connects briefly to the server pipe; true means a listener answered within 3 seconds.
        /// The stream is closed at once, which the server reads as an empty message.
        /// </summary>
        public static bool TryConnect()
        {
            var dummyPipe = new NamedPipeClientStream(".", PipeServer.PipeServerStreamName, PipeDirection.Out);
            try
            { 
                dummyPipe.Connect(3000);
            }
            catch (TimeoutException)
            {
                return false;
            }
            finally
            {
                dummyPipe.Dispose();
            }
            return true;
        }

        public PipeClient()
        {
            // Creates the stream without connecting; SendXml connects when a message is ready.
            _pipe = new NamedPipeClientStream(".", PipeServer.PipeServerStreamName, PipeDirection.Out);
        }

        public void SendMessage(string documentsDir, string requestNumber, RequestParams reqParams)
        {
            
            XElement root = new XElement("root");

            XElement DocumentsDir = new XElement("DocumentsDir", documentsDir);
            root.Add(DocumentsDir);
            XElement ArhivePath = new XElement("ArhivePath", reqParams.ArhivePath);
            root.Add(ArhivePath);
            XElement Number = new XElement("Number", requestNumber);
            root.Add(Number);
            XElement RegionCode = new XElement("RegionCode", reqParams.Region);
            root.Add(RegionCode);
            XElement TypeCode = new XElement("TypeCode", reqParams.RequestType);
            root.Add(TypeCode);

            XElement Okato = new XElement("Okato", reqParams.Okato);
            root.Add(Okato);

            XElement Oktmo = new XElement("Oktmo", reqParams.Oktmo);
            root.Add(Oktmo);

            // TypeDoc and ObjDef are written only when non-empty, and the server reads a missing
            // one as null. The other elements are always written, which the server requires.
            if (!string.IsNullOrEmpty(reqParams.TypeDoc))
                root.Add(new XElement("TypeDoc", reqParams.TypeDoc));
            if (!string.IsNullOrEmpty(reqParams.ObjDef))
                root.Add(new XElement("ObjDef", reqParams.ObjDef));
            SendXml(root);
        }

        private void SendXml(XElement root)
        {
            // Throws TimeoutException when no server accepts within 10 seconds.
            _pipe.Connect(10000);

            string data;
            using (var stream = new MemoryStream())
            {
                new XDocument(root).Save(stream);
                // Base64 keeps the payload plain ASCII text, which the server collects with
                // Encoding.Default and decodes back to the same XML bytes.
                data = Convert.ToBase64String(stream.ToArray());
            }
            // Disposing the writer also closes the pipe. The server reads until that end of stream
            // to know the message is complete.
            using (var sw = new StreamWriter(_pipe))
            {
                sw.Write(data);
                sw.Flush();
            }

            _pipe.Close();
        }
    }
}
