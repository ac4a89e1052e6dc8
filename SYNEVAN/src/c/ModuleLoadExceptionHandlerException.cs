/*
 * Carries a second, nested exception next to the usual inner exception of a ModuleLoadException.
 * ToString prints both in labelled sections. GetObjectData and the protected serialization
 * constructor save and restore the nested exception under the "NestedException" key, so it
 * survives serialization.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Security;

namespace c {
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException {
        private Exception m_nestedException;
        /// <summary>
        /// Placeholders: {0} is the runtime type, {1} the message, {2} the inner exception text and
        /// {3} the nested exception text. A missing part prints as an empty string inside its
        /// markers.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context) {
            // Reads back the value that GetObjectData stored under the same key.
            this.NestedException = (Exception) info.GetValue("NestedException", typeof(Exception));
        }

        public override string ToString() {
            string innerExceptionText;
            if (this.InnerException != null) {
                innerExceptionText = this.InnerException.ToString();
            }
            else {
                innerExceptionText = string.Empty;
            }
            if (this.NestedException != null) {
                // A nested exception, when present, fills the fourth placeholder. When it is null,
                // the next line uses an empty string, so the section markers are always printed.
                return string.Format(formatString, new object[] { base.GetType(), (this.Message != null) ? this.Message : string.Empty, (innerExceptionText != null) ? innerExceptionText : string.Empty, (this.NestedException != null) ? this.NestedException.ToString() : string.Empty });
            }
            return string.Format(formatString, new object[] { base.GetType(), (this.Message != null) ? this.Message : string.Empty, (innerExceptionText != null) ? innerExceptionText : string.Empty, string.Empty });
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException) {
            this.NestedException = nestedException;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", this.NestedException, typeof(Exception));
        }

        public Exception NestedException {
            get {
                return this.m_nestedException;
            }
            set {
                this.m_nestedException = value;
            }
        }
    }
}
