/*
 * Hosts a native CAD view inside a WinForms Panel and drives it from the panel's events. The
 * constructor creates and initializes the native view object, then wires the panel's mouse, wheel,
 * resize and key events to native calls. openCadFile passes the path and the panel's window handle
 * to the native side, sizes the view to the panel and redraws. Dragging with the middle button
 * rotates the view, the wheel zooms, Home resets it, and each of these ends with YzView_update.
 * File-open progress from the native side is relayed through a static delegate that all instances
 * share.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace SYNEVAN
{
    public delegate void ViewCallback(float number);

    public class OdaCadSharpClr : IDisposable
    {
        /// <summary>
        /// This is static, so calling setMeterProgressCallback on any instance replaces the handler
        /// for every instance.
        /// </summary>
        static ViewCallback m_meterProgressCallBack = null;

        /// <summary>
        /// The pointer returned by YzView_create, passed as the first argument to every native
        /// call.
        /// </summary>
        private unsafe YZOda* m_oda;
        /// <summary>
        /// Holds the result of YzView_init; openCadFile returns false without calling native code
        /// while this is false.
        /// </summary>
        private bool InitialFlag = false;  // 初始化标识


        private Panel m_viewMPanel = null;                   // 视图窗口的窗口句柄
        private bool m_mouseDrag = false;                      // 鼠标拖拽标识符
        /// <summary>
        /// m_lastX and m_lastY are updated on every mouse move, dragging or not, so they serve both
        /// as the rotation start point and as the zoom anchor.
        /// </summary>
        int m_lastX;                                            // 鼠标上一次拖拽响应的x坐标
        int m_lastY;                                           // 鼠标上一次拖拽响应的y坐标

        public unsafe OdaCadSharpClr()
        {
            m_viewMPanel = new Panel();
            m_oda = ModuleDll.YzView_create();
            // The native view reports file-open progress through meterProgressCallback.
            InitialFlag = ModuleDll.YzView_init(m_oda, meterProgressCallback);
            m_viewMPanel.MouseDown += OnMouseDown;
            // A plain Panel is not selectable: a click gives it the focus so wheel and keys reach it.
            m_viewMPanel.MouseDown += (sender, e) => m_viewMPanel.Focus();
            m_viewMPanel.MouseUp += OnMouseUp;
            m_viewMPanel.MouseMove += OnMouseMove;
            m_viewMPanel.MouseWheel += OnMouseWheel;
            m_viewMPanel.SizeChanged += OnSizeChanged;
            m_viewMPanel.KeyDown += keyDownResponse;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool openCadFile(string path)
        {
            if (InitialFlag == true)    // 初始化成功
            {
                // The path is copied to unmanaged memory as null-terminated UTF-16 so it can be
                // cast to char*; it is freed right after YzView_open returns, whether or not the
                // open succeeded.
                IntPtr ptr = Marshal.StringToHGlobalUni(path);
                unsafe
                {

                    char* pchar = (char*)ptr.ToPointer();
                    // Reading Handle creates the panel's window if it does not exist yet.
                    IntPtr handle = m_viewMPanel.Handle;   // 视图窗口句柄
                    bool opened = ModuleDll.YzView_open(m_oda, (HWND__*)handle.ToPointer(), pchar);
                    Marshal.FreeHGlobal(ptr);
                    if (opened)
                    {
                        // The panel's current size goes into the view, using the same argument
                        // order as OnSizeChanged.
                        ModuleDll.YzView_initializeView(m_oda, 0, m_viewMPanel.Height, m_viewMPanel.Width, 0);

                        ModuleDll.YzView_update(m_oda);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }
        public void closeCadFile()
        {
            unsafe
            {
                ModuleDll.YzView_close(m_oda);
            }
        }

        public virtual Panel getRenderPanel()
        {
            return m_viewMPanel;
        }

        public void SetRenderMode(int iRenderMode)
        {
            unsafe
            {
                ModuleDll.YzView_SetRenderMode(m_oda, (YZRenderMode)iRenderMode);
            }
        }

        public void setBackgroundColor(int red, int green, int blue)
        {
            unsafe
            {
                ModuleDll.YzView_setBackgroundColor(m_oda, red, green, blue);
            }
        }

        public void setMeterProgressCallback(ViewCallback result)
        {
            m_meterProgressCallBack = result;
        }
        /// <summary>
        /// Static so it can be passed to YzView_init without an instance; it forwards to whichever
        /// delegate was set last.
        /// </summary>
        public static void meterProgressCallback(float number)
        {
            m_meterProgressCallBack(number);
        }

        protected void OnMouseUp(object sender, MouseEventArgs e)
        {
            m_mouseDrag = false;
        }

        protected void OnMouseDown(object sender, MouseEventArgs e)
        {
            m_mouseDrag = true;
        }

        protected void OnMouseMove(object sender, MouseEventArgs e)
        {

            // Drag only starts after MouseDown; a left-button drag rotates nothing but still
            // triggers a redraw.
            if (m_mouseDrag)
            {
                switch (e.Button)
                {
                    case System.Windows.Forms.MouseButtons.Left:

                        break;
                    case System.Windows.Forms.MouseButtons.Middle:
                        unsafe
                        {
                            ModuleDll.YzView_handleViewRotation(m_oda, m_lastX, m_lastY, e.X, e.Y);
                        }
                        break;
                }
                unsafe
                {
                    ModuleDll.YzView_update(m_oda);
                }
            }
            // The position is stored after the native call, so rotation receives the previous and
            // current points; for example, last (100,50) and now (104,50) passes 100,50,104,50.
            m_lastX = e.X;
            m_lastY = e.Y;

        }

        protected void OnMouseWheel(object sender, MouseEventArgs e)
        {
            unsafe
            {
                // Zoom is anchored at the last recorded move position rather than e.X/e.Y; in
                // WinForms, Delta is usually ±120 per wheel notch.
                ModuleDll.YzView_handleZoom(m_oda, m_lastX, m_lastY, e.Delta);
                ModuleDll.YzView_update(m_oda);
            }

        }

        protected void OnSizeChanged(object sender, System.EventArgs e)
        {
            unsafe
            {
                // A resize repeats the viewport setup from openCadFile with the new size.
                ModuleDll.YzView_initializeView(m_oda, 0, m_viewMPanel.Size.Height, m_viewMPanel.Size.Width, 0);
                ModuleDll.YzView_update(m_oda);
            }
        }

        protected void keyDownResponse(object sender, KeyEventArgs e)
        {
            // Only Home is handled, and keys reach the panel only after a click has given it
            // focus.
            switch (e.KeyCode)
            {
                case Keys.Home:
                    unsafe
                    {
                        ModuleDll.YzView_viewHome(m_oda);
                        ModuleDll.YzView_update(m_oda);
                    }
                    break;
                default:
                    break;
            }
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }


        /// <summary>
        /// Calls the overridable Dispose(bool) with true, then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
