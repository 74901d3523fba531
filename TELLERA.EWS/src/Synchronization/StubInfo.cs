using System.Collections.Generic;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// An attachment that is being replaced by a stub: its name, the hash that identifies its
    /// archived content, the attachment properties to restore when it is unstubbed, and its size.
    /// </summary>
    internal class StubInfo
    {
        public StubInfo(string filename, string attachContentInfo, IDictionary<string, string> props, long size)
        {
            Filename = filename;
            AttachContentInfo = attachContentInfo;
            Props = props;
            Size = size;
        }

        public string Filename { get; private set; }
        public string AttachContentInfo { get; private set; }
        public IDictionary<string, string> Props { get; private set; }
        public long Size { get; private set; }
    }
}
