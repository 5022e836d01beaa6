/*
 * Uploads, downloads and reads text blobs in Azure blob storage, and each public method gets its
 * blob through GetCloudBlockBlob. The publicStorage flag switches both the account and the
 * container. When true, it uses the PublicAzureStorageConnectionString and BlobContainerReference
 * settings and ignores containerName. When false, it uses the default account and the lowercased
 * containerName. Containers are never created here, and the read methods return null or do nothing
 * when the blob is absent.
 */
using System;
using System.Configuration;
using System.IO;
using System.Text;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AlneDex.Archive.Azure.Storage
{
    public static class AzureStorageFileShareHelper
    {
        /// <summary>
        /// Reads the whole local file as UTF-8 text and uploads it under fileId, replacing any blob
        /// with that name. It returns the text together with the blob's absolute URI.
        /// </summary>
        public static UploadResponse UploadFile(string fileName, string containerName, string fileId, bool publicStorage = false)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("FileName is null or empty.");

            if (string.IsNullOrEmpty(fileId))
                throw new ArgumentNullException("FileId is null or empty.");

            // A path that doesn't exist also throws ArgumentNullException, with this message.
            if (!File.Exists(fileName))
                throw new ArgumentNullException("FileName isn't a file.");

            var blockBlob = GetCloudBlockBlob(fileId, containerName, publicStorage);

            var data = File.ReadAllText(fileName, Encoding.UTF8);

            blockBlob.UploadText(data);

            return new UploadResponse(data, blockBlob.Uri.AbsoluteUri);
        }

        public static void UploadFileData(string fileId, string containerName, string content, bool publicStorage = false)
        {
            if (string.IsNullOrEmpty(fileId))
                throw new ArgumentNullException("FileId is null or empty.");

            if (string.IsNullOrEmpty(content))
                throw new ArgumentNullException("Content is null or empty.");

            var blockBlob = GetCloudBlockBlob(fileId, containerName, publicStorage);

            blockBlob.UploadText(content);
        }

        /// <summary>
        /// The local file is written only when the blob exists. File.Create truncates any existing
        /// file at that path.
        /// </summary>
        public static void DownloadFile(string fileId, string containerName, FileInfo fileInStore, bool publicStorage = false)
        {
            var blockBlob = GetCloudBlockBlob(fileId, containerName, publicStorage);

            if (blockBlob.Exists())
            {
                using (var fileStream = File.Create(fileInStore.FullName))
                {
                    blockBlob.DownloadToStream(fileStream);
                }
            }
        }

        public static string RetrieveFileURL(string fileId, string containerName, bool publicStorage = false)
        {
            if (string.IsNullOrEmpty(fileId))
                throw new ArgumentNullException("FileId is null or empty.");

            var blockBlob = GetCloudBlockBlob(fileId, containerName, publicStorage);

            // Exists makes its own service request, so a found blob costs two round trips here and
            // below.
            if (blockBlob.Exists())
            {
                return blockBlob.Uri.AbsoluteUri;
            }

            return null;
        }

        public static string RetrieveFileContent(string fileId, string containerName, bool publicStorage = false)
        {
            if (string.IsNullOrEmpty(fileId))
                throw new ArgumentNullException("FileId is null or empty.");

            var blockBlob = GetCloudBlockBlob(fileId, containerName, publicStorage);

            if (blockBlob.Exists())
            {
                return blockBlob.DownloadText();
            }

            return null;
        }

        private static CloudBlockBlob GetCloudBlockBlob(string fileId, string containerName, bool publicStorage = false)
        {
            // An empty string makes AzureCommon fall back to AzureConnectionString, and so does a
            // missing public setting, which returns null.
            var cloudStorageAccount = AzureCommon.GetStorageAccountFromConnectionString(publicStorage ? ConfigurationManager.AppSettings.Get("PublicAzureStorageConnectionString") : string.Empty);
            var cloudBlobClient = cloudStorageAccount.CreateCloudBlobClient();

            // Lowercasing maps a name like "Invoices" to "invoices", since Azure container names
            // must be lowercase. When publicStorage is true, containerName is never touched and
            // may be null.
            var cloudBlobContainer = cloudBlobClient.GetContainerReference(publicStorage ? ConfigurationManager.AppSettings.Get("BlobContainerReference") : containerName.ToLower());

            // Only builds a reference, and no request is sent until a blob call such as Exists or
            // UploadText.
            return cloudBlobContainer.GetBlockBlobReference(fileId);
        }
    }
}
