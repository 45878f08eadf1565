/*
 * Sets up OpenGL drawing on a window's device context. A descriptor asks for a double-buffered
 * RGBA format, gdi32 picks and applies the closest format the device offers, and opengl32 creates
 * the GL context that Module1 then makes current. The context is kept in m_hglrc, which the rest
 * of COpenGL shares. The WindowStyles flags are the Windows style bits for a child window that
 * clips its siblings and children.
 */
using System;
using System.Runtime.InteropServices;

namespace openGLWindow
{
    /// <summary>Window styles of the OpenGL child window (Windows' WS_ values).</summary>
    [Flags]
    public enum WindowStyles : uint
    {
        WS_CHILD = 0x40000000,
        WS_VISIBLE = 0x10000000,
        WS_CLIPSIBLINGS = 0x04000000,
        WS_CLIPCHILDREN = 0x02000000
    }

    /// <summary>
    /// COpenGL's other half: the pixel format of the window's device context and the GL
    /// context made on it.
    /// </summary>
    public partial class COpenGL
    {
        /// <summary>
        /// Sequential layout keeps the fields in this order when marshalled, matching the Windows
        /// structure that the gdi32 calls read by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PIXELFORMATDESCRIPTOR
        {
            public ushort nSize;
            public ushort nVersion;
            public uint dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cRedBits;
            public byte cRedShift;
            public byte cGreenBits;
            public byte cGreenShift;
            public byte cBlueBits;
            public byte cBlueShift;
            public byte cAlphaBits;
            public byte cAlphaShift;
            public byte cAccumBits;
            public byte cAccumRedBits;
            public byte cAccumGreenBits;
            public byte cAccumBlueBits;
            public byte cAccumAlphaBits;
            public byte cDepthBits;
            public byte cStencilBits;
            public byte cAuxBuffers;
            public byte iLayerType;
            public byte bReserved;
            public uint dwLayerMask;
            public uint dwVisibleMask;
            public uint dwDamageMask;
        }

        private const uint PFD_DRAW_TO_WINDOW = 0x00000004;
        private const uint PFD_SUPPORT_OPENGL = 0x00000020;
        private const uint PFD_DOUBLEBUFFER = 0x00000001;
        private const byte PFD_TYPE_RGBA = 0;
        private const byte PFD_MAIN_PLANE = 0;

        [DllImport("gdi32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
        private static extern unsafe int ChoosePixelFormat(HDC__* hdc, ref PIXELFORMATDESCRIPTOR ppfd);

        [DllImport("gdi32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
        private static extern unsafe int SetPixelFormat(HDC__* hdc, int iPixelFormat, ref PIXELFORMATDESCRIPTOR ppfd);

        [DllImport("opengl32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
        private static extern unsafe HGLRC__* wglCreateContext(HDC__* hdc);

        /// <summary>
        /// Gives the device context a double-buffered RGBA pixel format (32-bit colour, 16-bit
        /// depth), makes the GL context on it and makes that context current; returns the chosen
        /// format, 0 when none was found.
        /// </summary>
        protected unsafe int MySetPixelFormat(HDC__* hdc)
        {
            PIXELFORMATDESCRIPTOR pfd = new PIXELFORMATDESCRIPTOR();
            // Windows expects nSize to hold the structure's marshalled size. Fields not set here
            // stay zero, so no alpha, accumulation or stencil bits are requested.
            pfd.nSize = (ushort)Marshal.SizeOf(typeof(PIXELFORMATDESCRIPTOR));
            pfd.nVersion = 1;
            pfd.dwFlags = PFD_DRAW_TO_WINDOW | PFD_SUPPORT_OPENGL | PFD_DOUBLEBUFFER;
            pfd.iPixelType = PFD_TYPE_RGBA;
            pfd.cColorBits = 32;
            pfd.cDepthBits = 16;
            pfd.iLayerType = PFD_MAIN_PLANE;

            // ChoosePixelFormat returns the index of the closest format the device supports, which
            // need not match exactly. A result of 0 means none matched, and the method returns 0
            // without making a context.
            int iPixelFormat = ChoosePixelFormat(hdc, ref pfd);
            if (iPixelFormat == 0)
            {
                return 0;
            }
            // Windows lets a window's pixel format be set only once. When this fails, 0 is
            // returned and m_hglrc is left unchanged.
            if (SetPixelFormat(hdc, iPixelFormat, ref pfd) == 0)
            {
                return 0;
            }

            // When wglCreateContext fails, m_hglrc is null and nothing is made current, but the
            // chosen format is still returned. A nonzero result therefore does not by itself prove
            // that a context exists.
            m_hglrc = wglCreateContext(hdc);
            if (m_hglrc != null)
            {
                Module1.wglMakeCurrent(m_hDC, m_hglrc);
            }
            return iPixelFormat;
        }
    }
}
