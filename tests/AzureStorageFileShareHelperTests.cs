/*
 * Checks the blob helper and AzureCommon against a local storage emulator. Each test writes blobs
 * or local files under a fresh id, calls one helper method, and reads the result back through the
 * storage client or the file system. The constructor makes both containers the tests use, because
 * the helper is expected to find them already there. Tests that capture console output swap
 * Console.Out for a StringWriter and compare the text.
 */
using System;
using System.IO;
using Microsoft.WindowsAzure.Storage.Blob;
using Xunit;
using static AlneDex.Archive.Azure.Storage.AzureStorageFileShareHelper;

namespace AlneDex.Archive.Azure.Storage.Tests
{
    // Runs against Azurite (stubs/), which README's test command starts on 127.0.0.1:10000.
    public class AzureStorageFileShareHelperTests
    {
        private readonly CloudBlobContainer container;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own blob names and
        /// local file name.
        /// </summary>
        private readonly string id = Guid.NewGuid().ToString("N");

        public AzureStorageFileShareHelperTests()
        {
            // The account's owner makes the containers, not the library.
            var client = AzureCommon.GetStorageAccountFromConnectionString("").CreateCloudBlobClient();
            client.GetContainerReference("public").CreateIfNotExists();
            // Kept so tests can read and write blobs directly, checking the helper's results
            // without going through it.
            container = client.GetContainerReference("tests");
            container.CreateIfNotExists();
        }

        private string LocalFile(string text)
        {
            // Named after the id, so repeated calls within one test overwrite the same file.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, id + ".txt");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void UploadFileStoresTheFileTextInTheLowercasedContainer()
        {
            // The container is given as "Tests" while the field refers to "tests", so the checks
            // below show the name is lowercased; the non-ASCII text shows the characters survive
            // the round trip.
            var response = UploadFile(LocalFile("größe 1"), "Tests", id);

            Assert.Equal("größe 1", response.Data);
            Assert.Equal(container.GetBlockBlobReference(id).Uri.AbsoluteUri, response.Uri);
            Assert.Equal("größe 1", container.GetBlockBlobReference(id).DownloadText());
        }

        [Fact]
        public void UploadFileDataOverwritesTheBlob()
        {
            UploadFileData(id, "tests", "first");
            UploadFileData(id, "tests", "second");

            Assert.Equal("second", container.GetBlockBlobReference(id).DownloadText());
        }

        [Fact]
        public void DownloadFileReplacesTheLocalFileAndSkipsAMissingBlob()
        {
            container.GetBlockBlobReference(id).UploadText("short");
            // The local text is longer than the blob's, so a partial overwrite would leave
            // trailing characters and fail the check.
            var file = new FileInfo(LocalFile("a longer local text"));
            DownloadFile(id, "tests", file);
            Assert.Equal("short", File.ReadAllText(file.FullName));

            var missing = new FileInfo(file.FullName + ".missing");
            // A blob that doesn't exist must leave no local file behind.
            DownloadFile("no-" + id, "tests", missing);
            Assert.False(missing.Exists);
        }

        [Fact]
        public void RetrieveFileURLGivesTheBlobUriOrNull()
        {
            var blob = container.GetBlockBlobReference(id);
            blob.UploadText("text");

            Assert.Equal(blob.Uri.AbsoluteUri, RetrieveFileURL(id, "tests"));
            Assert.Null(RetrieveFileURL("no-" + id, "tests"));
        }

        [Fact]
        public void RetrieveFileContentGivesTheTextEmptyOrNull()
        {
            container.GetBlockBlobReference(id).UploadText("text");
            container.GetBlockBlobReference("empty-" + id).UploadText("");

            Assert.Equal("text", RetrieveFileContent(id, "tests"));
            Assert.Equal("", RetrieveFileContent("empty-" + id, "tests"));
            Assert.Null(RetrieveFileContent("no-" + id, "tests"));
        }

        [Fact]
        public void PublicStorageUsesTheConfiguredContainer()
        {
            // The container argument is null here, and the reads show the public flag sends both
            // calls to "public" whatever name is passed.
            UploadFileData(id, null, "shared", true);

            Assert.Equal("shared", RetrieveFileContent(id, "tests", true));
            Assert.Equal("shared", RetrieveFileContent(id, "public"));
        }

        [Fact]
        public void EmptyArgumentsAndPathsThatAreNoFileAreRefused()
        {
            var file = LocalFile("text");

            Assert.Throws<ArgumentNullException>(() => UploadFile("", "tests", id));
            Assert.Throws<ArgumentNullException>(() => UploadFile(file, "tests", ""));
            // A directory exists but is no file, and is refused with the same exception as an
            // empty argument.
            Assert.Throws<ArgumentNullException>(() => UploadFile(Path.GetDirectoryName(file), "tests", id));
            Assert.Throws<ArgumentNullException>(() => UploadFileData("", "tests", "text"));
            Assert.Throws<ArgumentNullException>(() => UploadFileData(id, "tests", ""));
            Assert.Throws<ArgumentNullException>(() => RetrieveFileURL(null, "tests"));
            Assert.Throws<ArgumentNullException>(() => RetrieveFileContent(null, "tests"));
        }

        [Fact]
        public void GetStorageAccountParsesOrFallsBackOrRethrowsAfterItsMessage()
        {
            // An empty string falls back to the emulator's development account.
            Assert.Equal("devstoreaccount1", AzureCommon.GetStorageAccountFromConnectionString("").Credentials.AccountName);
            Assert.Equal("other", AzureCommon.GetStorageAccountFromConnectionString("AccountName=other;AccountKey=a2V5").Credentials.AccountName);

            var output = new StringWriter();
            Console.SetOut(output);
            // Gives the call one empty line to read after printing its message, so it doesn't wait
            // on the console.
            Console.SetIn(new StringReader(Environment.NewLine));
            Assert.Throws<FormatException>(() => AzureCommon.GetStorageAccountFromConnectionString("no connection string"));
            Assert.StartsWith("Invalid storage account information provided.", output.ToString());
        }

        [Fact]
        public void WriteExceptionPrintsSourceAndMessage()
        {
            var output = new StringWriter();
            Console.SetOut(output);

            AzureCommon.WriteException(new InvalidOperationException("broken") { Source = "caller" });

            Assert.Equal("Exception thrown. caller, msg = broken" + Environment.NewLine, output.ToString());
        }
    }
}
