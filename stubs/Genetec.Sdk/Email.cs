// Stand-in for the access-control host's SDK e-mail types, sent through the stand-in Engine's
// ActionManager.
using System;
using System.Collections.Generic;

namespace Genetec.Sdk.Entities.Utilities
{
    public class Email
    {
        public string Subject { get; set; }
        public string Message { get; set; }
        public List<EmailAttachment> Attachments { get; set; }
        public List<Guid> Recipients { get; set; }
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fileName, byte[] data)
        {
            FileName = fileName;
            Data = data;
        }

        public string FileName { get; }
        public byte[] Data { get; }
    }
}
