/*
 * Defines three request event kinds and a store contract that creates requests and one kind of
 * event record per kind.
 */
namespace Support
{
    public enum EventType
    {
        STATUS,
        OUTDOC,
        RECEIPT
    }
    interface IDataStore
    {
        void CreateRequest(RequestObject request);
        void CreateEvent(StatusRequestEvent eventInfo);
        void CreateEvent(DocumentRequestEvent eventInfo);
        void CreateEvent(ReceiptRequestEvent eventInfo);
    }
}
