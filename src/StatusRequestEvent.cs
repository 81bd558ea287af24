/*
 * Builds a status event either from the service's details XML, taking the text of its code and
 * message elements, or directly from a RequestStatus record.
 */
using System;
using System.IO;
using System.Xml;
using Support.ReestrService;

namespace Support
{
	/// <summary>
	/// Класс события статуса.
	/// </summary>
	public class StatusRequestEvent : BaseRequestEvent
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="eventInfo"> Информация о событии.</param>
		/// <param name="detailsInfo"> Данные о событии.</param>
		public StatusRequestEvent(eventStruct eventInfo, loadEventDetailsOut detailsInfo)
			: base(eventInfo, EventType.STATUS)
		{
			var reader = new XmlTextReader(new StringReader(detailsInfo.detailsXML));
			reader.XmlResolver = null;
			try
			{
				// section tracks whose text is being read: 1 for code, 2 for message, 0 after any
				// end tag. For <code>5</code><message>Done</message>, StatusCode becomes "5" and
				// Message becomes "Done", and a repeated element keeps the last text.
				int section = 0;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							if (reader.Name == "code")
							{
								section = 1;
							}
							if (reader.Name == "message")
							{
								section = 2;
							}
							break;
						case XmlNodeType.EndElement:
							section = 0;
							break;
						case XmlNodeType.Text:
							if (section == 1)
							{
								StatusCode = reader.Value;
							}
							if (section == 2)
							{
								Message = reader.Value;
							}
							break;
					}
				}
			}
			catch (Exception)
			{
			}
		    // Malformed XML silently stops the loop and keeps whatever was read. A missing or
		    // empty value then throws ArgumentException, which parseEvent catches so the event is
		    // dropped.
		    if (string.IsNullOrEmpty(StatusCode) || string.IsNullOrEmpty(Message))
			{
				throw new ArgumentException();
			}
		}

	    public StatusRequestEvent(RequestStatus data) : base(data.Events, EventType.STATUS)
	    {
	        StatusCode = data.StatusCode;
	        Message = data.Message;
	    }

	    public string StatusCode { get; private set; }

		public string Message { get; private set; }
	}
}
