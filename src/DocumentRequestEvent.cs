/*
 * Builds an outgoing-document event from a service event record and its details. The binary
 * payload is kept as FileContent. The details XML is scanned for text inside elements named type,
 * num and name, which become DocumentType, DocumentNumber and DocumentName. A parse failure ends
 * scanning silently, so any property not yet reached stays null.
 */
using System.Xml;
using System.IO;

namespace Support
{
    public class DocumentRequestEvent : BaseRequestEvent
    {
        public DocumentRequestEvent(ReestrService.eventStruct eventInfo, ReestrService.loadEventDetailsOut detailsInfo)
            : base(eventInfo, EventType.OUTDOC)
        {
            FileContent = detailsInfo.binary;

            XmlTextReader reader = new XmlTextReader(new StringReader(detailsInfo.detailsXML));
            // With no resolver, external references such as DTDs are not fetched while reading.
            reader.XmlResolver = null;
            try
            {
                // The section is 0 outside the three tracked elements, and 1, 2 or 3 inside type,
                // num or name. Other element names leave it unchanged, so text of an unknown child
                // inside type still lands in DocumentType. Any closing tag resets it to 0.
                int section = 0;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "type")
                            {
                                section = 1;
                            }
                            else if (reader.Name == "num")
                            {
                                section = 2;
                            }
                            else if (reader.Name == "name")
                            {
                                section = 3;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            section = 0;
                            break;
                        case XmlNodeType.Text:
                            if (section == 1)
                            {
                                // If an element repeats, each later text overwrites the earlier
                                // one, so the last occurrence wins.
                                DocumentType = reader.Value;
                            }
                            else if (section == 2)
                            {
                                DocumentNumber = reader.Value;
                            }
                            else if (section == 3)
                            {
                                DocumentName = reader.Value;
                            }
                            break;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        public string DocumentNumber { get; private set; }

        public string DocumentType { get; private set; }

        public string DocumentName { get; private set; }
    }
}
