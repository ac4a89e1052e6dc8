/*
 * Forwards grow-animation commands to the native view core. Callers first tag elements by GUID
 * with a growth type and a begin and end time, then start, jump to a time, or finish the
 * animation. clearGrowState removes the tags. Every time value crosses to the native side as
 * DateTime.Ticks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    public class GrowAnimation : IDisposable
    {
        protected unsafe IOSGViewCore* m_osgViewCore;
        public unsafe GrowAnimation(IOSGViewCore* core) {
            m_osgViewCore = core;
        }

        public unsafe void setGrowState(List<string> guids, QGrowthType type, DateTime begin, DateTime end) {
            // Times go over as 100-nanosecond tick counts, and the growth type goes over as its
            // integer value. The list is copied into an array for the native call.
            m_osgViewCore->setGrowState(guids.ToArray(), (int)type, begin.Ticks, end.Ticks);
        }

        public unsafe void setGrowState(string guid, QGrowthType type, DateTime begin, DateTime end) {
            // The single-GUID overload wraps the GUID in a one-element array and makes the same
            // native call as the list overload.
            m_osgViewCore->setGrowState(new[] { guid }, (int)type, begin.Ticks, end.Ticks);
        }

        public unsafe void clearGrowState() {
            m_osgViewCore->clearGrowState();
        }

        public unsafe void startGrowAnimation() {
            m_osgViewCore->startGrowAnimation();
        }

        public unsafe void gotoGrowAnimation(DateTime time) {
            // The target time is given in the same tick units as the begin and end times set by
            // setGrowState.
            m_osgViewCore->gotoGrowAnimation(time.Ticks);
        }

        public unsafe void finishGrowAnimation() {
            m_osgViewCore->finishGrowAnimation();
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
