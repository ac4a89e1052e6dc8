// Stand-in for what 002_SYNEVAN takes from its C++/CLI module: the native language setting
// (Module1.tt sets it, Module1.tu reads it) and the runtime's ModuleLoadException.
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

        public static void tt(LanguageType language)
        {
            s_language = language;
        }

        public static LanguageType tu()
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
