namespace Support.ReestrService {
    using System;
    
    /// <summary>
    /// Result of a service call: success flag and the service's message.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class statusStruct {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public bool result;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string message;
        
    }
    
    /// <summary>
    /// A new request: its codes and the signed request archive.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class createRequestIn {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string region;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string requestType;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public string okato;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public string oktmo;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary", Order=4)]
        public byte[] requestData;
        
    }
    
    /// <summary>
    /// Answer to createRequest: the status and the number given to the request.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class createRequestOut {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public statusStruct status;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string requestNumber;
        
    }
    
    /// <summary>
    /// Asks for the events after lastEventID; an empty ID asks for all.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class getEventsIn {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string lastEventID;
        
    }
    
    /// <summary>
    /// One event in the getEvents answer.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class eventStruct {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string eventID;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public System.DateTime eventDate;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=2)]
        public string requestNumber;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=3)]
        public string eventType;
        
    }
    
    /// <summary>
    /// Answer to getEvents: the status and the events in order.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class getEventsOut {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public statusStruct status;
        
        [System.Xml.Serialization.XmlElementAttribute("events", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public eventStruct[] events;
        
    }
    
    /// <summary>
    /// Answer to deleteEvents.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class deleteEventsOut {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public statusStruct status;
        
    }
    
    /// <summary>
    /// Asks for the details of one event.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class loadEventDetailsIn {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public string eventID;
        
    }
    
    /// <summary>
    /// Answer to loadEventDetails: the status, the details XML and the event's file.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru")]
    public partial class loadEventDetailsOut {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public statusStruct status;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public string detailsXML;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary", Order=2)]
        public byte[] binary;
        
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class createRequestRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru", Order=0)]
        public createRequestIn createRequest;
        
        public createRequestRequest() {
        }
        
        public createRequestRequest(createRequestIn createRequest) {
            this.createRequest = createRequest;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class createRequestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="createRequestResponse", Namespace="urn:ws.request.pgu.sids.fccland.ru", Order=0)]
        public createRequestOut createRequestResponse1;
        
        public createRequestResponse() {
        }
        
        public createRequestResponse(createRequestOut createRequestResponse1) {
            this.createRequestResponse1 = createRequestResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getEventsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru", Order=0)]
        public getEventsIn getEvents;
        
        public getEventsRequest() {
        }
        
        public getEventsRequest(getEventsIn getEvents) {
            this.getEvents = getEvents;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getEventsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getEventsResponse", Namespace="urn:ws.request.pgu.sids.fccland.ru", Order=0)]
        public getEventsOut getEventsResponse1;
        
        public getEventsResponse() {
        }
        
        public getEventsResponse(getEventsOut getEventsResponse1) {
            this.getEventsResponse1 = getEventsResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class deleteEventsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("eventID", IsNullable=false)]
        public string[] deleteEvents;
        
        public deleteEventsRequest() {
        }
        
        public deleteEventsRequest(string[] deleteEvents) {
            this.deleteEvents = deleteEvents;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class deleteEventsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="deleteEventsResponse", Namespace="urn:ws.request.pgu.sids.fccland.ru", Order=0)]
        public deleteEventsOut deleteEventsResponse1;
        
        public deleteEventsResponse() {
        }
        
        public deleteEventsResponse(deleteEventsOut deleteEventsResponse1) {
            this.deleteEventsResponse1 = deleteEventsResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class loadEventDetailsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru", Order=0)]
        public loadEventDetailsIn loadEventDetails;
        
        public loadEventDetailsRequest() {
        }
        
        public loadEventDetailsRequest(loadEventDetailsIn loadEventDetails) {
            this.loadEventDetails = loadEventDetails;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class loadEventDetailsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="loadEventDetailsResponse", Namespace="urn:ws.request.pgu.sids.fccland.ru", Order=0)]
        public loadEventDetailsOut loadEventDetailsResponse1;
        
        public loadEventDetailsResponse() {
        }
        
        public loadEventDetailsResponse(loadEventDetailsOut loadEventDetailsResponse1) {
            this.loadEventDetailsResponse1 = loadEventDetailsResponse1;
        }
    }
    
}
