/*
 * Walks a MIME part tree to collect image parts or to find a calendar part, using case-insensitive
 * checks on either the full type or the primary type. Both searches descend through
 * part.MessageParts only for parts whose type starts with "multipart/"; every other part is
 * treated as a leaf.
 */
using System.Collections.Generic;
using System;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.Components.Mail
{
    public class MimeUtility
    {
        public const string MIMETYPE_MULTIPART = "multipart";
        public const string MIMETYPE_MULTIPART_ALTERNATIVE = "multipart/alternative";
        public const string MIMETYPE_TEXT_CALENDAR = "text/calendar";
        public const string MIMETYPE_MESSAGE_RFC4882 = "message/rfc822";
        public const string MIMETYPE_IMAGE = "image";

        private MimeUtility()
        {
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing is found. A top-level part that is
        /// not multipart yields null even if it is an image itself. Example: multipart/mixed
        /// holding text/plain and multipart/related with image/png returns a one-item list
        /// containing the image/png part.
        /// </summary>
        public static IList<IMailMessagePart> FindImageParts(IMailMessagePart part)
        {
            if (HasPrimaryMimeType(part, MIMETYPE_MULTIPART))
            {
                List<IMailMessagePart> imageParts = new List<IMailMessagePart>();
                foreach (IMailMessagePart subPart in part.MessageParts)
                {
                    if (HasPrimaryMimeType(subPart, MIMETYPE_IMAGE))
                    {
                        imageParts.Add(subPart);
                        continue;
                    }
                    
                    IList<IMailMessagePart> subImageParts = FindImageParts(subPart);
                    if (subImageParts != null)
                    {
                        imageParts.AddRange(subImageParts);
                    }
                }
                return (imageParts.Count > 0 ? imageParts : null);
            }
            return null;
        }

        public static IMailMessagePart FindAppointmentPart(IMailMessagePart part)
        {
            if (HasMimeType(part, MIMETYPE_TEXT_CALENDAR))
            {
                return part;
            }
            if (HasPrimaryMimeType(part, MIMETYPE_MULTIPART))
            {
                foreach (IMailMessagePart subPart in part.MessageParts)
                {
                    IMailMessagePart appt = FindAppointmentPart(subPart);
                    // The search ends at the first sub-part that either yields a calendar part or
                    // is itself multipart/alternative. Later siblings of a multipart/alternative
                    // part with no calendar part inside are never examined, and null is returned.
                    if ((appt != null) || HasMimeType(subPart, MIMETYPE_MULTIPART_ALTERNATIVE))
                    {
                        return appt;
                    }
                }
            }
            return null;
        }

        public static bool HasMimeType(IMailMessagePart part, string mimeType)
        {
            return (string.Compare(part.MimeType, mimeType, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public static bool HasMimeType(IAttachment attach, string mimeType)
        {
            return string.Compare(attach.MimeType, mimeType, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool HasPrimaryMimeType(IMailMessagePart part, string mimeType)
        {
            // Appending "/" makes "multipart" match "multipart/mixed" but not "multipartx". For
            // example, "Image/JPEG" checked against "image" compares its first six characters with
            // "image/", ignoring case, and matches.
            mimeType = mimeType + "/";
            return string.Compare(part.MimeType, 0, mimeType, 0, mimeType.Length, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
