/*
 * Common base for request events. Subclasses build it either from an incoming eventStruct or from
 * a stored Events row, and only subclasses can set FileContent.
 */
using System;
using Support.ReestrService;

namespace Support {
    public class BaseRequestEvent {
        public readonly string ID;
        public readonly EventType Type;
        public readonly DateTime DateTime;
        public readonly string RequestNumber;
        public byte[] FileContent { get; protected set; }

        protected BaseRequestEvent(eventStruct data, EventType type) {
            ID = data.eventID;
            DateTime = data.eventDate;
            RequestNumber = data.requestNumber;
            Type = type;
        }

        /// <summary>
        /// Rebuilds the event from a stored row. ID is read from EventName because CreateBaseEvent
        /// writes the event ID there.
        /// </summary>
        protected BaseRequestEvent(Events data, EventType type) {
            ID = data.EventName;
            DateTime = data.EventDateTime;
            RequestNumber = data.Requests.RequestNumber;
            Type = type;
        }
    }
}
