/*
 * Acts as a front end over the settings, file repository, database store, updater and pipe server
 * singletons. Attach initializes them from the settings and subscribes them to settings change
 * events, and Detach undoes that and destroys them. The members below reach the singletons through
 * GetInstance after Attach has run. Document conversion resolves each document to a file,
 * unpacking ZIP archives into a fresh temporary folder, then passes the paths to XmlToHtml. New
 * requests from the pipe server and new items from the updater are relayed to callers through
 * UpdateGuiRequest and NewItemsEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using System.IO;
using Support;
using Support.API;

namespace Support.Api
{
    public class Kernel
    {
        /// <summary>
        /// Records whether Attach started the pipe server, so Detach destroys it only in that case.
        /// </summary>
        bool _withPipeServer;
        /// <summary>
        /// Guards Attach, Detach, the settings properties, UpdateLabel, GetRequests, the
        /// pipe-server callback and the queries in GetStatusEvents and GetDocuments; the other
        /// members call the stores without it.
        /// </summary>
        private readonly object objectLock = new object();

        public delegate void UpdateGuiRequestHandler();
        /// <summary>
        /// Raised inside objectLock when the pipe server creates a request, and without the lock at
        /// the end of Synchronization.
        /// </summary>
        public event Api.Kernel.UpdateGuiRequestHandler UpdateGuiRequest;
        /// <summary>
        /// Initializes AppSettings first because the other singletons are built from its values,
        /// then subscribes each singleton to the matching settings event so later changes reach it.
        /// Each call adds the handlers again, so a second Attach without Detach makes every
        /// settings change reach its handler twice.
        /// </summary>
        public void Attach(bool withPipServer = true)
        {
            lock (objectLock)
            {
                _withPipeServer = withPipServer;
                AppSettings.Init();
                AppSettings cfgInstance = AppSettings.GetInstance();
                FileSystemRepository.Init(cfgInstance.FileSystemRepository);
                DatabaseStore.Init(cfgInstance.DatabasePath);
                ServiceUpdater.Init(cfgInstance.UpdateSpanTime);
                ServiceUpdater.GetInstance().NewItemsEvent += new ServiceUpdater.NewItemsCallback(OnNewItemsEvent);

                cfgInstance.FileSystemRepositoryChanged += new AppSettings.PathChanged(FileSystemRepository.Rebase);
                cfgInstance.FileSystemRepositoryInit += new AppSettings.PathChanged(FileSystemRepository.Init);
                cfgInstance.DatabasePathChanged += new AppSettings.PathChanged(DatabaseStore.DatabasePathChanged);
                cfgInstance.DatabasePathInit += new AppSettings.PathChanged(DatabaseStore.Init);
                // The handler is bound to the updater instance that exists now, which is why
                // ServiceUpdater.Init has to come before this line.
                cfgInstance.UpdateTimeChanged += new AppSettings.UpdateTimeSpanChanged(ServiceUpdater.GetInstance().UpdateTimeChanged);
                if (_withPipeServer)
                {
                    // Registers NewRequestCreatedCallback with the pipe server; that callback
                    // writes a RequestObject to the repository and the database and then raises
                    // UpdateGuiRequest.
                    PipeServer.Init(NewRequestCreatedCallback);
                }
            }
        }
        /// <summary>
        /// Stops the pipe server first, then removes the handlers Attach added and destroys the
        /// singletons, with AppSettings last because the removals read its instance. Removing with
        /// fresh delegates works because delegate equality compares method and target; the
        /// UpdateTimeChanged removal matches only while ServiceUpdater.GetInstance() still returns
        /// the instance bound in Attach.
        /// </summary>
        public void Detach()
        {
            lock (objectLock)
            {
                if (_withPipeServer)
                {
                    PipeServer.Destroy();
                }
                AppSettings cfgInstance = AppSettings.GetInstance();
                cfgInstance.FileSystemRepositoryInit -= new AppSettings.PathChanged(FileSystemRepository.Init);
                cfgInstance.FileSystemRepositoryChanged -= new AppSettings.PathChanged(FileSystemRepository.Rebase);
                cfgInstance.DatabasePathInit -= new AppSettings.PathChanged(DatabaseStore.Init);
                cfgInstance.DatabasePathChanged -= new AppSettings.PathChanged(DatabaseStore.DatabasePathChanged);
                cfgInstance.UpdateTimeChanged -= new AppSettings.UpdateTimeSpanChanged(ServiceUpdater.GetInstance().UpdateTimeChanged);
                FileSystemRepository.Destroy();
                DatabaseStore.Destroy();
                ServiceUpdater.Destroy();
                AppSettings.Destroy();
            }
        }

        /// <summary>
        /// Only the database query runs under the lock; wrapping each RequestStatus in a
        /// StatusRequestEvent happens after release, so a lazily evaluated query result is also
        /// enumerated outside the lock.
        /// </summary>
        public List<StatusRequestEvent> GetStatusEvents(int id)
        {
            IEnumerable<RequestStatus> statusEvents;
            lock (objectLock)
            {
                statusEvents = DatabaseStore.GetInstance().GetStatusEvents(id);
            }
            return statusEvents.Select(requestStatus => new StatusRequestEvent(requestStatus)).ToList();
        }

        /// <summary>
        /// As in GetStatusEvents, ToList runs after the lock is released.
        /// </summary>
        public List<RequestDocument> GetDocuments(int id)
        {
            IEnumerable<RequestDocument> docEvents;
            lock (objectLock)
            {
                docEvents = DatabaseStore.GetInstance().GetStatusDocs(id);
            }
            return docEvents.ToList();
        }

        /// <summary>
        /// Runs without objectLock and hands the progress bar straight to the store.
        /// </summary>
        public List<string> RebuildUserDocs(System.Windows.Forms.ProgressBar progress, string dirPath = null)
        {
            return DatabaseStore.GetInstance().RebuildUserDocs(progress, dirPath);
        }

        /// <summary>
        /// On success returns the converter's pair and leaves tmpDir in place. If building the
        /// converter or converting throws, the message is shown in a message box, tmpDir is handed
        /// to FileSystemRepository.ClearDirectory, and a pair of nulls is returned, so callers must
        /// check Key and Value for null.
        /// </summary>
        public KeyValuePair<IEnumerable<string>, IEnumerable<string>> Docs2HtmlImpl(IEnumerable<string> docFilePathes,
                                                                                   string tmpDir, string monitorPath)
        {
            try
            {
                XmlToHtml docConvertorXmlToHtml = new XmlToHtml(monitorPath);
                return docConvertorXmlToHtml.Convert(docFilePathes);
            }
            catch (System.Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            // tmpDir is null when Docs2FilePathImpl could not create its temporary folder.
            if (tmpDir != null)
            {
                FileSystemRepository.ClearDirectory(tmpDir);
            }
            return new KeyValuePair<IEnumerable<string>, IEnumerable<string>>(null, null);
        }

        /// <summary>
        /// Resolves the user documents to file paths, unpacking archives as needed, and converts
        /// them; see Docs2HtmlImpl for the failure result.
        /// </summary>
        public KeyValuePair<IEnumerable<string>, IEnumerable<string>> UserDocs2Html(IEnumerable<UserDocInfo> docs, string monitorPath)
        {
            string tmpDir;
            IEnumerable<string> docFilePathes = UserDocs2FilePath(docs, out tmpDir);
            return Docs2HtmlImpl(docFilePathes, tmpDir, monitorPath);
        }

        /// <summary>
        /// Same flow as UserDocs2Html, but every document is looked up inside the inbox archive of
        /// its request and event.
        /// </summary>
        public KeyValuePair<IEnumerable<string>, IEnumerable<string>> RequestDocs2Html(IEnumerable<RequestDocument> docs, string monitorPath)
        {
            string tmpDir;
            IEnumerable<string> docFilePathes = RequestDocuments2FilePath(docs, out tmpDir);
            return Docs2HtmlImpl(docFilePathes, tmpDir, monitorPath);
        }

        /// <summary>
        /// Collects file paths for the documents in input order. addDocExist may add a path itself
        /// and skip the rest; otherwise, when filePathFromDoc names an existing .zip file, the
        /// archive is unpacked once and filePathFromProtocolPath picks the document's entry from
        /// the shared map. A document whose archive is missing, is not a .zip, or has no matching
        /// entry adds nothing. The out tmpPath tells the caller which folder to clear.
        /// </summary>
        private IEnumerable<string> Docs2FilePathImpl<T>(IEnumerable<T> docs,
                                                        Func<T, List<string>, bool> addDocExist,
                                                        Func<T, string> filePathFromDoc,
                                                        Func<T, Dictionary<string, string>, string> filePathFromProtocolPath,
                                                        out string tmpPath)
        {
            // A GUID-named subfolder of the repository's temp path gives each call its own folder;
            // if it cannot be created, tmpPath becomes null and only paths that addDocExist adds
            // are returned.
            tmpPath = Path.Combine(FileSystemRepository.GetInstance().GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                Directory.CreateDirectory(tmpPath);
            }
            catch (System.Exception)
            {
                tmpPath = null;
            }

            List<string> resData = new List<string>();
            // Archive paths already unpacked in this call; several documents can share one
            // archive, and it is unpacked only for the first of them.
            HashSet<string> unpackedZip = new HashSet<string>();
            // Holds the entries of every archive unpacked so far, so a lookup for a later document
            // can also match an entry from an earlier archive.
            Dictionary<string, string> fileContent = new Dictionary<string, string>();

            foreach (T doc in docs)
            {
                // When addDocExist returns true it has already added the path itself.
                if (addDocExist(doc, resData))
                {
                    continue;
                }

                if (tmpPath != null)
                {
                    string docPath = filePathFromDoc(doc);
                    // EndsWith ignores case, so a name ending in .ZIP also counts as an archive.
                    if (File.Exists(docPath) && docPath.EndsWith(@".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        // HashSet.Add returns false for an archive already unpacked, so its
                        // entries are not added twice. Count is read after the Add, so the first
                        // archive goes to subfolder 1 and the second to subfolder 2.
                        if (unpackedZip.Add(docPath))
                        {
                            //распаковываем архив
                            Dictionary<string, string> zipedFiles = new Dictionary<string, string>();
                            // Each archive gets its own numbered subfolder, so archives of the same
                            // name from different folders do not overwrite each other's entries.
                            UnpackZip.Unpack(docPath, Path.Combine(tmpPath, unpackedZip.Count.ToString()), zipedFiles);
                            foreach (KeyValuePair<string, string> item in zipedFiles)
                            {
                                // Keys are lower-cased for case-insensitive lookup. Dictionary.Add
                                // throws if two archives yield the same lower-cased key, and that
                                // exception ends the whole call.
                                fileContent.Add(item.Value.ToLower(), item.Key);
                            }
                        }
                        //имя файла из протокола может отличаться по регистру, смотрим по словарю
                        string xmlPath = filePathFromProtocolPath(doc, fileContent);
                        // A null or empty result means no entry matched, and the document adds
                        // nothing.
                        if(!string.IsNullOrEmpty(xmlPath))
                        {
                            resData.Add(xmlPath);
                        }
                    }
                }
            }
            // With the two callers below, each document adds at most one path.
            return resData;
        }

        /// <summary>
        /// A user document whose DocPath exists on disk is used as is. Otherwise
        /// UserDocHelper.GetFilePath names the archive to open, and the lower-cased DocPath must be
        /// an exact key in the unpacked-entry map.
        /// </summary>
        public IEnumerable<string> UserDocs2FilePath(IEnumerable<UserDocInfo> docs, out string tmpPath)
        {
            Func<UserDocInfo, List<string>, bool> addDocExist = (doc, resData) =>
                {
                    if (File.Exists(doc.DocPath))
                    {
                        resData.Add(doc.DocPath);
                        return true;
                    }
                    return false;
                };

            Func<UserDocInfo, string> filePathFromDoc = doc => UserDocHelper.GetFilePath(doc.DocPath);

            Func<UserDocInfo, Dictionary<string, string>, string> filePathFromProtocolPath = (doc, pathDict) =>
                {
                    string fileName;
                    if(pathDict.TryGetValue(doc.DocPath.ToLower(), out fileName))
                    {
                        return fileName;
                    }
                    return null;
                };

            return Docs2FilePathImpl<UserDocInfo>(docs, addDocExist, filePathFromDoc, filePathFromProtocolPath, out tmpPath);
        }

        /// <summary>
        /// Request documents are never taken directly: each one opens the inbox archive for its
        /// request number and event name. The first map key that contains the lower-cased
        /// DocumentName wins. Because the test is containment, a.xml also matches a key ending in
        /// data.xml, and when several keys match, the choice depends on dictionary enumeration
        /// order.
        /// </summary>
        public IEnumerable<string> RequestDocuments2FilePath(IEnumerable<RequestDocument> docs, out string tmpPath)
        {
            Func<RequestDocument, List<string>, bool> addDocExist = (doc, resData) => 
            { 
                return false;
            };

            Func<RequestDocument, string> filePathFromDoc = doc => FileSystemRepository.GetInstance().GetInboxFilePath(doc.Events.Requests.RequestNumber, doc.Events.EventName);


            Func<RequestDocument, Dictionary<string,string>, string> filePathFromProtocolPath = (doc, pathDict) =>
            {                
                string docPath = doc.DocumentName.ToLower();
                foreach (KeyValuePair<string, string> item in pathDict)
                {
                    // Keys were lower-cased when the map was filled, so this comparison ignores
                    // the case of DocumentName.
                    if(item.Key.Contains(docPath))
                    {
                        return item.Value;
                    }
                }
                return null;
            };

            return Docs2FilePathImpl<RequestDocument>(docs, addDocExist, filePathFromDoc, filePathFromProtocolPath, out tmpPath);
        }

        /// <summary>
        /// Passes straight to the store without objectLock.
        /// </summary>
        public void DeleteUserDocs(IEnumerable<UserDocInfo> docs2Delete)
        {
            DatabaseStore.GetInstance().DeleteUserDocs(docs2Delete);
        }

        /// <summary>
        /// If the store holds no user documents and refreshIfEmpty is true, the documents are
        /// rebuilt once with no progress bar and no folder, then read again; the result stays empty
        /// if the rebuild finds nothing. A missing type or object-definition link becomes a null
        /// field.
        /// </summary>
        public List<UserDocInfo> GetUserDocuments(bool refreshIfEmpty = true)
        {
            DatabaseStore ds = DatabaseStore.GetInstance();
            IEnumerable<UserDocuments> res = ds.GetUserDocs();
            if (res.Count() == 0 && refreshIfEmpty)
            {
                ds.RebuildUserDocs(null, null);
                res = ds.GetUserDocs();
            }
            return res.Select(e => new UserDocInfo()
                                        {
                                            IdUserDoc = e.IdUserDoc,
                                            DocPath = e.DocPath,
                                            DocumentType = e.DocumentType!=null ? e.DocumentType.DocType : null,
                                            ObjectDefinition = e.ObjectDefinition!=null ? e.ObjectDefinition.ObjDef : null,
                                            ObjDate = e.DocDate
                                        }
            ).ToList();
        }

        /// <summary>
        /// Reads and writes go through AppSettings under objectLock; the store reacts to path
        /// changes through the handlers Attach subscribed.
        /// </summary>
        public string DataBasePath
        {
            get
            {
                lock (objectLock)
                {
                    return AppSettings.GetInstance().DatabasePath;
                }
            }
            set
            {
                lock (objectLock)
                {
                    AppSettings.GetInstance().DatabasePath = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as DataBasePath; repository path events reach FileSystemRepository.Rebase
        /// or Init through the Attach subscriptions.
        /// </summary>
        public string FileSystemRepositoryPath
        {
            get
            {
                lock (objectLock)
                {
                    return AppSettings.GetInstance().FileSystemRepository;
                }
            }
            set
            {
                lock (objectLock)
                {
                    AppSettings.GetInstance().FileSystemRepository = value;
                }
            }
        }

        /// <summary>
        /// Same pattern; update-time changes reach the updater instance bound in Attach.
        /// </summary>
        public TimeSpan UpdateSpanTime
        {
            get
            {
                lock (objectLock)
                {
                    return AppSettings.GetInstance().UpdateSpanTime;
                }
            }
            set
            {
                lock (objectLock)
                {
                    AppSettings.GetInstance().UpdateSpanTime = value;
                }
            }
        }

        public void UpdateLabel(int id, string label)
        {
            lock (objectLock)
            {
                DatabaseStore.GetInstance().ChangeLabel(id, label);
            }
        }

        /// <summary>
        /// Возвращает путь к папке загружаемых файлов для заданного запроса
        /// </summary>
        /// <param name="reqId"></param>
        /// <returns></returns>
        public string GetFolderPathForRequest(int reqId)
        {
            Requests currRequest = DatabaseStore.GetInstance().GetRequest(reqId);
            // The folder is chosen by the request's RequestNumber, not by reqId.
            return FileSystemRepository.GetInstance().OutboxFolder(currRequest.RequestNumber);
        }

        public Requests GetRequest(int id)
        {
            return DatabaseStore.GetInstance().GetRequest(id);
        }

        /// <summary>
        /// Groups all stored requests by display type name. Type and region codes are replaced by
        /// names from the lookup lists, a blank code becomes the "Неизвестно" placeholder, and a
        /// code missing from the list stays as the raw code and forms its own group. For example,
        /// type codes "01" (listed as X) and "" produce groups X and "Неизвестно". Both lookups
        /// receive warning, so either may set it.
        /// </summary>
        public Dictionary<string, List<HolderInfoRequest>> GetRequests(ref string warning)
        {
            lock (objectLock)
            {
                Dictionary<string, List<HolderInfoRequest>> resData = new Dictionary<string, List<HolderInfoRequest>>();
                IEnumerable<Requests> requests = DatabaseStore.GetInstance().GetRequestList();
                IList<RequestTypeNode> reqTypes = RequestTypeRegionCodeGetter.GetRequestTypes(ref warning);
                IList<RegionNode> regions = RequestTypeRegionCodeGetter.GetRegions(ref warning);
                foreach (Requests request in requests)
                {
                    string reqType = request.RequestType;
                    string reqRegion = request.Region;
                    string reqOkato = request.Okato;
                    string reqOktmo = request.Oktmo;
                    DateTime reqDateTime = request.RequestDateTime;

                    if (string.IsNullOrEmpty(reqType))
                    {
                        reqType = "Неизвестно";
                    }
                    else
                    {
                        foreach (var item in reqTypes)
                        {
                            if (item.TypeCode == reqType)
                            {
                                reqType = item.TypeName;
                                break;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(reqRegion))
                    {
                        reqRegion = "Неизвестно";
                    }
                    else
                    {
                        foreach (var item in regions)
                        {
                            if (item.RegionCode == reqRegion)
                            {
                                reqRegion = item.RegionName;
                                break;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(reqOkato))
                    {
                        reqOkato = "Неизвестно";
                    }

                    if (string.IsNullOrEmpty(reqOktmo))
                    {
                        reqOktmo = "Неизвестно";
                    }

                    HolderInfoRequest hldInfo = new HolderInfoRequest(request, reqRegion, reqType, reqOkato, reqOktmo);
                    // Each holder reports view changes back through ItemViewed, which writes the
                    // flag to the database.
                    hldInfo.ViewedEvent += ItemViewed;
                    if (resData.Keys.Contains(reqType))
                    {
                        resData[reqType].Add(hldInfo);
                    }
                    else
                    {
                        resData.Add(reqType, new List<HolderInfoRequest>() { hldInfo });
                    }
                }
                return resData;
            }
        }

        /// <summary>
        /// Deletes and commits at once, without objectLock, and returns true whenever these calls
        /// complete without throwing.
        /// </summary>
        public bool DeleteRequest(int ID)
        {
            DatabaseStore ds = DatabaseStore.GetInstance();
            Requests request = ds.GetRequest(ID);
            ds.DeleteRequest(request);
            ds.Commit();
            return true;
        }

        public IList<RegionNode> GetRegions(ref string warning)
        {
            return RequestTypeRegionCodeGetter.GetRegions(ref warning);
        }

        public IList<RequestTypeNode> GetRequestTypes(ref string warning)
        {
            return RequestTypeRegionCodeGetter.GetRequestTypes(ref warning);
        }

        /// <summary>
        /// Writes the request to the file repository before the database and then notifies
        /// listeners, all inside objectLock, so it cannot interleave with Attach, Detach or
        /// GetRequests.
        /// </summary>
        void NewRequestCreatedCallback(RequestObject obj)
        {
            lock (objectLock)
            {
                FileSystemRepository.GetInstance().CreateRequest(obj);
                DatabaseStore.GetInstance().CreateRequest(obj);
                if (UpdateGuiRequest != null)
                {
                    UpdateGuiRequest();
                }
            }
        }

        /// <summary>
        /// checkTimeSpan selects the updater's Synchronization or SynchonizeWithoutChecks;
        /// UpdateGuiRequest is raised afterwards in both cases, outside objectLock.
        /// </summary>
        public void Synchronization(bool checkTimeSpan)
        {
            if (checkTimeSpan)
            {
                ServiceUpdater.GetInstance().Synchronization();
            }
            else
            {
                ServiceUpdater.GetInstance().SynchonizeWithoutChecks();
            }
            if (UpdateGuiRequest != null)
            {
                UpdateGuiRequest();
            }
        }

        public delegate void NewItemsExists(IEnumerable<string> data);
        public event NewItemsExists NewItemsEvent;
        /// <summary>
        /// Attach subscribes this to the updater's NewItemsEvent. Copying the handler to a local
        /// first means an unsubscribe on another thread between the check and the call cannot leave
        /// it null.
        /// </summary>
        public void OnNewItemsEvent(IEnumerable<string> data)
        {
            NewItemsExists handler = NewItemsEvent;
            if (handler != null) handler(data);
        }

        /// <summary>
        /// Subscribed to each HolderInfoRequest in GetRequests; stores the viewed flag without
        /// objectLock.
        /// </summary>
        public void ItemViewed(int id, bool viewed)
        {
            DatabaseStore.GetInstance().RequestViewed(id, viewed);
        }

        /// <summary>
        /// Stores codes, which GetRequests later turns into names for display. It edits the object
        /// returned by GetRequest and then calls Commit, so the change is saved only if the store
        /// tracks that object.
        /// </summary>
        public void UpdateRequestData(int id, string regionCode, string typeCode, string okato, string oktmo)
        {
            Requests currRequest = GetRequest(id);
            currRequest.RequestType = typeCode;
            currRequest.Region = regionCode;
            currRequest.Okato = okato;
            currRequest.Oktmo = oktmo;
            DatabaseStore.GetInstance().Commit();
        }
    }

}
