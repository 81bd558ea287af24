/*
 * Exercises the sending side and the monitor against a running registry service reached over HTTP.
 * RegistryService queues events through the operator interface and builds zip payloads.
 * SendRequest sends an archive through ArchiveSender and waits until the monitor has stored the
 * request. DialogAnswerer plays the user wherever a dialog opens. The tests then cover numbering,
 * deferring refused requests, synchronisation, retrying after a failed event and certificate
 * checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Support.Tests
{
    /// <summary>
    /// The registry service stand-in that .ci/run starts (stubs/RegistryService) and its operator
    /// interface.
    /// </summary>
    public static class RegistryService
    {
        public static string OperatorUrl
        {
            // The environment variable, when set, overrides the default operator address.
            get { return Environment.GetEnvironmentVariable("REGISTRY_OPERATOR_URL") ?? "http://localhost:4480/operator/"; }
        }

        public static string CertsFolder
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
                return Environment.GetEnvironmentVariable("REGISTRY_CERTS") ?? Path.Combine(dir.FullName, "stubs", "RegistryService", "certs");
            }
        }

        public static string Add(string call, byte[] body = null)
        {
            using (var client = new WebClient { Proxy = null })
            {
                // POSTs the body, or nothing, to the operator call and returns the trimmed UTF-8
                // reply. The document and receipt calls reply with the event ID that names the
                // inbox file.
                return System.Text.Encoding.UTF8.GetString(client.UploadData(OperatorUrl + call, body ?? new byte[0])).Trim();
            }
        }

        public static byte[] Zip(string entryName, string text)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipOutputStream(stream))
            {
                // A fixed entry time makes the same input always give identical bytes, so the test
                // can compare the stored file with a fresh Zip call.
                zip.PutNextEntry(new ZipEntry(entryName) { DateTime = new DateTime(2020, 1, 1) });
                var bytes = System.Text.Encoding.UTF8.GetBytes(text);
                zip.Write(bytes, 0, bytes.Length);
            }
            // Disposing ZipOutputStream finishes the archive and closes the MemoryStream; ToArray
            // still works on a closed MemoryStream.
            return stream.ToArray();
        }
    }

    public class ServiceTests
    {
        static string SendRequest(AttachedKernel monitor, string region = "77")
        {
            var docs = monitor.Root.Combine("docs");
            monitor.Root.Write(Path.Combine("docs", "request.xml"), "<request/>");
            var archive = monitor.Root.Combine("request.zip");
            File.WriteAllBytes(archive, RegistryService.Zip("request.xml", "<request/>"));
            var arrived = new ManualResetEventSlim();
            // Subscribing before Send ensures the notification cannot arrive before the handler
            // exists.
            monitor.Kernel.UpdateGuiRequest += () => arrived.Set();
            var parameters = new RequestParams { Region = region, RequestType = "558101010000", Okato = "45286555000", Oktmo = "45375000", TypeDoc = "Выписка" };

            Assert.True(new ArchiveSender(docs, archive).Send(parameters));

            Assert.True(arrived.Wait(TimeSpan.FromSeconds(20)));
            // The number is read from the single stored request, so the store must be empty before
            // the call.
            return DatabaseStore.GetInstance().GetRequestList().Single().RequestNumber;
        }

        [Fact]
        public void SentRequestGetsItsNumberFromTheServiceAndReachesTheMonitor()
        {
            using (var monitor = new AttachedKernel(withPipeServer: true))
            {
                string number = SendRequest(monitor);

                // The service numbers the request with its region code and a dash.
                Assert.StartsWith("77-", number);
                var request = DatabaseStore.GetInstance().GetRequestList().Single();
                Assert.Equal("558101010000", request.RequestType);
                Assert.Equal("Выписка", request.DocumentType.DocType);
                Assert.True(File.Exists(Path.Combine(monitor.Repository, number, "Outbox", "request.xml")));
            }
        }

        [Fact]
        public void RefusedRequestIsSavedForLaterWhenTheUserAgreesAndChoosesTheFolder()
        {
            using (var dir = new TempFolder())
            {
                // The saved archive folder is where deferred requests are written.
                Utils.SaveArchiveFolderPath(dir.Combine("deferred"));
                var archive = dir.Write("req.zip", "zip bytes");
                // The blank region makes validation refuse the request, which leads to the offer
                // to save it for later.
                var parameters = new RequestParams { Region = "", RequestType = "558101010000", Okato = "45286555000", ObjDef = "Участок" };
                // Yes to "Ошибка" agrees to save; OK accepts the folder dialog as opened, and the
                // files land in the saved folder.
                using (var dialogs = new DialogAnswerer(new Dictionary<string, DialogResult> { { "Ошибка", DialogResult.Yes }, { "Browse For Folder", DialogResult.OK } }))
                {
                    Assert.False(new ArchiveSender(dir.Combine("docs"), archive).Send(parameters));

                    Assert.Contains("Ошибка", dialogs.Seen);
                    // The deferred copy goes under "Запрос_" plus the archive name without its
                    // extension, holding the archive and a parameters file named after it.
                    string saved = dir.Combine("deferred", "Запрос_req", "req.xml");
                    Assert.True(File.Exists(dir.Combine("deferred", "Запрос_req", "req.zip")));
                    var loaded = new RequestParams();
                    Assert.Equal(dir.Combine("docs"), loaded.LoadParamsFromFile(saved));
                    Assert.Equal("Участок", loaded.ObjDef);
                    Assert.Equal("558101010000", loaded.RequestType);
                    Assert.EndsWith("req.zip", loaded.ArhivePath);
                }

                Directory.Delete(dir.Combine("deferred"), true);
                // An answerer with no answers cancels every dialog, so SaveToFolder writes nothing
                // and the folder is not recreated.
                using (new DialogAnswerer())
                {
                    new ArchiveSender(dir.Combine("docs"), archive).SaveToFolder(parameters);
                }
                Assert.False(Directory.Exists(dir.Combine("deferred")));
            }
        }

        [Fact]
        public void RequestIsNotHandedOnWhenTheMonitorIsNotRunningAndTheUserCancels()
        {
            // No AttachedKernel is running here. The connection dialog is cancelled, then the save
            // offer is refused; Seen must list exactly these two captions, in this order.
            using (var dir = new TempFolder())
            using (var dialogs = new DialogAnswerer(new Dictionary<string, DialogResult>
                   { { "Невозможно установить связь", DialogResult.Cancel }, { "Ошибка", DialogResult.No } }))
            {
                var archive = dir.Combine("req.zip");
                File.WriteAllBytes(archive, RegistryService.Zip("request.xml", "<request/>"));

                Assert.False(new ArchiveSender(dir.Path, archive).Send(new RequestParams { Region = "77", RequestType = "558101010000", Okato = "45286555000" }));

                Assert.Equal(new[] { "Невозможно установить связь", "Ошибка" }, dialogs.Seen);
                Assert.False(Directory.Exists(dir.Combine("Запрос_req")));
            }
        }

        [Fact]
        public void SynchronisationStoresStatusesDocumentsAndReceiptsOnce()
        {
            using (var monitor = new AttachedKernel(withPipeServer: true))
            {
                string number = SendRequest(monitor);
                int id = DatabaseStore.GetInstance().GetRequestList().Single().RequestID;
                var reported = new List<string>();
                monitor.Kernel.NewItemsEvent += items => reported.AddRange(items);
                // A status, a document and a receipt are queued; the last two return the event IDs
                // that name their inbox files.
                RegistryService.Add("status?request=" + number + "&code=01013&message=" + Uri.EscapeDataString("Принят"));
                string documentEvent = RegistryService.Add("document?request=" + number + "&type=Выписка&num=15&name=out.xml", RegistryService.Zip("out.xml", "<out/>"));
                string receiptEvent = RegistryService.Add("receipt?request=" + number, RegistryService.Zip("receipt.xml", "<receipt/>"));

                monitor.Kernel.Synchronization(false);

                Assert.Contains(number, reported);
                var status = monitor.Kernel.GetStatusEvents(id).Single();
                Assert.Equal("01013", status.StatusCode);
                Assert.Equal("Принят", status.Message);
                Assert.Equal("out.xml", monitor.Kernel.GetDocuments(id).Single().DocumentName);
                var repository = FileSystemRepository.GetInstance();
                // The inbox file holds the uploaded zip bytes unchanged.
                Assert.Equal(RegistryService.Zip("out.xml", "<out/>"), File.ReadAllBytes(repository.GetInboxFilePath(number, documentEvent)));
                Assert.Equal(RegistryService.Zip("receipt.xml", "<receipt/>"), File.ReadAllBytes(repository.GetInboxFilePath(number, receiptEvent)));

                // The status with code 01014 and an empty message is not among the listed statuses
                // afterwards, leaving 01013 and 01015.
                RegistryService.Add("status?request=" + number + "&code=01014&message=");
                RegistryService.Add("status?request=" + number + "&code=01015&message=" + Uri.EscapeDataString("Выполнен"));
                monitor.Kernel.Synchronization(false);
                Assert.Equal(new[] { "01013", "01015" }, monitor.Kernel.GetStatusEvents(id).Select(s => s.StatusCode).ToArray());

                RegistryService.Add("status?request=" + number + "&code=01016&message=later");
                // With true, the newly queued 01016 status is not stored, so the count stays at
                // two.
                monitor.Kernel.Synchronization(true);
                Assert.Equal(2, monitor.Kernel.GetStatusEvents(id).Count);
            }
        }

        [Fact]
        public void EventThatCannotBeStoredIsFetchedAgainWithTheEventsAfterIt()
        {
            using (var monitor = new AttachedKernel(withPipeServer: true))
            {
                string number = SendRequest(monitor);
                int id = DatabaseStore.GetInstance().GetRequestList().Single().RequestID;
                string documentEvent = RegistryService.Add("document?request=" + number + "&type=Выписка&num=15&name=out.xml", RegistryService.Zip("out.xml", "<out/>"));
                RegistryService.Add("status?request=" + number + "&code=01013&message=later");
                string inboxFile = FileSystemRepository.GetInstance().GetInboxFilePath(number, documentEvent);
                // A directory at the inbox file's path makes writing the document fail.
                Directory.CreateDirectory(inboxFile);

                monitor.Kernel.Synchronization(false);
                // The status queued after the failed document is not stored either, so handling
                // stops at the failed event.
                Assert.Empty(monitor.Kernel.GetStatusEvents(id));

                Directory.Delete(inboxFile);
                // Once the blocker is gone, the same document and the status after it are fetched
                // again and stored.
                monitor.Kernel.Synchronization(false);
                Assert.Equal("out.xml", monitor.Kernel.GetDocuments(id).Single().DocumentName);
                Assert.Equal("01013", monitor.Kernel.GetStatusEvents(id).Single().StatusCode);
            }
        }

        [Fact]
        public void CertificatesAreCheckedAndThumbprintsSaved()
        {
            var control = CertificatesControl.GetInstance();
            Assert.True(control.CheckUserCertificate());
            var user = control.UserCertificate;
            Assert.True(user.HasPrivateKey);
            Assert.Contains(new Store(), c => c.Thumbprint == user.Thumbprint);
            // Lookup ignores the case of the thumbprint; an unknown one gives null.
            Assert.Equal(user.Thumbprint, new Store().GetCertificate(user.Thumbprint.ToLower()).Thumbprint);
            Assert.Null(new Store().GetCertificate("00"));

            Assert.Contains("1.3.6.1.5.5.7.3.2", control.GetCertificateOids(user));
            // CheckOids is true only when the certificate carries one of the validating OIDs. The
            // list is cleared afterwards because control comes from GetInstance and is shared with
            // later calls.
            control.ValidatingOids = new[] { "1.3.6.1.5.5.7.3.4" };
            Assert.True(control.CheckOids(user));
            control.ValidatingOids = new[] { "1.2.3" };
            Assert.False(control.CheckOids(user));
            control.ValidatingOids = new string[0];

            var recipient = new X509Certificate2(Path.Combine(RegistryService.CertsFolder, "server.crt"));
            // The server certificate goes into the current user's AddressBook store so
            // CheckRecipientCertificate can find it by thumbprint.
            var addressBook = new X509Store(StoreName.AddressBook, StoreLocation.CurrentUser);
            addressBook.Open(OpenFlags.ReadWrite);
            addressBook.Add(recipient);
            addressBook.Close();
            control.RecipientCertificateThumbprint = recipient.Thumbprint;
            Assert.True(control.CheckRecipientCertificate());
            // SaveThumbprints writes both thumbprints to the registry settings read below.
            control.SaveThumbprints();
            Assert.Equal(recipient.Thumbprint, AppSettings.GetSettingsRegistry().GetValue("RecipientCertificateThumbprint"));
            Assert.Equal(user.Thumbprint, AppSettings.GetSettingsRegistry().GetValue("UserCertificateThumbprint"));

            using (var dialogs = new DialogAnswerer())
            {
                // The expired certificate is refused and exactly one dialog opens, which the
                // answerer cancels.
                Assert.False(control.CheckCertificate(new X509Certificate2(Path.Combine(RegistryService.CertsFolder, "expired.crt"))));
                Assert.Single(dialogs.Seen);
            }
        }
    }
}
