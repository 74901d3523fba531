using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace TELLERA.Components.IO
{
    /// <summary>
    /// Hands a managed stream to COM code as an IStream: reads, writes, seeks and sizes go to the
    /// stream. Transactions, region locks and clones are not offered (STG_E_INVALIDFUNCTION).
    /// </summary>
    public class ManagedStream : IStream
    {
        private const int STG_E_INVALIDFUNCTION = unchecked((int)0x80030001);

        private readonly Stream m_stream;

        public ManagedStream(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            m_stream = stream;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = m_stream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
                Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            m_stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
                Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = m_stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
                Marshal.WriteInt64(plibNewPosition, position);
        }

        public void SetSize(long libNewSize)
        {
            m_stream.SetLength(libNewSize);
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            byte[] buffer = new byte[(int)Math.Min(cb, m_stream.Length - m_stream.Position)];
            int read = m_stream.Read(buffer, 0, buffer.Length);
            pstm.Write(buffer, read, IntPtr.Zero);
            if (pcbRead != IntPtr.Zero)
                Marshal.WriteInt64(pcbRead, read);
            if (pcbWritten != IntPtr.Zero)
                Marshal.WriteInt64(pcbWritten, read);
        }

        public void Commit(int grfCommitFlags)
        {
            m_stream.Flush();
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG();
            pstatstg.type = 2; // STGTY_STREAM
            pstatstg.cbSize = m_stream.Length;
        }

        public void Revert()
        {
            throw new COMException("Not transacted", STG_E_INVALIDFUNCTION);
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new COMException("Region locks are not supported", STG_E_INVALIDFUNCTION);
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new COMException("Region locks are not supported", STG_E_INVALIDFUNCTION);
        }

        public void Clone(out IStream ppstm)
        {
            throw new COMException("Clones are not supported", STG_E_INVALIDFUNCTION);
        }
    }
}
