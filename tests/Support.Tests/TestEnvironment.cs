using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Support.Tests
{
    /// <summary>
    /// A temporary folder for one test, removed afterwards.
    /// </summary>
    public class TempFolder : IDisposable
    {
        public string Path { get; private set; }

        public TempFolder()
        {
            // A GUID in N format gives each test its own folder.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "support-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// Parts are joined in order with Path.Combine, so a rooted part discards everything before
        /// it.
        /// </summary>
        public string Combine(params string[] parts)
        {
            string result = Path;
            foreach (var part in parts) result = System.IO.Path.Combine(result, part);
            return result;
        }

        /// <summary>
        /// Parent folders are created first, so relativePath may name nested folders that don't
        /// exist yet.
        /// </summary>
        public string Write(string relativePath, string text)
        {
            string full = Combine(relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
            return full;
        }

        public void Dispose()
        {
            // Errors are ignored so that Dispose never throws, even when a file inside is still
            // open.
            try { Directory.Delete(Path, true); } catch (Exception) { }
        }
    }

    public static class Schemas
    {
        /// <summary>
        /// An xsd enumeration as RegionCode.xsd and ReqType.xsd hold it: code and documentation.
        /// </summary>
        public static string Codes(params string[] codeNamePairs)
        {
            var body = new System.Text.StringBuilder();
            // The arguments must come in code and name pairs. An odd count runs past the end of
            // the array on the last pair.
            for (int i = 0; i < codeNamePairs.Length; i += 2)
            {
                // Codes and names go in unescaped, so they must not contain XML markup characters.
                body.AppendFormat("<xs:enumeration value=\"{0}\"><xs:annotation><xs:documentation>{1}</xs:documentation></xs:annotation></xs:enumeration>", codeNamePairs[i], codeNamePairs[i + 1]);
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:simpleType name=\"t\"><xs:restriction base=\"xs:string\">"
                   + body + "</xs:restriction></xs:simpleType></xs:schema>";
        }
    }
}

namespace Support.Tests
{
    using Support.Api;

    /// <summary>
    /// A Kernel attached to a temporary repository and database through the settings registry
    /// key that AppSettings reads, detached afterwards.
    /// </summary>
    public class AttachedKernel : IDisposable
    {
        public readonly TempFolder Root = new TempFolder();
        /// <summary>
        /// The Kernel is created before the constructor writes the registry, and it reads the paths
        /// only when attached.
        /// </summary>
        public readonly Kernel Kernel = new Kernel();
        private bool _attached;

        public AttachedKernel(bool withPipeServer = false)
        {
            // The registry key is shared by every test, so it is rewritten before each Attach,
            // with UpdateTime reset. This is also why test parallelisation is disabled for the
            // assembly.
            UseRepository(Root.Combine("repository"), Root.Combine("repository", "main.sdf"));
            Attach(withPipeServer);
        }

        /// <summary>
        /// Taken from the repository singleton, so it follows the path after a move.
        /// </summary>
        public string Repository { get { return FileSystemRepository.GetInstance().GetBaseDirPath(); } }

        public static void UseRepository(string repository, string database)
        {
            var key = AppSettings.GetSettingsRegistry();
            key.SetValue("FileRepPath", repository);
            key.SetValue("DBPath", database);
            key.SetValue("UpdateTime", "01:00:00");
        }

        public void Attach(bool withPipeServer)
        {
            Kernel.Attach(withPipeServer);
            // Tracks the state so that Dispose detaches only a kernel that is still attached.
            _attached = true;
        }

        public void Detach()
        {
            Kernel.Detach();
            _attached = false;
        }

        /// <summary>
        /// Stores a request as the pipe server's callback does, with files in its Outbox.
        /// </summary>
        public int AddRequest(string number, string region = "77", string type = "558101010000", string typeDoc = null, string objDef = null)
        {
            // The documents folder is named after the number, so adding the same number twice
            // reuses it.
            var docs = Root.Combine("docs-" + number);
            Directory.CreateDirectory(docs);
            File.WriteAllText(System.IO.Path.Combine(docs, "request.xml"), "<request/>");
            var request = new RequestObject
            {
                DocumentPath = docs, RequestNumber = number, RequestDateTime = DateTime.Now, RegionCode = region,
                RequestType = type, Okato = "45286555000", Oktmo = "45375000", TypeDoc = typeDoc, ObjDef = objDef
            };
            FileSystemRepository.GetInstance().CreateRequest(request);
            DatabaseStore.GetInstance().CreateRequest(request);
            // The id is looked up by number, so with duplicate numbers the first stored request is
            // returned.
            return DatabaseStore.GetInstance().GetRequestList().First(r => r.RequestNumber == number).RequestID;
        }

        public void Dispose()
        {
            if (_attached) Detach();
            Root.Dispose();
        }
    }
}
