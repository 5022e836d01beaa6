/*
 * Parses a storage connection string into a storage account, using the AzureConnectionString app
 * setting when no string is given. It also writes an exception's source and message to the
 * console.
 */
using Microsoft.WindowsAzure.Storage;
using System;
using System.Configuration;

namespace AlneDex.Archive.Azure.Storage
{
    public class AzureCommon
    {
        public static CloudStorageAccount GetStorageAccountFromConnectionString(string storageConnectionString)
        {
            // Null or empty input selects the default account from config, so the helper's empty
            // string means the non-public account.
            if (string.IsNullOrEmpty(storageConnectionString))
                storageConnectionString = ConfigurationManager.AppSettings["AzureConnectionString"];

            try
            {
                return CloudStorageAccount.Parse(storageConnectionString);
            }
            catch (FormatException)
            {
                Console.WriteLine("Invalid storage account information provided. Please " +
                    "confirm the AccountName and AccountKey are valid in the app.config file - then " +
                    "restart the sample.");
                Console.ReadLine();
                throw;
            }
            catch (ArgumentException)
            {
                Console.WriteLine("Invalid storage account information provided. Please " +
                    "confirm the AccountName and AccountKey are valid in the app.config file - then " +
                    "restart the sample.");
                Console.ReadLine();
                throw;
            }
        }

        /// <summary>
        /// Writes only Source and Message, with no stack trace or inner exceptions.
        /// </summary>
        public static void WriteException(Exception ex)
        {
            Console.WriteLine("Exception thrown. {0}, msg = {1}", ex.Source, ex.Message);
        }
    }
}
