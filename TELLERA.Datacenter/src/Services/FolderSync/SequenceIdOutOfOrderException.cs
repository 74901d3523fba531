/*
 * Raised by the upload when the datacenter rejects a file because its sequence id is out of order;
 * the message keeps the file info and response body.
 */
using System;

namespace TELLERA.Datacenter.Services.FolderSync
{
    public class SequenceIdOutOfOrderException : ApplicationException
    {
        public SequenceIdOutOfOrderException(string fileInfo, string body) :
            base(fileInfo + ", failed to upload the file with error 'sequence id is out of order'. Response body: " + body)
        {
        }
    }
}
