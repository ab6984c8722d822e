using System;

namespace LANDETRO.Common
{
    /// <summary>
    /// Specifies the logger object used by the <see cref="LogManager"/> for tracing activities of a module.
    /// </summary>
    internal sealed class LoggerAttribute : Attribute
    {
        /// <summary>
        /// Only the first LoggerAttribute found on the executing assembly is used; the type needs a
        /// public constructor taking a single string category.
        /// </summary>
        public Type Logger { get; set; }
        public LoggerAttribute(Type logger)
        {
            Logger = logger;
        }
    }
}
