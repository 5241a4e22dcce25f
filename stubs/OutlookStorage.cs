// Stand-in for the Outlook .msg reader class that reView names (OutlookStorage). The reading itself
// is handed on to the MsgReader package; this class only gives reView the members it uses.
using System.Collections.Generic;

namespace Ixnerix.reView
{
    public class OutlookStorage
    {
        /// <summary>
        /// A .msg file read from disk.
        /// </summary>
        public class Message
        {
            public Message(string path)
            {
                Path = path;
                Recipients = new List<Recipient>();
                Attachments = new List<Attachment>();

                using (MsgReader.Outlook.Storage.Message message = new MsgReader.Outlook.Storage.Message(path))
                {
                    Subject = message.Subject;
                    SenderMailAddress = message.Sender == null ? null : message.Sender.Email;
                    BodyText = message.BodyText;
                    BodyHtml = message.BodyHtml;

                    foreach (MsgReader.Outlook.Storage.Recipient recipient in message.Recipients)
                        Recipients.Add(new Recipient(recipient.Email));

                    // Embedded messages are not files of their own and are not listed.
                    foreach (object item in message.Attachments)
                    {
                        MsgReader.Outlook.Storage.Attachment attachment = item as MsgReader.Outlook.Storage.Attachment;
                        if (attachment != null)
                            Attachments.Add(new Attachment(attachment.FileName, attachment.Data));
                    }
                }
            }

            /// <summary>The file the message was read from.</summary>
            public string Path { get; private set; }
            public string Subject { get; private set; }
            public string SenderMailAddress { get; private set; }
            public string BodyText { get; private set; }
            public string BodyHtml { get; private set; }
            public List<Recipient> Recipients { get; private set; }
            public List<Attachment> Attachments { get; private set; }
        }

        public class Attachment
        {
            internal Attachment(string filename, byte[] data)
            {
                Filename = filename;
                Data = data;
            }

            public string Filename { get; private set; }
            public byte[] Data { get; private set; }
        }

        public class Recipient
        {
            internal Recipient(string email)
            {
                Email = email;
            }

            public string Email { get; private set; }
        }
    }
}
