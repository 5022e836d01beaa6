/*
 * Holds the text that UploadFile sent and the absolute URI of the blob it wrote.
 */
namespace AlneDex.Archive.Azure.Storage
{
    public class UploadResponse
    {
        public string Data { get; set; }
        public string Uri { get; set; }
        public UploadResponse(string data, string uri)
        {
            Data = data;
            Uri = uri;
        }
    }
}
