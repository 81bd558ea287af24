using System;
using System.IO;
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
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "support-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Combine(params string[] parts)
        {
            string result = Path;
            foreach (var part in parts) result = System.IO.Path.Combine(result, part);
            return result;
        }

        public string Write(string relativePath, string text)
        {
            string full = Combine(relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
            return full;
        }

        public void Dispose()
        {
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
            for (int i = 0; i < codeNamePairs.Length; i += 2)
            {
                body.AppendFormat("<xs:enumeration value=\"{0}\"><xs:annotation><xs:documentation>{1}</xs:documentation></xs:annotation></xs:enumeration>", codeNamePairs[i], codeNamePairs[i + 1]);
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:simpleType name=\"t\"><xs:restriction base=\"xs:string\">"
                   + body + "</xs:restriction></xs:simpleType></xs:schema>";
        }
    }
}
