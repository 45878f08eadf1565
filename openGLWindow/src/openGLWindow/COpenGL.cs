/*
 * Creates an invisible child window inside a form, takes its device context and sets a pixel
 * format on it, then reads the driver's version string into major and minor numbers. Those two
 * numbers are what the version-query methods report. Disposing unbinds and deletes the rendering
 * context and destroys the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace openGLWindow
{
    public partial class COpenGL : NativeWindow, IDisposable
    {

        public unsafe COpenGL(Form parentForm, int iWidth, int iHeight)
        {
            CreateParams createParam = new CreateParams();

            createParam.X = 0;
            createParam.Y = 0;
            createParam.Height = iHeight;
            createParam.Width = iWidth;
            // Mono's X11 window creation needs a caption.
            createParam.Caption = String.Empty;
            createParam.Parent = parentForm.Handle;
            // Not WS_VISIBLE: Mono maps a visible window only for a control, and the context's
            // window needn't be seen.
            createParam.Style = (int)(WindowStyles.WS_CHILD | WindowStyles.WS_CLIPSIBLINGS | WindowStyles.WS_CLIPCHILDREN);
            CreateHandle(createParam);

            m_hDC = Module1.GetDC((HWND__*)Handle.ToPointer());

            // The pixel format is set only when a device context was obtained, but the driver
            // version is read either way.
            if (m_hDC != null)
            {
                MySetPixelFormat(m_hDC);
            }

            _driverMajorV = 0;
            _driverMinorV = 0;
            gatherGraphicsDriverInfo();
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsGL33Context()
        {
            // Worked cases: 3.2 gives false, 3.3 gives true, 4.0 gives true.
            if (_driverMajorV >= 4)
                return true;

            if ((_driverMajorV == 3) && (_driverMinorV >= 3))
                return true;

            return false;
        }


        public string GetMajorMinorOpenGLVersion()
        {
            return $"{_driverMajorV}.{_driverMinorV}";
        }

        private unsafe void ReleaseContext()
        {
            // The context is made non-current before it is deleted, and the window is destroyed
            // last.
            Module1.wglMakeCurrent(m_hDC, null);
            Module1.wglDeleteContext(m_hglrc);
            m_hglrc = null;

            DestroyHandle();
        }

        protected unsafe void gatherGraphicsDriverInfo()
        {
            string driverVersion = new string((sbyte*)Module1.glGetString(7938));
            // At most four pieces are taken, split on space, dot or tab, so "4.6.0 build" yields
            // "4" and "6". Convert.ToInt32 throws if either of the first two pieces is not a
            // number.
            var driverA = driverVersion.Split(" .\t".ToCharArray(), 4);
            _driverMajorV = Convert.ToInt32(driverA[0]);
            _driverMinorV = Convert.ToInt32(driverA[1]);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Nothing is released when disposing is false.
            if (disposing)
                ReleaseContext();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe HDC__* m_hDC;

        private unsafe HGLRC__* m_hglrc;

        private bool m_Gl33Available;

        private int _driverMajorV;

        private int _driverMinorV;
    }
}
