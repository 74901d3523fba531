/*
 * Wraps common Windows Forms chores: sending a window message to a control, suspending and
 * resuming its redraw, and showing a wait cursor. The Create...Scope methods return IDisposable
 * objects meant for a using block. Their constructor starts the change and Dispose undoes it, and
 * a second Dispose does nothing because the first one clears the fields. Every public method
 * rejects a null control with ArgumentNullException.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TELLERA.Components.Interop;

namespace TELLERA.Components.Utils.UI
{
    public static class ControlUtils
    {
        public static IntPtr SendMessage(Control control, int msg,
            int wParam, int lParam)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // HandleRef keeps the control reachable until the native call returns, and reading
            // Handle creates the window handle if the control has none yet.
            return Win32.SendMessage(new HandleRef(control, control.Handle),
                msg, wParam, lParam);
        }

        public static IDisposable CreateUpdateScope(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            return new ControlUpdateScope(control);
        }

        /// <summary>
        /// Overloads are picked by the compile-time type, so a ListView passed as a Control gets
        /// the generic redraw scope instead of ListView's own BeginUpdate and EndUpdate.
        /// </summary>
        public static IDisposable CreateUpdateScope(ListView control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            return new ListViewUpdateScope(control);
        }

        public static IDisposable CreateWaitCursorScope(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            return new WaitCursorScope(control);
        }
        
        public static bool BeginUpdate(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            bool result = false;
            // Only a control whose handle already exists is suspended, so this never forces handle
            // creation. The returned flag tells the caller whether EndUpdate must follow.
            if (control.IsHandleCreated)
            {
                SendMessage(control, Win32.WM_SETREDRAW, 0, 0);
                result = true;
            }

            return result;
        }

        public static void EndUpdate(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            EndUpdate(control, true);
        }

        public static void EndUpdate(Control control, bool invalidate)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // A nonzero wParam turns redrawing back on. Invalidate(true) then repaints the control
            // and its children, because changes made while drawing was off were not drawn.
            SendMessage(control, Win32.WM_SETREDRAW, -1, 0);
            if (invalidate)
            {
                control.Invalidate(true);
            }
        }

        private class ControlUpdateScope : IDisposable
        {
            private Control m_control;
            private bool m_updated;

            public ControlUpdateScope(Control control)
            {
                m_control = control;
                // Records whether BeginUpdate actually suspended drawing, so Dispose only resumes
                // what was suspended.
                m_updated = ControlUtils.BeginUpdate(control);
            }

            public void Dispose()
            {
                if (m_control != null && m_updated)
                {
                    ControlUtils.EndUpdate(m_control);
                }

                m_control = null;
                m_updated = false;
            }
        }

        private class ListViewUpdateScope : IDisposable
        {
            private ListView m_control;

            public ListViewUpdateScope(ListView control)
            {
                m_control = control;
                m_control.BeginUpdate();
            }

            public void Dispose()
            {
                if (m_control != null)
                {
                    m_control.EndUpdate();
                    m_control = null;
                }
            }
        }

        private class WaitCursorScope : IDisposable
        {
            private Control m_control;
            private Cursor m_cursor;

            public WaitCursorScope(Control control)
            {
                m_control = control;
                // The previous cursor is saved so that Dispose puts it back rather than a default.
                m_cursor = control.Cursor;
                control.Cursor = Cursors.WaitCursor;
            }

            public void Dispose()
            {
                if (m_control != null && m_cursor != null)
                {
                    m_control.Cursor = m_cursor;
                }

                m_control = null;
                m_cursor = null;
            }
        }
    }
}
