using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Support.ReestrService;
using Xunit;

namespace Support.Tests
{
    public class UserDocumentTests
    {
        internal const string Rules =
            "[Extract{TypeDoc:Выписка из ЕГРН}]\n<Extract>\n  <Parcel attr=\"CadastralNumber:ObjDef\" elem=\"DateCreated:Date\"/>\n</Extract>\n[Extract]\n" +
            "[Plan]\n<Plan>\n  <Title elem=\"Kind:TypeDoc\" elem_attr=\"Number:ObjDef\"/>\n</Plan>\n[Plan]\n";

        const string Stylesheet = "<?xml-stylesheet type=\"text/xsl\" href=\"Extract.xsl\"?>";

        static string Extract(string number, string date = "2026-03-01")
        {
            return Stylesheet + "<Extract><Parcel CadastralNumber=\"" + number + "\"><DateCreated>" + date + "</DateCreated></Parcel></Extract>";
        }

        /// <summary>
        /// Documents in the repository: two plain ones, one without a type, one of no block, and an
        /// archive with a nested archive.
        /// </summary>
        static void AddDocuments(AttachedKernel monitor)
        {
            string docs = Path.Combine(monitor.Repository, "docs");
            Directory.CreateDirectory(docs);
            File.WriteAllText(Path.Combine(docs, "extract.xml"), Extract("77:01:1:15"));
            File.WriteAllText(Path.Combine(docs, "plan.xml"), "<Plan><Title><Kind>Межевой план</Kind><Object Number=\"50:20:7\"/></Title></Plan>");
            File.WriteAllText(Path.Combine(docs, "untyped.xml"), "<Plan><Title/></Plan>");
            File.WriteAllText(Path.Combine(docs, "other.xml"), "<Other/>");
            var stream = new MemoryStream();
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(stream))
            {
                foreach (var entry in new[] { new { Name = "inner/second.xml", Data = System.Text.Encoding.UTF8.GetBytes(Extract("77:01:1:16")) },
                                              new { Name = "nested.zip", Data = RegistryService.Zip("third.xml", Extract("77:01:1:17")) } })
                {
                    zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(entry.Name));
                    zip.Write(entry.Data, 0, entry.Data.Length);
                }
            }
            File.WriteAllBytes(Path.Combine(docs, "pack.zip"), stream.ToArray());
        }

        static string Describe(UserDocInfo doc)
        {
            return string.Join("|", doc.DocPath.Substring(doc.DocPath.IndexOf("docs")), doc.DocumentType, doc.ObjectDefinition,
                doc.ObjDate.HasValue ? doc.ObjDate.Value.ToString("yyyy-MM-dd") : "");
        }

        [Fact]
        public void IndexIsBuiltFromTheRepositoryByTheRules()
        {
            using (var monitor = new AttachedKernel())
            {
                monitor.Root.Write(Path.Combine("repository", "System", "Find.txt"), Rules);
                AddDocuments(monitor);

                var docs = monitor.Kernel.GetUserDocuments().Select(Describe).OrderBy(d => d).ToArray();

                Assert.Equal(new[]
                {
                    "docs/extract.xml|Выписка из ЕГРН|77:01:1:15|2026-03-01",
                    "docs/pack.zip#inner/second.xml|Выписка из ЕГРН|77:01:1:16|2026-03-01",
                    "docs/pack.zip#nested.zip#third.xml|Выписка из ЕГРН|77:01:1:17|2026-03-01",
                    "docs/plan.xml|Межевой план|50:20:7|",
                }, docs);
            }
        }

        [Fact]
        public void RebuildDropsRemovedFilesWithTheirLookupsAndAddsOnlyNewOnes()
        {
            using (var monitor = new AttachedKernel())
            {
                monitor.Root.Write(Path.Combine("repository", "System", "Find.txt"), Rules);
                AddDocuments(monitor);
                Assert.Equal(4, monitor.Kernel.GetUserDocuments().Count);
                string docs = Path.Combine(monitor.Repository, "docs");
                File.Delete(Path.Combine(docs, "plan.xml"));
                File.Delete(Path.Combine(docs, "pack.zip"));
                File.WriteAllText(Path.Combine(docs, "new.xml"), Extract("77:01:1:18"));

                var removed = monitor.Kernel.RebuildUserDocs(null);

                Assert.Equal(new[] { Path.Combine(docs, "pack.zip"), Path.Combine(docs, "plan.xml") }, removed.OrderBy(p => p).ToArray());
                Assert.Equal(new[] { "docs/extract.xml|Выписка из ЕГРН|77:01:1:15|2026-03-01", "docs/new.xml|Выписка из ЕГРН|77:01:1:18|2026-03-01" },
                    monitor.Kernel.GetUserDocuments().Select(Describe).ToArray());
                var db = new Main(monitor.Kernel.DataBasePath);
                Assert.Equal(new[] { "Выписка из ЕГРН" }, db.DocumentType.Select(t => t.DocType).ToArray());
                Assert.DoesNotContain("50:20:7", db.ObjectDefinition.Select(o => o.ObjDef));
                db.Dispose();
                Assert.Null(monitor.Kernel.RebuildUserDocs(null));
                Assert.Equal(2, monitor.Kernel.GetUserDocuments().Count);
            }
        }

        [Fact]
        public void ChosenDocumentsAreDeleted()
        {
            using (var monitor = new AttachedKernel())
            {
                monitor.Root.Write(Path.Combine("repository", "System", "Find.txt"), Rules);
                AddDocuments(monitor);
                var docs = monitor.Kernel.GetUserDocuments();

                monitor.Kernel.DeleteUserDocs(docs.Where(d => d.DocPath.Contains("pack.zip")));

                Assert.Equal(new[] { "docs/extract.xml", "docs/plan.xml" },
                    monitor.Kernel.GetUserDocuments(false).Select(d => Describe(d).Split('|')[0]).OrderBy(p => p).ToArray());
            }
        }

        [Fact]
        public void RepeatedRuleElementsGiveTheFirstValuesAndABrokenArchiveIsSkipped()
        {
            using (var monitor = new AttachedKernel())
            {
                monitor.Root.Write(Path.Combine("repository", "System", "Find.txt"), Rules);
                monitor.Root.Write(Path.Combine("repository", "docs", "two.xml"), "<Extract><Parcel CadastralNumber=\"77:1\"><DateCreated>2026-03-01</DateCreated></Parcel>" +
                    "<Parcel CadastralNumber=\"77:2\"><DateCreated>2026-03-02</DateCreated></Parcel></Extract>");
                monitor.Root.Write(Path.Combine("repository", "docs", "broken.zip"), "not an archive");

                Assert.Equal("docs/two.xml|Выписка из ЕГРН|77:1|2026-03-01", Describe(monitor.Kernel.GetUserDocuments().Single()));
            }
        }

        [Theory]
        [InlineData("missing")]
        [InlineData("unclosed")]
        [InlineData("repeated")]
        public void RulesFileErrorsLeaveOutTheBlocksTheyBreak(string error)
        {
            using (var monitor = new AttachedKernel())
            using (var dialogs = new DialogAnswerer())
            {
                if (error == "unclosed") monitor.Root.Write(Path.Combine("repository", "System", "Find.txt"), Rules + "[Other]\n<Other/>\n");
                if (error == "repeated") monitor.Root.Write(Path.Combine("repository", "System", "Find.txt"), Rules + "[EXTRACT]\n<Extract/>\n[Extract]\n[Other]\n<Other/>\n[Other]\n");
                if (error == "missing") Directory.CreateDirectory(monitor.Root.Combine("repository", "System"));
                AddDocuments(monitor);

                var docs = monitor.Kernel.GetUserDocuments();

                if (error == "missing")
                {
                    Assert.Empty(docs);
                    Assert.Single(dialogs.Seen);
                }
                else
                {
                    Assert.Equal(4, docs.Count);
                    Assert.Equal(error == "repeated" ? 1 : 0, dialogs.Seen.Length);
                }
            }
        }
    }

    public class DocumentViewTests : IDisposable
    {
        readonly TempFolder _host = new TempFolder();
        readonly string _previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        /// <summary>
        /// The host CAD system's layout: SystemSettings.xml under LocalApplicationData naming the
        /// resources folder, whose CadastreSettings/Monitoring folder holds the rules and the
        /// stylesheets, and the XSLT tool beside it.
        /// </summary>
        public DocumentViewTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _host.Combine("appdata"));
            string resources = _host.Combine("resources");
            _host.Write(Path.Combine("appdata", "Credo-Dialogue", "CredoIII_2013", "SystemSettings.xml"),
                "<config><ResourcesPath>" + resources + "</ResourcesPath></config>");
            _host.Write(Path.Combine("resources", "CadastreSettings", "Monitoring", "Find.txt"), "[Extract{TypeDoc:Выписка}]\n<Extract>\n<Parcel attr=\"CadastralNumber:ObjDef\"/>\n</Extract>\n[Extract]\n");
            _host.Write(Path.Combine("resources", "CadastreSettings", "Monitoring", "XSLT_HTML", "Convert.txt"), "[ extract.xsl >>ExtractToHtml.xsl][plan.xsl>>Missing.xsl]");
            _host.Write(Path.Combine("resources", "CadastreSettings", "Monitoring", "XSLT_HTML", "ExtractToHtml.xsl"),
                "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:template match=\"/\">" +
                "<html><body><h1><xsl:value-of select=\"//Parcel/@CadastralNumber\"/></h1></body></html></xsl:template></xsl:stylesheet>");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XmlChangeForXsltUtil.exe"),
                _host.Combine("resources", "CadastreSettings", "XmlChangeForXsltUtil.exe"));
        }

        string MonitorPath
        {
            get { return _host.Combine("resources", "CadastreSettings", "Monitoring"); }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousDataHome);
            _host.Dispose();
        }

        static string Html(string path)
        {
            return System.Xml.Linq.XDocument.Load(path).Root.Value;
        }

        [Fact]
        public void UserDocumentsAreShownThroughTheXsltTool()
        {
            using (var monitor = new AttachedKernel())
            {
                string docs = Path.Combine(monitor.Repository, "docs");
                Directory.CreateDirectory(docs);
                File.WriteAllText(Path.Combine(docs, "a.xml"), "<?xml-stylesheet type=\"text/xsl\" href=\"Extract.xsl\"?><Extract><Parcel CadastralNumber=\"77:1\"/></Extract>");
                File.WriteAllText(Path.Combine(docs, "b.xml"), "<?xml-stylesheet type=\"text/xsl\" href=\"plan.xsl\"?><Extract><Parcel CadastralNumber=\"77:2\"/></Extract>");
                File.WriteAllBytes(Path.Combine(docs, "c.zip"), RegistryService.Zip("c.xml", "<?xml-stylesheet type=\"text/xsl\" href=\"extract.xsl\"?><Extract><Parcel CadastralNumber=\"77:3\"/></Extract>"));
                Directory.CreateDirectory(Path.Combine(docs, "sub"));
                File.WriteAllBytes(Path.Combine(docs, "sub", "c.zip"), RegistryService.Zip("c.xml", "<?xml-stylesheet type=\"text/xsl\" href=\"extract.xsl\"?><Extract><Parcel CadastralNumber=\"77:4\"/></Extract>"));
                var indexed = monitor.Kernel.GetUserDocuments().OrderBy(d => d.DocPath).ToList();
                Assert.Equal(4, indexed.Count);

                var result = monitor.Kernel.UserDocs2Html(indexed, MonitorPath);

                Assert.Equal(new[] { "77:1", "77:3", "77:4" }, result.Key.Select(Html).ToArray());
                Assert.Equal(new[] { Path.Combine(docs, "b.xml") }, result.Value.ToArray());
            }
        }

        [Fact]
        public void RequestDocumentFromTheInboxIsShownThroughTheXsltTool()
        {
            using (var monitor = new AttachedKernel())
            {
                int id = monitor.AddRequest("H-1");
                ServiceUpdater.GetInstance().CreateEvent(new DocumentRequestEvent(
                    new eventStruct { eventID = "doc-1", eventDate = DateTime.Now, requestNumber = "H-1", eventType = "OUTDOC" },
                    new loadEventDetailsOut
                    {
                        detailsXML = "<document><type>Выписка</type><num>1</num><name>Out.xml</name></document>",
                        binary = RegistryService.Zip("out.xml", "<?xml-stylesheet type=\"text/xsl\" href=\"extract.xsl\"?><Extract><Parcel CadastralNumber=\"50:9\"/></Extract>")
                    }));

                var result = monitor.Kernel.RequestDocs2Html(monitor.Kernel.GetDocuments(id), MonitorPath);

                Assert.Equal("50:9", Html(result.Key.Single()));
                Assert.Empty(result.Value);
            }
        }
    }
}
