// Stand-in for what SYNEVAN takes from its C++/CLI module: the native language setting
// (Module1.setLanguageType sets it, Module1.getLanguageType reads it) and the runtime's
// ModuleLoadException.
using System;
using System.Runtime.Serialization;

namespace c
{
    public enum LanguageType
    {
        Chinese,
        English
    }

    public static class Module1
    {
        static LanguageType s_language = LanguageType.Chinese;

        public static void setLanguageType(LanguageType language)
        {
            s_language = language;
        }

        public static LanguageType getLanguageType()
        {
            return s_language;
        }
    }

    [Serializable]
    public class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
