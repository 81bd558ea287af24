/*
 * Wraps one LINQ to SQL context (Main) over a database path and handles requests, events and user
 * documents. Init must run before GetInstance. Destroy disposes the context, and
 * DatabasePathChanged copies the file and runs Init again on the copy. DocumentType and
 * ObjectDefinition rows are created on first use and removed once no request or user document
 * points to them. Each event is attached to the request with the same number, and a placeholder
 * request is made if none exists. Most methods submit at once, but DeleteRequest only queues its
 * changes until Commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Windows.Forms;
using System.IO;

namespace Support {
    class DatabaseStore : IDataStore
    {
        /// <summary>
        /// The shared instance. It is null before Init and after Destroy.
        /// </summary>
        static DatabaseStore _wrapper;
        /// <summary>
        /// The path given to Init. It is the comparison value and the copy source in
        /// DatabasePathChanged.
        /// </summary>
        static String _path;

        Main db;

        public static DatabaseStore GetInstance() {
            if(_wrapper == null) {
                throw new SubsystemNotInitialized("DataBaseWrapper");
            }
            return _wrapper;
        }

        /// <summary>
        /// The path is passed to the private constructor as its connectionString.
        /// </summary>
        public static void Init(String path) {
            _path = path;
            _wrapper = new DatabaseStore(path);
        }

        /// <summary>
        /// After this, GetInstance throws until Init is called again.
        /// </summary>
        public static void Destroy() {
            _wrapper.Destory();
            _wrapper = null;
        }

        /// <summary>
        /// The context is disposed before File.Copy, so no open context is using the old file while
        /// it is copied. Any file already at newPath is overwritten.
        /// </summary>
        public static void DatabasePathChanged(string newPath) {
            if(newPath == _path) {
                return;
            }
            Destroy();
            string dirPath = Path.GetDirectoryName(newPath);
            if(!Directory.Exists(dirPath)) {
                Directory.CreateDirectory(dirPath);
            }
            File.Copy(_path, newPath, true);
            Init(newPath);
        }

        /// <summary>
        /// Deferred query that runs against the live context each time it is enumerated.
        /// </summary>
        public IEnumerable<Requests> GetRequestList() {
            return from r in db.Requests select r;
        }

        /// <summary>
        /// Queues deletion of the ObjectDefinition only if no request other than ignoreRequest and
        /// no user document other than userDoc uses it. It returns true when a delete was queued,
        /// and nothing is submitted here. Single throws if no row has that id.
        /// </summary>
        bool RemoveObjDef(int? objDefId, Requests ignoreRequest = null, UserDocuments userDoc = null) {
            if(!objDefId.HasValue) {
                return false;
            }
            if(!PresentObjDefInRequests(objDefId, ignoreRequest) && !PresentObjDefInUserDocuments(objDefId, userDoc)) {
                db.ObjectDefinition.DeleteOnSubmit(db.ObjectDefinition.Single(e => e.IdObjDef == objDefId));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rule as RemoveObjDef, applied to DocumentType rows.
        /// </summary>
        bool RemoveDocType(int? docTypeId, Requests ignoreRequest = null, UserDocuments userDoc = null) {
            if(!docTypeId.HasValue) {
                return false;
            }
            if(!PresentDocumentTypeInRequests(docTypeId, ignoreRequest) && !PresentDocumentTypeInUserDocuments(docTypeId, userDoc)) {
                db.DocumentType.DeleteOnSubmit(db.DocumentType.Single(e => e.IdDocType == docTypeId));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lookup cleanup excludes the request being deleted, so its own reference does not keep
        /// its lookups alive. Nothing is submitted: the caller must call Commit. The method always
        /// returns true.
        /// </summary>
        public bool DeleteRequest(Requests entity) {
            if(entity != null) {
                RemoveDocType(entity.IdDocType, ignoreRequest: entity);
                RemoveObjDef(entity.IdObjDef, ignoreRequest: entity);
            }
            db.Requests.DeleteOnSubmit(entity);
            return true;
        }

        /// <summary>
        /// A null id counts as absent. When doc is given, that document is skipped, so only other
        /// documents count.
        /// </summary>
        bool PresentDocumentTypeInUserDocuments(int? docTypeId, UserDocuments doc) {
            if(!docTypeId.HasValue) {
                return false;
            }
            return
                db.UserDocuments
                    .FirstOrDefault(e => e.IdDocType == docTypeId && (doc == null || e != doc))
                    != null;
        }

        bool PresentObjDefInUserDocuments(int? objDefId, UserDocuments doc) {
            if(!objDefId.HasValue) {
                return false;
            }
            return
                db.UserDocuments
                    .FirstOrDefault(e => e.IdObjDef == objDefId && (doc == null || e != doc))
                    != null;
        }

        /// <summary>
        /// Same test against Requests, with ignoreRequest skipped.
        /// </summary>
        bool PresentDocumentTypeInRequests(int? docTypeId, Requests ignoreRequest) {
            if(!docTypeId.HasValue) {
                return false;
            }
            return
                db.Requests
                    .FirstOrDefault(e => e.IdDocType == docTypeId && (ignoreRequest == null || e != ignoreRequest))
                    != null;
        }

        bool PresentObjDefInRequests(int? objDefId, Requests ignoreRequest) {
            if(!objDefId.HasValue) {
                return false;
            }
            return
                db.Requests
                    .FirstOrDefault(e => e.IdObjDef == objDefId && (ignoreRequest == null || e != ignoreRequest))
                    != null;
        }

        /// <summary>
        /// First throws InvalidOperationException when no request has this id.
        /// </summary>
        public Requests GetRequest(int id) {
            return (from r in db.Requests where r.RequestID == id select r).AsEnumerable().First();
        }

        /// <summary>
        /// Name of the event with the greatest EventDateTime, or null when there are no events. If
        /// several events share that time, First returns whichever row the database yields first.
        /// </summary>
        public string LastEventID {
            get {
                if(!db.Events.Any()) {
                    return null;
                }
                var lastTime = db.Events.Max(x => x.EventDateTime);
                return db.Events.First(x => x.EventDateTime == lastTime).EventName;
            }
        }

        /// <summary>
        /// Lookup ids are resolved first. Those helpers submit on their own, so a newly created
        /// lookup row stays saved even if this insert later fails. A new request starts unviewed,
        /// with Status 0 and its number as the label.
        /// </summary>
        public void CreateRequest(RequestObject obj) {
            int? docTypeId = GetDocTypeId(obj.TypeDoc);
            int? objDefId = GetObjDefId(obj.ObjDef);

            Requests req = new Requests {
                RequestDateTime = obj.RequestDateTime,
                RequestNumber = obj.RequestNumber,
                RequestType = obj.RequestType,
                IsViewed = false,
                Status = 0,
                Label = obj.RequestNumber,

                Region = obj.RegionCode,
                Okato = obj.Okato,
                Oktmo = obj.Oktmo,
                IdDocType = docTypeId,
                IdObjDef = objDefId
            };
            db.Requests.InsertOnSubmit(req);
            db.SubmitChanges();
        }

        /// <summary>
        /// The event and its status row are linked both ways and saved in one SubmitChanges,
        /// together with any placeholder request that CreateBaseEvent queued.
        /// </summary>
        public void CreateEvent(StatusRequestEvent eventInfo) {
            Events ev = CreateBaseEvent(eventInfo);

            RequestStatus req = new RequestStatus {
                Events = ev,
            };
            ev.RequestStatus.Add(req);
            req.StatusCode = eventInfo.StatusCode;
            req.Message = eventInfo.Message;

            db.Events.InsertOnSubmit(ev);
            db.RequestStatus.InsertOnSubmit(req);
            db.SubmitChanges();
        }

        /// <summary>
        /// A document event missing a name, number or type is dropped silently, and no event row is
        /// written.
        /// </summary>
        public void CreateEvent(DocumentRequestEvent eventInfo) {
            if(
                string.IsNullOrEmpty(eventInfo.DocumentName) ||
                string.IsNullOrEmpty(eventInfo.DocumentNumber) ||
                string.IsNullOrEmpty(eventInfo.DocumentType)
                ) {
                return;
            }

            Events ev = CreateBaseEvent(eventInfo);

            RequestDocument reqDoc = new RequestDocument {
                DocumentName = eventInfo.DocumentName,
                DocumentNumber = eventInfo.DocumentNumber,
                Type = eventInfo.DocumentType,

                Events = ev
            };
            ev.RequestDocument.Add(reqDoc);

            db.Events.InsertOnSubmit(ev);
            db.RequestDocument.InsertOnSubmit(reqDoc);
            db.SubmitChanges();
        }

        public void CreateEvent(ReceiptRequestEvent eventInfo) {
            Events ev = CreateBaseEvent(eventInfo);

            // The receipt row holds only the link to its event.
            RequestReceipt reqReceipt = new RequestReceipt();
            ev.RequestReceipt.Add(reqReceipt);
            reqReceipt.Events = ev;

            db.Events.InsertOnSubmit(ev);
            db.RequestReceipt.InsertOnSubmit(reqReceipt);
            db.SubmitChanges();
        }

        /// <summary>
        /// Get-or-create. It returns the id of the DocumentType whose text matches, or inserts one
        /// and submits immediately so the database assigns IdDocType. That submit also flushes
        /// every other pending change in the context. Null or empty text gives null.
        /// SingleOrDefault throws if two rows share the text.
        /// </summary>
        int? GetDocTypeId(string docTypeStr) {
            if(string.IsNullOrEmpty(docTypeStr)) {
                return null;
            }
            var docType = db.DocumentType.SingleOrDefault(e => e.DocType == docTypeStr);
            if(docType == null) {
                docType = new DocumentType { DocType = docTypeStr };
                db.DocumentType.InsertOnSubmit(docType);
                db.SubmitChanges();
            }
            return docType.IdDocType;
        }

        /// <summary>
        /// Same get-or-create scheme as GetDocTypeId, for ObjectDefinition.
        /// </summary>
        int? GetObjDefId(string objDefStr) {
            if(string.IsNullOrEmpty(objDefStr)) {
                return null;
            }
            var objDef = db.ObjectDefinition.SingleOrDefault(e => e.ObjDef == objDefStr);
            if(objDef == null) {
                objDef = new ObjectDefinition { ObjDef = objDefStr };
                db.ObjectDefinition.InsertOnSubmit(objDef);
                db.SubmitChanges();
            }
            return objDef.IdObjDef;
        }

        /// <summary>
        /// The event type is stored as the enum's name. The event is queued by the caller, not
        /// here.
        /// </summary>
        private Events CreateBaseEvent(BaseRequestEvent eventInfo) {
            Events ev = new Events {
                EventDateTime = eventInfo.DateTime,
                EventName = eventInfo.ID,
                Type = eventInfo.Type.ToString()
            };

            // If several requests share the number, the first one returned gets the event. If none
            // exists, a placeholder request is built from the event's number and date and queued
            // without submitting.
            IEnumerable<Requests> request = db.Requests.Where(r => r.RequestNumber == eventInfo.RequestNumber);
            if(!request.Any()) {
                var newReq = new Requests() {
                    RequestNumber = eventInfo.RequestNumber,
                    RequestDateTime = eventInfo.DateTime,
                    Label = eventInfo.RequestNumber
                };
                request = new List<Requests>() { newReq };
                db.Requests.InsertOnSubmit(newReq);
            }
            request.First().IsViewed = false;
            ev.Requests = request.First();
            request.First().Events.Add(ev);

            return ev;
        }

        private DatabaseStore(string connectionString) {
            db = CreateDBGuard.GetDBInstance(connectionString);
        }

        private void Destory() {
            db.Dispose();
            db = null;
        }

        /// <summary>
        /// Last runs in memory and throws when no request matches. The new label is submitted at
        /// once.
        /// </summary>
        public void ChangeLabel(int id, string label) {
            (from r in db.Requests where r.RequestID == id select r).AsEnumerable().Last().Label = label;
            db.SubmitChanges();
        }

        /// <summary>
        /// Filters through the event-to-request link, so only statuses whose event belongs to
        /// request id are returned. The query is deferred.
        /// </summary>
        public IEnumerable<RequestStatus> GetStatusEvents(int id) {
            return from st in db.RequestStatus where st.Events.Requests.RequestID == id select st;
        }

        public IEnumerable<RequestDocument> GetStatusDocs(int id) {
            return from st in db.RequestDocument where st.Events.Requests.RequestID == id select st;
        }

        public IEnumerable<UserDocuments> GetUserDocs() {
            return db.UserDocuments;
        }

        /// <summary>
        /// Collects user documents whose DocPath fails IsValidPath and deletes them. It returns
        /// their file paths without case-insensitive duplicates: for example, "C:\A.pdf" and
        /// "c:\a.pdf" give one entry, keeping the first spelling. It returns null, not an empty
        /// list, when nothing is invalid.
        /// </summary>
        List<string> RemoveInvalidUserDocs() {
            var docs2Delete = new List<UserDocuments>();
            foreach(var doc in db.UserDocuments) {
                if(!UserDocHelper.IsValidPath(doc.DocPath)) {
                    docs2Delete.Add(doc);
                }
            }
            if(docs2Delete.Count() == 0) {
                return null;
            }

            var fileSet = new SortedSet<string>();
            var res = new List<string>();
            foreach(var doc in docs2Delete) {
                string path = UserDocHelper.GetFilePath(doc.DocPath);
                if(fileSet.Add(path.ToLower())) {
                    res.Add(path);
                }
            }
            DeleteUserDocs(docs2Delete);
            return res;
        }

        /// <summary>
        /// The documents are deleted and submitted before the lookup cleanup, so the presence
        /// queries no longer find them. Each lookup id is checked once thanks to the sets, and a
        /// second submit happens only if some lookup row was queued for deletion.
        /// </summary>
        void DeleteUserDocs(IEnumerable<UserDocuments> docs2Del) {
            var docTypeSet = new HashSet<int>();
            var objDefTypeSet = new HashSet<int>();

            foreach(var doc in docs2Del) {
                if(doc.IdDocType != null) {
                    docTypeSet.Add(doc.IdDocType.Value);
                }
                if(doc.IdObjDef != null) {
                    objDefTypeSet.Add(doc.IdObjDef.Value);
                }
            }
            db.UserDocuments.DeleteAllOnSubmit(docs2Del);
            db.SubmitChanges();
            bool wasSubmit = false;
            foreach(var docTypeId in docTypeSet) {
                if(RemoveDocType(docTypeId)) {
                    wasSubmit = true;
                }
            }
            foreach(var objDefId in objDefTypeSet) {
                if(RemoveObjDef(objDefId)) {
                    wasSubmit = true;
                }
            }
            if(wasSubmit) {
                db.SubmitChanges();
            }
        }

        /// <summary>
        /// Ids with no matching document are ignored. All user documents are loaded and filtered in
        /// memory.
        /// </summary>
        public void DeleteUserDocs(IEnumerable<UserDocInfo> docsInfo2Delete) {
            var idSet = new HashSet<int>();
            foreach(var docInfo in docsInfo2Delete) {
                idSet.Add(docInfo.IdUserDoc);
            }
            var docs2Delete = new List<UserDocuments>();
            foreach(var doc in db.UserDocuments) {
                if(idSet.Contains(doc.IdUserDoc)) {
                    docs2Delete.Add(doc);
                }
            }
            DeleteUserDocs(docs2Delete);
        }

        /// <summary>
        /// Invalid entries are removed first, and that step submits on its own. UserDocFiller then
        /// uses presentInfo to skip paths already recorded and addDocAction to queue new rows. The
        /// queued rows are submitted only when FillDocs returns true. The return value is the list
        /// of missing files from RemoveInvalidUserDocs, which may be null.
        /// </summary>
        public List<string> RebuildUserDocs(ProgressBar progress, string dirPath = null) {
            var missedFiles = RemoveInvalidUserDocs();
            Func<string, bool> presentInfo = path => {
                // Contains makes this a substring match, so a path counts as present if any stored
                // DocPath contains it.
                return db.UserDocuments.FirstOrDefault(e => e.DocPath.Contains(path)) != null;
            };
            Func<string, string, string, DateTime?, bool> addDocAction =
                (path, docType, objDef, docDate) => {
                    db.UserDocuments.InsertOnSubmit(
                        new UserDocuments {
                            IdDocType = GetDocTypeId(docType),
                            IdObjDef = GetObjDefId(objDef),
                            DocPath = path,
                            DocDate = docDate
                        });
                    return true; // insert allways successed
                };
            var fillAction = new UserDocFiller();
            if(fillAction.FillDocs(progress, presentInfo, addDocAction, dirPath)) {
                db.SubmitChanges();
            }
            return missedFiles;
        }

        /// <summary>
        /// First throws when no request has this id. The change is submitted immediately.
        /// </summary>
        public void RequestViewed(int id, bool viewed) {
            (from req in db.Requests where req.RequestID == id select req).First().IsViewed = viewed;
            db.SubmitChanges();
        }

        /// <summary>
        /// Flushes all queued changes. It is needed after DeleteRequest, which only queues.
        /// </summary>
        public void Commit() {
            db.SubmitChanges();
        }
    }

}
