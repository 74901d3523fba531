// Stand-in for C++/CLI's msclr::interop::marshal_context: native copies of managed strings that
// live until the context is disposed.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    public unsafe sealed class marshal_context : IDisposable
    {
        private readonly List<IntPtr> m_allocated = new List<IntPtr>();

        /// <summary>marshal_as&lt;const char*&gt;: a NUL-terminated native copy of the string.</summary>
        public sbyte* marshal_as(string value)
        {
            IntPtr copy = Marshal.StringToHGlobalAnsi(value);
            m_allocated.Add(copy);
            return (sbyte*)copy;
        }

        public void Dispose()
        {
            foreach (IntPtr copy in m_allocated)
                Marshal.FreeHGlobal(copy);
            m_allocated.Clear();
        }
    }
}
