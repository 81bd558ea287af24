/*
 * Tests the monitor kernel against a temporary root folder: creating the repository and database,
 * reopening them, bringing an older table layout up to date, taking requests over the pipe,
 * grouping and listing requests, events and user documents, deleting, moving paths and saved
 * option sets. Each test builds an AttachedKernel. Detach followed by Attach stands in for a
 * restart, so whatever is asserted after that pair had to be written to disk or the registry.
 * Events are stored through the DatabaseStore.GetInstance() object, and the kernel reads them back
 * by request ID.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Support.Api;
using Support.ReestrService;
using Xunit;

namespace Support.Tests
{
    public class MonitorTests
    {
        [Fact]
        public void AttachCreatesRepositoryAndDatabaseAndReopensThemOnTheNextStart()
        {
            // The pipe server is started here so that, after Detach, the failed TryConnect shows
            // that detaching shuts it down.
            using (var monitor = new AttachedKernel(withPipeServer: true))
            {
                string repository = monitor.Root.Combine("repository");
                Assert.True(Directory.Exists(repository));
                Assert.True(File.Exists(Path.Combine(repository, "main.sdf")));
                // Two of each, so that the rows after the first are read from a buffered reader.
                int id = monitor.AddRequest("REQ-1", typeDoc: "План", objDef: "Участок 5");
                monitor.AddRequest("REQ-2", typeDoc: "Схема", objDef: "Участок 6");
                // REQ-1 gets two statuses whose insertion order is the reverse of their date
                // order. CanBeDeleted at the end depends on the latest date, so it reads 01013,
                // not the 999 added second.
                DatabaseStore.GetInstance().CreateEvent(Status("REQ-1", "e1", new DateTime(2026, 1, 1, 10, 0, 0), "01013", "Принят"));
                DatabaseStore.GetInstance().CreateEvent(Status("REQ-1", "e2", new DateTime(2025, 12, 31), "999", "Отправлен"));
                // Find.txt holds the rules that turn the XML files under docs into user documents;
                // with them both files are recognised, hence the count of 2.
                monitor.Root.Write(Path.Combine("repository", "System", "Find.txt"), UserDocumentTests.Rules);
                monitor.Root.Write(Path.Combine("repository", "docs", "extract.xml"),
                    "<Extract><Parcel CadastralNumber=\"77:01:1:15\"><DateCreated>2026-03-01</DateCreated></Parcel></Extract>");
                monitor.Root.Write(Path.Combine("repository", "docs", "plan.xml"), "<Plan><Title><Kind>Межевой план</Kind><Object Number=\"50:20:7\"/></Title></Plan>");
                Assert.Equal(2, monitor.Kernel.GetUserDocuments().Count);
                monitor.Kernel.UpdateSpanTime = TimeSpan.FromMinutes(5);
                monitor.Detach();

                Assert.False(PipeClient.TryConnect());
                // The span is stored in the registry as TimeSpan's default text, so five minutes
                // reads "00:05:00".
                Assert.Equal("00:05:00", AppSettings.GetSettingsRegistry().GetValue("UpdateTime"));

                monitor.Attach(true);
                Assert.Equal("REQ-1", monitor.Kernel.GetRequest(id).RequestNumber);
                Assert.Equal(TimeSpan.FromMinutes(5), monitor.Kernel.UpdateSpanTime);
                string warning = null;
                // Both requests use the default type, so they all fall into one group; CommentReq
                // is typeDoc and objDef joined by a space.
                Assert.Equal(new[] { "План Участок 5", "Схема Участок 6" },
                    monitor.Kernel.GetRequests(ref warning).Values.Single().Select(r => r.CommentReq).OrderBy(c => c).ToArray());
                // Expected strings are built with the same DateTime concatenation as the actual
                // ones, so the comparison holds under any culture; sorting removes dependence on
                // storage order.
                Assert.Equal(new[] { "01013 Принят " + new DateTime(2026, 1, 1, 10, 0, 0), "999 Отправлен " + new DateTime(2025, 12, 31) },
                    monitor.Kernel.GetStatusEvents(id).Select(e => e.StatusCode + " " + e.Message + " " + e.DateTime).OrderBy(e => e).ToArray());
                // The extract yields the type "Выписка из ЕГРН", its cadastral number and its
                // DateCreated date. The plan yields its Kind text and Object Number, and it has no
                // date, so that part is empty.
                Assert.Equal(new[] { "Выписка из ЕГРН|77:01:1:15|" + new DateTime(2026, 3, 1), "Межевой план|50:20:7|" },
                    monitor.Kernel.GetUserDocuments(false).Select(d => d.DocumentType + "|" + d.ObjectDefinition + "|" + d.ObjDate).OrderBy(d => d).ToArray());
                Assert.False(DBUtils.CanBeDeleted(id));
            }
        }

        [Fact]
        public void DatabaseOfAnEarlierLayoutIsBroughtUpToDateOnTheNextStart()
        {
            using (var monitor = new AttachedKernel())
            {
                // Detach releases main.sdf so it can be opened directly and altered.
                monitor.Detach();
                using (var db = new Main(monitor.Root.Combine("repository", "main.sdf")))
                {
                    // Dropping DocDate leaves the table in an earlier layout. The ObjDate
                    // assertion below passes only if Attach restores the layout that stores the
                    // document date.
                    db.ExecuteCommand("ALTER TABLE [UserDocuments] DROP COLUMN [DocDate]");
                }
                monitor.Attach(false);
                monitor.Root.Write(Path.Combine("repository", "System", "Find.txt"), UserDocumentTests.Rules);
                monitor.Root.Write(Path.Combine("repository", "docs", "extract.xml"),
                    "<Extract><Parcel CadastralNumber=\"77:01:1:15\"><DateCreated>2026-03-01</DateCreated></Parcel></Extract>");

                Assert.Equal(new DateTime(2026, 3, 1), monitor.Kernel.GetUserDocuments().Single().ObjDate);
            }
        }

        [Fact]
        public void RequestSentOverThePipeIsCopiedAndStored()
        {
            using (var monitor = new AttachedKernel(withPipeServer: true))
            {
                var docs = monitor.Root.Combine("to-send");
                // The nested sub folder checks that the whole tree, subfolders included, is copied
                // into the request's Outbox.
                monitor.Root.Write(Path.Combine("to-send", "sub", "plan.xml"), "<plan/>");
                var arrived = new ManualResetEventSlim();
                // UpdateGuiRequest fires once the kernel has handled the piped request, which
                // happens on another thread; the event lets the test wait up to 20 seconds.
                monitor.Kernel.UpdateGuiRequest += () => arrived.Set();

                new PipeClient().SendMessage(docs, "77-123", new RequestParams
                {
                    ArhivePath = monitor.Root.Combine("a.zip"), Region = "77", RequestType = "558101010000",
                    Okato = "45286555000", Oktmo = "45375000", TypeDoc = "Выписка", ObjDef = "Участок"
                });

                Assert.True(arrived.Wait(TimeSpan.FromSeconds(20)));
                Assert.True(File.Exists(Path.Combine(monitor.Repository, "77-123", "Outbox", "sub", "plan.xml")));
                var request = DatabaseStore.GetInstance().GetRequestList().Single();
                Assert.Equal("77-123", request.RequestNumber);
                Assert.Equal("77", request.Region);
                Assert.Equal("558101010000", request.RequestType);
                Assert.Equal("45286555000", request.Okato);
                Assert.Equal("45375000", request.Oktmo);
                Assert.Equal("Выписка", request.DocumentType.DocType);
                Assert.Equal("Участок", request.ObjectDefinition.ObjDef);
            }
        }
    
        /// <summary>
        /// Builds a STATUS event whose details XML carries the code and message as they are,
        /// without escaping, so callers pass plain text only.
        /// </summary>
        static StatusRequestEvent Status(string number, string eventId, DateTime at, string code, string message = "Сообщение")
        {
            return new StatusRequestEvent(new eventStruct { eventID = eventId, eventDate = at, requestNumber = number, eventType = "STATUS" },
                new loadEventDetailsOut { detailsXML = "<status><code>" + code + "</code><message>" + message + "</message></status>" });
        }

        [Fact]
        public void RequestsAreGroupedByTypeNameWithRegionNames()
        {
            using (var monitor = new AttachedKernel())
            {
                // Schemas.Codes writes code-to-name schemas. Requests are grouped by the type name
                // looked up in ReqType.xsd, and the region code is replaced by its name from
                // RegionCode.xsd.
                monitor.Root.Write(Path.Combine("repository", "System", "RegionCode.xsd"), Schemas.Codes("77", "Москва"));
                monitor.Root.Write(Path.Combine("repository", "System", "ReqType.xsd"), Schemas.Codes("558101010000", "Выписка"));
                // No region or type is given, yet A lands under "Выписка" with "Москва", so
                // AddRequest defaults to the codes 77 and 558101010000.
                monitor.AddRequest("A", typeDoc: "План", objDef: "Участок 5");
                // Blank codes become "Неизвестно" both as the group key and as the region.
                monitor.AddRequest("B", region: "", type: "");
                // Codes absent from the schemas are kept as they are: group "123", region "99".
                monitor.AddRequest("C", region: "99", type: "123");
                string warning = null;

                var groups = monitor.Kernel.GetRequests(ref warning);

                Assert.Null(warning);
                var a = groups["Выписка"].Single();
                Assert.Equal("Москва", a.Region);
                Assert.Equal("План Участок 5", a.CommentReq);
                Assert.Equal("Неизвестно", groups["Неизвестно"].Single().Region);
                Assert.Equal("99", groups["123"].Single().Region);

                // Without ReqType.xsd, GetRequests still returns and names the missing file in the
                // ref warning instead of throwing.
                File.Delete(Path.Combine(monitor.Repository, "System", "ReqType.xsd"));
                monitor.Kernel.GetRequests(ref warning);
                Assert.Contains("ReqType.xsd", warning);
            }
        }

        [Fact]
        public void StoredEventsAreListedForTheirRequest()
        {
            using (var monitor = new AttachedKernel())
            {
                int id = monitor.AddRequest("R-1");
                var store = DatabaseStore.GetInstance();
                store.CreateEvent(Status("R-1", "e1", new DateTime(2026, 1, 1, 10, 0, 0), "01013", "Принят"));
                // An OUTDOC event carries a document's type, number and file name, which
                // GetDocuments lists for the request.
                store.CreateEvent(new DocumentRequestEvent(new eventStruct { eventID = "e2", eventDate = new DateTime(2026, 1, 2), requestNumber = "R-1", eventType = "OUTDOC" },
                    new loadEventDetailsOut { detailsXML = "<doc><type>Выписка</type><num>15</num><name>out.xml</name></doc>" }));
                // R-NEW has no stored request. Storing its event creates one, labelled with the
                // number and not yet viewed, as the last assertions show.
                store.CreateEvent(Status("R-NEW", "e3", new DateTime(2026, 1, 3), "001"));

                Assert.Equal("R-1", monitor.Kernel.GetRequest(id).RequestNumber);
                var status = monitor.Kernel.GetStatusEvents(id).Single();
                Assert.Equal("01013", status.StatusCode);
                Assert.Equal("Принят", status.Message);
                Assert.Equal(new DateTime(2026, 1, 1, 10, 0, 0), status.DateTime);
                var document = monitor.Kernel.GetDocuments(id).Single();
                Assert.Equal("Выписка", document.Type);
                Assert.Equal("15", document.DocumentNumber);
                Assert.Equal("out.xml", document.DocumentName);
                Assert.Equal(Path.Combine(monitor.Repository, "R-1", "Outbox"), monitor.Kernel.GetFolderPathForRequest(id));
                Assert.True(File.Exists(Path.Combine(monitor.Kernel.GetFolderPathForRequest(id), "request.xml")));
                // LastEventID follows the last stored event, even when that event created its own
                // request.
                Assert.Equal("e3", store.LastEventID);

                var created = store.GetRequestList().Single(r => r.RequestNumber == "R-NEW");
                Assert.Equal("R-NEW", created.Label);
                Assert.False(created.IsViewed);
            }
        }

        [Fact]
        public void LabelCodesAndViewedFlagAreStored()
        {
            using (var monitor = new AttachedKernel())
            {
                int id = monitor.AddRequest("L-1");
                monitor.Kernel.UpdateLabel(id, "Мой запрос");
                // The arguments are region, type, OKATO and OKTMO, in the order read back below.
                monitor.Kernel.UpdateRequestData(id, "50", "1", "2", "3");
                string warning = null;
                var holder = monitor.Kernel.GetRequests(ref warning).Values.Single().Single();
                // DisplayName shows the label set above rather than the request number.
                Assert.Equal("Мой запрос", holder.DisplayName);
                Assert.False(holder.Viewed);

                // No save call follows. After the restart IsViewed is true, so the setter writes
                // straight to the database.
                holder.Viewed = true;

                monitor.Detach();
                monitor.Attach(false);
                var request = monitor.Kernel.GetRequest(id);
                Assert.True(request.IsViewed);
                Assert.Equal("Мой запрос", request.Label);
                Assert.Equal("50|1|2|3", string.Join("|", request.Region, request.RequestType, request.Okato, request.Oktmo));
            }
        }

        [Fact]
        public void DeleteRequestRemovesItsEventsAndUnusedLookups()
        {
            using (var monitor = new AttachedKernel())
            {
                // D-1 alone uses its document type but shares its object definition with D-2.
                // After deletion only the shared definition should remain among the lookups.
                int gone = monitor.AddRequest("D-1", typeDoc: "Только здесь", objDef: "Общий");
                monitor.AddRequest("D-2", objDef: "Общий");
                DatabaseStore.GetInstance().CreateEvent(Status("D-1", "d1", DateTime.Now, "001"));

                Assert.True(monitor.Kernel.DeleteRequest(gone));

                monitor.Detach();
                monitor.Attach(false);
                // The database is opened directly so the tables can be checked without going
                // through the kernel.
                var db = new Main(monitor.Kernel.DataBasePath);
                Assert.Equal(new[] { "D-2" }, db.Requests.Select(r => r.RequestNumber).ToArray());
                Assert.Empty(db.Events);
                Assert.Empty(db.RequestStatus);
                // D-2 has no document type, so removing D-1's unused one leaves the table empty.
                Assert.Empty(db.DocumentType);
                Assert.Equal("Общий", db.ObjectDefinition.Single().ObjDef);
                db.Dispose();
            }
        }

        [Fact]
        public void RequestCanBeDeletedUnlessItsLatestStatusIsListed()
        {
            using (var monitor = new AttachedKernel())
            {
                int none = monitor.AddRequest("S-0");
                int listed = monitor.AddRequest("S-1");
                int other = monitor.AddRequest("S-2");
                var store = DatabaseStore.GetInstance();
                // Insertion order differs from date order on purpose. S-1's latest status is
                // 01014, which blocks deletion. S-2's latest is the 999 added first but dated
                // later, so it may be deleted. S-0 has no status and may be deleted.
                store.CreateEvent(Status("S-1", "s1", new DateTime(2026, 1, 1), "999"));
                store.CreateEvent(Status("S-1", "s2", new DateTime(2026, 1, 2), "01014"));
                store.CreateEvent(Status("S-2", "s3", new DateTime(2026, 1, 2), "999"));
                store.CreateEvent(Status("S-2", "s4", new DateTime(2026, 1, 1), "001"));

                Assert.True(DBUtils.CanBeDeleted(none));
                Assert.False(DBUtils.CanBeDeleted(listed));
                Assert.True(DBUtils.CanBeDeleted(other));
            }
        }

        [Fact]
        public void SettingsAreReadAndWrittenAndMovedPathsKeepTheRequests()
        {
            using (var monitor = new AttachedKernel())
            {
                int id = monitor.AddRequest("M-1");
                Assert.Equal(monitor.Root.Combine("repository"), monitor.Kernel.FileSystemRepositoryPath);
                // With NeedToCopy set, changing the repository path copies the existing request
                // folders to the new place, as the request.xml check below shows.
                AppSettings.GetInstance().NeedToCopy = true;

                monitor.Kernel.FileSystemRepositoryPath = monitor.Root.Combine("moved");
                monitor.Kernel.DataBasePath = monitor.Root.Combine("db", "moved.sdf");
                monitor.Kernel.UpdateSpanTime = TimeSpan.FromMinutes(15);

                Assert.True(File.Exists(monitor.Root.Combine("moved", "M-1", "Outbox", "request.xml")));
                Assert.Equal(monitor.Root.Combine("moved", "M-1", "Outbox"), monitor.Kernel.GetFolderPathForRequest(id));
                monitor.Detach();
                // The new database path is found in the registry after Detach, and the next Attach
                // opens it, which is why M-1 is still found.
                Assert.Equal(monitor.Root.Combine("db", "moved.sdf"), AppSettings.GetSettingsRegistry().GetValue("DBPath"));
                monitor.Attach(false);
                Assert.Equal("M-1", monitor.Kernel.GetRequest(id).RequestNumber);
                Assert.Equal(monitor.Root.Combine("moved"), monitor.Kernel.FileSystemRepositoryPath);
                Assert.Equal(TimeSpan.FromMinutes(15), monitor.Kernel.UpdateSpanTime);
            }
        }

        [Fact]
        public void SavedOptionSetsAreAddedRenamedEditedAndRemoved()
        {
            using (var monitor = new AttachedKernel())
            {
                // DBUtils works on the kernel's database file. AddAdditionalOption returns the
                // header whose ID addresses the option's body.
                var options = new DBUtils(monitor.Kernel.DataBasePath);
                var header = options.AddAdditionalOption("Москва, выписки");
                options.AddAdditionalOption("Второй");

                // Neither the renamed header nor the edited body is saved explicitly, yet a fresh
                // DBUtils reads the changes back, so each setter writes to the database.
                header.DispayName = "Переименован";
                var body = options.GetAdditionalOption(header.ID);
                body.RegionCode = "77";
                body.TypeCode = "558101010000";
                body.Okato = "45";
                body.Oktmo = "46";

                var reread = new DBUtils(monitor.Kernel.DataBasePath);
                // Options are listed in the order they were added.
                Assert.Equal(new[] { "Переименован", "Второй" }, reread.GetAdditionalOptions().Select(o => o.DispayName).ToArray());
                var stored = reread.GetAdditionalOption(header.ID);
                Assert.Equal("77|558101010000|45|46", string.Join("|", stored.RegionCode, stored.TypeCode, stored.Okato, stored.Oktmo));

                options.RemoveAddOptions(header.ID);
                Assert.Equal("Второй", new DBUtils(monitor.Kernel.DataBasePath).GetAdditionalOptions().Single().DispayName);
            }
        }
    }
}
