using System;
using System.IO;

namespace TELLERA.Components.IO
{
    /// <summary>
    /// A stream laid over another that passes every call on to it; subclasses override the calls
    /// they watch or change. Closing it closes the base stream only when asked to.
    /// </summary>
    public class FilterStream : Stream
    {
        private readonly Stream m_baseStream;
        private readonly bool m_closeBaseStream;

        public FilterStream(Stream baseStream, bool closeBaseStream)
        {
            m_baseStream = baseStream;
            m_closeBaseStream = closeBaseStream;
        }

        public override bool CanRead { get { return m_baseStream.CanRead; } }
        public override bool CanSeek { get { return m_baseStream.CanSeek; } }
        public override bool CanWrite { get { return m_baseStream.CanWrite; } }
        public override long Length { get { return m_baseStream.Length; } }

        public override long Position
        {
            get { return m_baseStream.Position; }
            set { m_baseStream.Position = value; }
        }

        public override void Flush()
        {
            m_baseStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_baseStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return m_baseStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            m_baseStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_baseStream.Write(buffer, offset, count);
        }

        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return m_baseStream.BeginWrite(buffer, offset, count, callback, state);
        }

        public override void EndWrite(IAsyncResult asyncResult)
        {
            m_baseStream.EndWrite(asyncResult);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_closeBaseStream)
            {
                m_baseStream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
