using System;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    public class GrowAnimation : IDisposable
    {
        protected unsafe IOSGViewCore* m_osgViewCore;
        /// <summary>
        /// Stores the view core pointer as given, with no copy and no null check; Dispose leaves it
        /// untouched.
        /// </summary>
        public unsafe GrowAnimation(IOSGViewCore* core) {
            m_osgViewCore = core;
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
