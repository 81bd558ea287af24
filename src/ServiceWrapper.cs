/*
 * Wraps the generated ExternalSEIClient for one user certificate. The constructor sets the client
 * certificate and the process-wide proxy. CreateRequest uploads a packed archive and returns the
 * number the service assigns, and GetEvents fetches new events and turns each into a typed event
 * object. Every service reply carries a status, and a false result becomes a ServiceException with
 * the service's message. ServiceUpdater builds a new wrapper on each synchronisation and passes
 * DatabaseStore's last event ID to GetEvents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.Windows.Forms;
using Support.ReestrService;
using Support.Properties;

namespace Support
{
	/// <summary>
	/// Обертка для ExternalSEIClient
	/// </summary>
	public class ServiceWrapper
	{
		readonly ExternalSEIClient _ws;

		/// <summary>
		/// Конструктор. Инициализирует клиентскую часть сервиса внешних систем.
		/// </summary>
        /// <param name="certificate">Сертификат пользователя.</param>
        public ServiceWrapper(X509Certificate2 certificate)
        {
            // Adds a callback to the global ServicePointManager that accepts a server certificate
            // only when SSL validation reported no errors, which affects every HTTPS connection in
            // the process.
            ServicePointManager.ServerCertificateValidationCallback += (object s, X509Certificate c, X509Chain ch, SslPolicyErrors ssl) => ssl == SslPolicyErrors.None;
		    _ws = new ExternalSEIClient(WebConfig.Binding, WebConfig.EndPoint);
            _ws.ClientCredentials.ClientCertificate.Certificate = certificate;
            InitProxy();
		}

		/// <summary>
		/// Создает запрос.
		/// </summary>
        /// <param name="p">Параметры запроса.</param>
        /// <returns>Номер запроса.</returns>
        /// <exception cref="ServiceException">Исключение сервиса.</exception>
        public string CreateRequest(RequestParams p)
		{
			// The whole archive file is read into memory before the call, so a missing file throws
			// from File.ReadAllBytes outside the try below.
			var input = new createRequestIn { region = p.Region, requestType = p.RequestType, okato = p.Okato, oktmo = p.Oktmo, requestData = File.ReadAllBytes(p.ArhivePath)};
			createRequestOut output;
			try
			{
				output = _ws.createRequest(input);
			}
            catch (Exception exp)
            {
                // Transport and fault errors are shown to the user and then rethrown as a
                // ServiceException that carries only the message text.
                MessageBox.Show("Веб сервис вернул следующее сообщение: " + exp.Message);
                throw new ServiceException(exp.Message);
            }
            if (!output.status.result)
            {
                throw new ServiceException(output.status.message);
            }
		    return output.requestNumber;
		}

		/// <summary>
		/// Возвращает новые события.
		/// </summary>
		/// <param name="lastEventID"> Номер события, начиная с которого необходимо возвращать результат. При вызове первый раз передается пустая строка.</param>
	    /// <returns>Новые события.</returns>
        public IEnumerable<BaseRequestEvent> GetEvents(string lastEventID)
        {
            var inputData = new getEventsIn { lastEventID = lastEventID };
            var events = _ws.getEvents(inputData);
            if (!events.status.result)
            {
                throw new ServiceException(events.status.message);
            }
            var parsedEvents = new List<BaseRequestEvent>();
            if (events.events != null)
            {
                foreach (var ev in events.events)
                {
                    // Each event needs one more loadEventDetails round trip. A failed status on
                    // any of them aborts the whole call and discards the events already parsed.
                    var req4Details = new loadEventDetailsIn { eventID = ev.eventID };
                    var details = _ws.loadEventDetails(req4Details);
                    if (!details.status.result)
                    {
                        throw new ServiceException(details.status.message);
                    }
                    var parsedEvent = parseEvent(ev, details);
                    // Events of unknown type or with unusable details come back as null from
                    // parseEvent and are skipped.
                    if (parsedEvent != null)
                    {
                        parsedEvents.Add(parsedEvent);
                    }
                }
            }
            return parsedEvents;
        }

        /// <summary>
        /// Инициализация proxy-сервера в соответствии с настойками.
        /// </summary>
        private void InitProxy()
        {
            var proxySet = new Proxy();
            // This setting changes WebRequest.DefaultWebProxy for the whole process, and a
            // UseProxy value that matches none of the three cases leaves the current proxy
            // untouched.
            switch ((Proxy.ProxyType)proxySet.UseProxy)
            {
                case Proxy.ProxyType.AbsentProxy:
                    WebRequest.DefaultWebProxy = null;
                    break;
                case Proxy.ProxyType.SetProxy:
                    var proxy = new WebProxy(proxySet.Host, (int)proxySet.Port);
                    // With stored credentials, the login and password are sent; otherwise the
                    // proxy gets the current user's default credentials.
                    if (proxySet.UseCredentials)
                    {
                        proxy.Credentials = new NetworkCredential(proxySet.Login, proxySet.Password);
                        proxy.UseDefaultCredentials = false;
                    }
                    else
                    {
                        proxy.UseDefaultCredentials = true;
                    }
                    WebRequest.DefaultWebProxy = proxy;
                    break;
                case Proxy.ProxyType.DefaultProxy:
                    var systemProxy = System.Net.WebProxy.GetDefaultProxy();
                    systemProxy.UseDefaultCredentials = true;
                    WebRequest.DefaultWebProxy = systemProxy;
                    break;
            }
        }

        /// <summary>
        /// Разбирает данные о событии.
        /// </summary>
        /// <param name="s"> Данные о событии. </param>
        /// <param name="details"> Подробности о событии. </param>
        /// <returns> Разобранное событие. </returns>
        private BaseRequestEvent parseEvent(eventStruct s, loadEventDetailsOut details)
        {
            try
            {
                EventType type;
                // Enum.TryParse is case-sensitive here, so eventType must match an EventType
                // member name exactly, such as "STATUS"; a failed parse falls through to the throw
                // below.
                if (Enum.TryParse(s.eventType, out type))
                {
                    switch (type)
                    {
                        case EventType.STATUS:
                            return new StatusRequestEvent(s, details);
                        case EventType.RECEIPT:
                            return new ReceiptRequestEvent(s, details);
                        case EventType.OUTDOC:
                            return new DocumentRequestEvent(s, details);
                    }
                }
                // An ArgumentException from here or from an event constructor, such as
                // StatusRequestEvent without a code or message, is caught so that event is
                // dropped. Other exceptions, such as a failed decryption in ReceiptRequestEvent,
                // still reach the caller.
                throw new ArgumentException("Неизвестный тип события " + s.eventType);
            }
            catch (ArgumentException)
            {
            }
            return null;
        }
	}
}
