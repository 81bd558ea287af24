using System.CodeDom.Compiler;
using System.Data.Linq;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace Support.ReestrService {
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class ExternalSEIClient : ClientBase<ExternalSEI>, ExternalSEI {
        
        public ExternalSEIClient() {
        }
        
        public ExternalSEIClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ExternalSEIClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExternalSEIClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ExternalSEIClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }


        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createRequestResponse ExternalSEI.createRequest(createRequestRequest request) {
            return base.Channel.createRequest(request);
        }
        
        public createRequestOut createRequest(createRequestIn createRequest1) {
            createRequestRequest inValue = new createRequestRequest();
            inValue.createRequest = createRequest1;
            createRequestResponse retVal = ((ExternalSEI)(this)).createRequest(inValue);
            return retVal.createRequestResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getEventsResponse ExternalSEI.getEvents(getEventsRequest request) {
            return base.Channel.getEvents(request);
        }
        
        public getEventsOut getEvents(getEventsIn getEvents1) {
            getEventsRequest inValue = new getEventsRequest();
            inValue.getEvents = getEvents1;
            getEventsResponse retVal = ((ExternalSEI)(this)).getEvents(inValue);
            return retVal.getEventsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteEventsResponse ExternalSEI.deleteEvents(deleteEventsRequest request) {
            return base.Channel.deleteEvents(request);
        }
        
        public deleteEventsOut deleteEvents(string[] deleteEvents1) {
            deleteEventsRequest inValue = new deleteEventsRequest();
            inValue.deleteEvents = deleteEvents1;
            deleteEventsResponse retVal = ((ExternalSEI)(this)).deleteEvents(inValue);
            return retVal.deleteEventsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        loadEventDetailsResponse ExternalSEI.loadEventDetails(loadEventDetailsRequest request) {
            return base.Channel.loadEventDetails(request);
        }
        
        public loadEventDetailsOut loadEventDetails(loadEventDetailsIn loadEventDetails1) {
            loadEventDetailsRequest inValue = new loadEventDetailsRequest();
            inValue.loadEventDetails = loadEventDetails1;
            loadEventDetailsResponse retVal = ((ExternalSEI)(this)).loadEventDetails(inValue);
            return retVal.loadEventDetailsResponse1;
        }
    }
}
