using System;
using System.IO;

namespace AlneDex.Archive.Azure.Storage.Example
{
    // A caller of the library: uploads a local text file as a blob, reads it back, and downloads a
    // copy beside the file.
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: mono Example.exe FILE CONTAINER BLOBID");
                return 2;
            }

            string fileName = args[0], containerName = args[1], fileId = args[2];
            try
            {
                // The account's owner makes the container; the library never does.
                AzureCommon.GetStorageAccountFromConnectionString("").CreateCloudBlobClient()
                    .GetContainerReference(containerName.ToLower()).CreateIfNotExists();

                var response = AzureStorageFileShareHelper.UploadFile(fileName, containerName, fileId);
                Console.WriteLine("Uploaded text: " + response.Data);
                Console.WriteLine("Blob URI: " + response.Uri);
                Console.WriteLine("RetrieveFileURL: " + AzureStorageFileShareHelper.RetrieveFileURL(fileId, containerName));
                Console.WriteLine("RetrieveFileContent: " + AzureStorageFileShareHelper.RetrieveFileContent(fileId, containerName));

                var copy = new FileInfo(fileName + ".downloaded");
                AzureStorageFileShareHelper.DownloadFile(fileId, containerName, copy);
                Console.WriteLine("Downloaded to: " + copy.FullName);
                return 0;
            }
            catch (Exception ex)
            {
                AzureCommon.WriteException(ex);
                return 1;
            }
        }
    }
}
