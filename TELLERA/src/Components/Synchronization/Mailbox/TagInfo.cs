using System;

namespace TELLERA.Components.Synchronization.Mailbox
{
    /// <summary>
    /// Contains tag name and version of a tagged value.
    /// </summary>
    public struct TagInfo : IEquatable<TagInfo>
    {
        /// <summary>
        /// Tag name, e.g. 18429
        /// </summary>
        public int tag;

        /// <summary>
        /// Tag version, e.g. 0
        /// </summary>
        public int version;

        /// <summary>
        /// Creates a new TagInfo instance.
        /// </summary>
        /// <param name="tag">
        /// The tag name, e.g. 0x4819.
        /// </param>
        /// <param name="version">
        /// The tag version, e.g. -1.
        /// </param>
        public TagInfo(int tag, int version)
        {
            this.tag = tag;
            this.version = version;
        }

        /// <summary>
        /// Creates a new TagInfo instance from string representation.
        /// Exceptions like, FormatException are not caught, so should
        /// be handled by the caller.
        /// </summary>
        /// <param name="stringTag">
        /// The string representation of the tag. It is expected to be in
        /// T-V format, e.g. 441-1 , where 441 is the tag name, 1 is the
        /// tag version. (Tag version could be -1, meaning there is no
        /// such version yet).
        /// </param>
        public TagInfo(string stringTag)
        {
            // Both fields stay -1 unless the text is T-V or T--V (negative version), so "441" or
            // "441-1-2" yields tag -1, version -1.
            tag = -1;
            version = -1;

            // A null string throws here, and int.Parse below throws FormatException or
            // OverflowException for non-numeric or out-of-range parts.
            string[] result = stringTag.Split('-');
            if (result.Length == 2)
            {
                tag = int.Parse(result[0]);
                version = int.Parse(result[1]);
            }
            else if (result.Length == 3 && result[1].Length == 0)
            {
                tag = int.Parse(result[0]);
                version = int.Parse("-" + result[2]);
            }
        }

        public static bool operator != (TagInfo tagInfo1, TagInfo tagInfo2)
        {
            return !tagInfo1.Equals(tagInfo2);
        }

        public static bool operator == (TagInfo tagInfo1, TagInfo tagInfo2)
        {
            return tagInfo1.Equals(tagInfo2);
        }

        /// <summary>
        /// Checks whether TagInfo has the same tag and version of a given
        /// tag info.
        /// </summary>
        /// <param name="tagInfo">
        /// The TagInfo instance to check.
        /// </param>
        /// <returns>
        /// True if TagInfo has the same tag and version.
        /// </returns>
        public bool Equals(TagInfo tagInfo)
        {
            return this.tag == tagInfo.tag && this.version == tagInfo.version;
        }

        /// <summary>
        /// Checks whether TagInfo is equal to given (non-TagInfo) object.
        /// </summary>
        /// <param name="obj">
        /// The object to check against.
        /// </param>
        /// <returns>
        /// True if TagInfo is equal to object.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Only a boxed TagInfo can match, and null always returns false.
            if (!(obj is TagInfo))
            {
                return false;
            }
            return Equals((TagInfo)obj);
        }

        public override int GetHashCode()
        {
            // Equal tag and version always give equal hashes, e.g. tag 441, version 1 gives 441 +
            // 29 = 470. Large values wrap around without error.
            return tag + 29 * version;
        }

        /// <summary>
        /// Converts this object to string representation.
        /// </summary>
        /// <returns>
        /// The string representation of the object.
        /// </returns>
        public override string ToString()
        {
            // Writes the T-V form read by the string constructor, e.g. tag 441, version 1 gives
            // "441-1".
            return tag + "-" + version;
        }
    }
}
