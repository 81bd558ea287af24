namespace Support.ReestrService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:ws.request.pgu.sids.fccland.ru", ConfigurationName="ReestrService.ExternalSEI")]
    public interface ExternalSEI {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ws.request.pgu.sids.fccland.ru/createRequest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createRequestResponse createRequest(createRequestRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ws.request.pgu.sids.fccland.ru/getEvents", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getEventsResponse getEvents(getEventsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ws.request.pgu.sids.fccland.ru/deleteEvents", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        deleteEventsResponse deleteEvents(deleteEventsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:ws.request.pgu.sids.fccland.ru/loadEventDetails", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        loadEventDetailsResponse loadEventDetails(loadEventDetailsRequest request);
    }
}
