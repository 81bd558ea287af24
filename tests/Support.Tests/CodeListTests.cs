/*
 * Checks how RequestTypeRegionCodeGetter reads the region and request-type code lists from
 * RegionCode.xsd and ReqType.xsd in the System folder of a repository. xUnit builds a new instance
 * for each test, so each test gets its own temporary folder. That folder is passed to
 * FileSystemRepository.Init in the constructor and released afterwards by Destroy and the folder's
 * Dispose. Both getters share one warning string passed by ref, and each call may add to it. The
 * tests cover normal reading, files held open by another reader together with a self-closing value
 * node, and missing files.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Support.Tests
{
    public class CodeListTests : IDisposable
    {
        readonly TempFolder _repository = new TempFolder();

        public CodeListTests()
        {
            FileSystemRepository.Init(_repository.Path);
        }

        public void Dispose()
        {
            FileSystemRepository.Destroy();
            _repository.Dispose();
        }

        [Fact]
        public void RegionsAndTypesAreReadFromTheSystemFolderOfTheRepository()
        {
            // Schemas.Codes takes alternating codes and names; the assertion below expects the
            // pairs back in that order, 77 before 50.
            _repository.Write(Path.Combine("System", "RegionCode.xsd"), Schemas.Codes("77", "Москва", "50", "Московская область"));
            _repository.Write(Path.Combine("System", "ReqType.xsd"), Schemas.Codes("558101010000", "Выписка из ЕГРН"));
            string warning = null;

            var regions = RequestTypeRegionCodeGetter.GetRegions(ref warning);
            var types = RequestTypeRegionCodeGetter.GetRequestTypes(ref warning);

            Assert.Null(warning);
            Assert.Equal(new[] { "77:Москва", "50:Московская область" }, regions.Select(r => r.RegionCode + ":" + r.RegionName));
            Assert.Equal("558101010000", types.Single().TypeCode);
            Assert.Equal("Выписка из ЕГРН", types.Single().TypeName);
        }

        [Fact]
        public void FilesOpenForReadingElsewhereAndValuesOfSelfClosingNodesAreRead()
        {
            string regionsPath = _repository.Write(Path.Combine("System", "RegionCode.xsd"), Schemas.Codes("77", "Москва", "50", "Московская область")
                .Replace("<xs:documentation>Москва</xs:documentation>", "<xs:documentation value=\"Москва\"/>"));
            string typesPath = _repository.Write(Path.Combine("System", "ReqType.xsd"), Schemas.Codes("558101010000", "Выписка из ЕГРН"));
            string warning = null;

            // These handles share only reading, so the getters pass here only if they open both
            // files for reading alone.
            using (File.Open(regionsPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (File.Open(typesPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal(new[] { "77:Москва", "50:Московская область" }, RequestTypeRegionCodeGetter.GetRegions(ref warning).Select(r => r.RegionCode + ":" + r.RegionName));
                Assert.Equal("558101010000", RequestTypeRegionCodeGetter.GetRequestTypes(ref warning).Single().TypeCode);
            }
        }

        [Fact]
        public void MissingFilesAddWarningsAndGiveEmptyLists()
        {
            Directory.CreateDirectory(_repository.Combine("System"));
            string warning = null;

            Assert.Empty(RequestTypeRegionCodeGetter.GetRegions(ref warning));
            Assert.Equal("Не найден служебный файл \"RegionCode.xsd\".\nОбратитесь в службу сопровождения.", warning);
            Assert.Empty(RequestTypeRegionCodeGetter.GetRequestTypes(ref warning));
            // The second warning is appended after two Environment.NewLine breaks, while each
            // message itself breaks with a bare \n.
            Assert.EndsWith(Environment.NewLine + Environment.NewLine + "Не найден служебный файл \"ReqType.xsd\".\nОбратитесь в службу сопровождения.", warning);
        }
    }
}
