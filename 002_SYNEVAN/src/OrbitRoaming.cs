using System;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    public class OrbitRoaming : IDisposable
    {
        protected unsafe IOSGOrbitRoaming* m_orbitRoaming;
        /// <summary>
        /// Stores the pointer as given, with no copy and no null check; Dispose leaves it
        /// untouched, so releasing it lies with whoever created it.
        /// </summary>
        public unsafe OrbitRoaming(IOSGOrbitRoaming* roam)
        {
            m_orbitRoaming = roam;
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
