/*
 * Wraps one stored request for display, copying its label, identifier, date, number and viewed
 * flag and adding the region, type and location codes passed in. Setting Viewed raises ViewedEvent
 * with the request's ID, so listeners learn which request changed and its new state.
 */
using System;

namespace Support
{
    public class HolderInfoRequest
    {
        public  delegate void ViewedChanged(int id, bool viewed);

        public string DisplayName { get; set; }
        public int ID { get; private set; }
        public DateTime Date { get; private set; }
        public string ReqNumber { get; private set; }
        public string Region { get; private set; }
        public string Type { get; private set; }
        public string Okato { get; private set; }
        public string Oktmo { get; private set; }
        public string CommentReq { get; private set; } 
        
        public event ViewedChanged ViewedEvent;

        private bool _viewed;

        public bool Viewed
        {
            get { return _viewed; }
            set { 
                // Fires on every assignment, even when the value is unchanged. The constructor
                // writes the field directly, so creating an object raises nothing.
                _viewed = value;
                OnViewedEvent(_viewed);
            }
        }

        public void OnViewedEvent(bool viewed)
        {
            if (ViewedEvent != null)
            {
                ViewedEvent(ID, viewed);
            }
        }

        public HolderInfoRequest(Requests requests, string region, string type, string okato, string oktmo)
        {
            DisplayName = requests.Label;
            ID = requests.RequestID;
            Date = requests.RequestDateTime;
            ReqNumber = requests.RequestNumber;
            _viewed = requests.IsViewed;
            Region = region;
            Type = type;
            Okato = okato;
            Oktmo = oktmo;
            // Joins the document type and the object definition with a space. "A" and "B" give "A
            // B", only "B" gives "B", and neither leaves null.
            CommentReq = requests.DocumentType!=null?requests.DocumentType.DocType:null;
            if (!string.IsNullOrEmpty(CommentReq))
            {
                CommentReq += " ";
            }
            if(requests.ObjectDefinition!=null)
                CommentReq += requests.ObjectDefinition.ObjDef;
        }
    }
}
