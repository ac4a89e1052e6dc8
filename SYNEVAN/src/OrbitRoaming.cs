/*
 * Wraps the native orbit manipulator's cube clip plane, cube navigator and left-mouse mode. Stream
 * and enum arguments are turned into byte arrays and ints before the native calls.
 * IBIMViewCameraCLR reaches this wrapper through CameraRoaming and calls it only while orbit mode
 * is active.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    public class OrbitRoaming : IDisposable
    {
        protected unsafe IOSGOrbitRoaming* m_orbitRoaming;
        public unsafe OrbitRoaming(IOSGOrbitRoaming* roam)
        {
            m_orbitRoaming = roam;
        }

        public unsafe void createCubeClipPlane()
        {
            m_orbitRoaming->createCubeClipPlane();
        }

        public unsafe void destroyCubeClipPlane()
        {
            m_orbitRoaming->destroyCubeClipPlane();
        }

        public unsafe void showCubeClipPlane([MarshalAs(UnmanagedType.U1)] bool show)
        {
            m_orbitRoaming->showCubeClipPlane(show);
        }

        public unsafe void showCubeNavigator([MarshalAs(UnmanagedType.U1)] bool show)
        {
            m_orbitRoaming->showCubeNavigator(show);
        }

        /// <summary>
        /// The six faces and the plate go to the engine as image bytes in the given format.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool createCubeNavigator(MemoryStream front, MemoryStream back, MemoryStream top, MemoryStream down, MemoryStream left, MemoryStream right, MemoryStream plate, string ext)
        {
            // MemoryStream.ToArray copies the whole buffer no matter where Position is, so streams
            // need not be rewound. The order front, back, top, down, left, right, plate fixes each
            // face's index, 0 to 6, in the array the native call receives.
            byte[][] images = { front.ToArray(), back.ToArray(), top.ToArray(), down.ToArray(), left.ToArray(), right.ToArray(), plate.ToArray() };
            return m_orbitRoaming->createCubeNavigator(images, ext);
        }

        public unsafe void setLeftMouseOperation(MSLeftMouseOperation op)
        {
            // The enum's integer value is passed on as the native operation code.
            m_orbitRoaming->setLeftMouseOperation((int)op);
        }

        #region Dispose
        ///  <summary>
        ///  Clean up any resources being used.
        ///  </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                #region Dispose all managed resources.
                #endregion
                #region Dispose all unmanaged
                #endregion
            }
        }
        public void Dispose() { 
            Dispose(true); 
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
