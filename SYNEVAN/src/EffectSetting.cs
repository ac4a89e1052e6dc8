/*
 * Wraps the view core's lighting and background-colour calls. Colours arrive and leave as boxed
 * System.Drawing.Color values, and the engine works with Vec4 components in the range 0..1. toVec4
 * and toByte convert between the two forms, and StateController also uses toVec4.
 */
using System;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    public class EffectSetting : IDisposable
    {
        protected unsafe IOSGViewCore* m_osgFuncCore;
        public unsafe EffectSetting(IOSGViewCore* core) {
            m_osgFuncCore = core;
        }

        /// <summary>
        /// A System.Drawing.Color, boxed, as the engine's 0..1 colour.
        /// </summary>
        internal static Vec4 toVec4(ValueType color) {
            // Unboxing needs a boxed System.Drawing.Color. Any other value type makes this line
            // throw InvalidCastException.
            var c = (System.Drawing.Color)color;
            return new Vec4(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
        }

        static int toByte(float value) {
            // Math.Round uses banker's rounding, so 0.5 gives 127.5 and rounds to 128. A component
            // outside 0..1 produces a number outside 0..255, and FromArgb rejects it with
            // ArgumentException.
            return (int)Math.Round(value * 255);
        }

        public unsafe void turnOnLight() {
            m_osgFuncCore->turnOnLight();
        }

        public unsafe void turnOffLight() {
            m_osgFuncCore->turnOffLight();
        }

        public unsafe void setBackgroundColor(ValueType color) {
            m_osgFuncCore->setBackgroundColor(toVec4(color));
        }

        public unsafe ValueType getBackgroundColor() {
            Vec4 c = m_osgFuncCore->getBackgroundColor();
            // FromArgb takes alpha first. Round trip: R=128 is sent as 128/255≈0.502, and
            // 0.502·255 rounds back to 128.
            return System.Drawing.Color.FromArgb(toByte(c.a), toByte(c.r), toByte(c.g), toByte(c.b));
        }

        public unsafe void revertBackgroundColor() {
            m_osgFuncCore->revertBackgroundColor();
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
