/*
 * Checks that RequestParams survives a save and load through a deferred-request file, and that
 * ArchiveSender.ValidateParams accepts only a filled region, type and OKATO.
 */
using System.IO;
using Xunit;

namespace Support.Tests
{
    public class SendingSideTests
    {
        [Fact]
        public void DeferredRequestFileKeepsDocumentsFolderAndAllFields()
        {
            using (var dir = new TempFolder())
            {
                var saved = new RequestParams { ArhivePath = dir.Combine("a.zip"), Region = "77", RequestType = "558101010000", Okato = "45286555000", Oktmo = "45375000", TypeDoc = "Выписка", ObjDef = "Участок 5" };
                string file = dir.Combine("a.xml");
                // The documents folder is stored in the same file, and LoadParamsFromFile returns
                // it while filling the fields.
                saved.SaveParamsToFile(file, dir.Combine("docs"));

                var loaded = new RequestParams();
                Assert.Equal(dir.Combine("docs"), loaded.LoadParamsFromFile(file));
                Assert.Equal(saved.ArhivePath, loaded.ArhivePath);
                Assert.Equal("77", loaded.Region);
                Assert.Equal("558101010000", loaded.RequestType);
                Assert.Equal("45286555000", loaded.Okato);
                Assert.Equal("45375000", loaded.Oktmo);
                Assert.Equal("Выписка", loaded.TypeDoc);
                Assert.Equal("Участок 5", loaded.ObjDef);
            }
        }

        [Fact]
        public void DeferredRequestFileWithoutOptionalFieldsLoadsThemAsNull()
        {
            using (var dir = new TempFolder())
            {
                // TypeDoc and ObjDef stay null while Oktmo is an empty string.
                var saved = new RequestParams { ArhivePath = "x.zip", Region = "50", RequestType = "1", Okato = "2", Oktmo = "" };
                string file = dir.Combine("b.xml");
                saved.SaveParamsToFile(file, "src");
                // Null fields are left out of the file and load back as null. An empty Oktmo is
                // written and loads back empty, so null and empty stay distinct.
                Assert.DoesNotContain("TypeDoc", File.ReadAllText(file));

                var loaded = new RequestParams();
                Assert.Equal("src", loaded.LoadParamsFromFile(file));
                Assert.Null(loaded.TypeDoc);
                Assert.Null(loaded.ObjDef);
                Assert.Equal("", loaded.Oktmo);
            }
        }

        /// <summary>
        /// Whitespace-only values count as blank, like an empty one.
        /// </summary>
        [Theory]
        [InlineData(" ", "1", "2")]
        [InlineData("77", "", "2")]
        [InlineData("77", "1", "\t")]
        public void BlankRegionTypeOrOkatoIsRefused(string region, string type, string okato)
        {
            Assert.False(ArchiveSender.ValidateParams(new RequestParams { Region = region, RequestType = type, Okato = okato }));
        }

        [Fact]
        public void FilledRegionTypeAndOkatoPass()
        {
            // Oktmo is left null here and the check still passes, so it is not required.
            Assert.True(ArchiveSender.ValidateParams(new RequestParams { Region = "77", RequestType = "1", Okato = "2" }));
        }
    }
}
