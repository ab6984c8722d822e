using System;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;

namespace LANDETRO.Common
{
    /// <summary>
    /// Provides programmatic access for tracing and debugging the operation of the application
    /// The application code should use this object instead of the <see cref="Trace"/> object in the
    /// <see cref="System.Diagnostics"/> namespace for tracing.
    /// By default, this object uses the <see cref="Trace"/> class under the hood for logging traces.
    /// To switch to a different logging mechanism, do the following things in your main application code:
    ///     1. Create a logger class that inherits from <see cref="LoggerBase"/>.
    ///     2. Put an assembly attribute in your source code file for your main application (or main DLL project)
    ///        to point to this logger class, like this:
    ///        [assembly: Logger(typeof(MyLoggerClass))]
    ///     3. Make sure to deploy your logger class assembly together with your main product code assemblies.
    /// Any logger object created via this class will be an instance of the logger class.
    /// </summary>
    public static class LogManager
    {
        #region Static constructors
        /// <summary>
        /// Runs once per AppDomain. Any failure while reading the attribute falls back to plain
        /// LoggerBase, so tracing never stops the type from initialising.
        /// </summary>
        static LogManager()
        {
            loggerFactory = null;
            try
            {
                // Only this library's own assembly is searched, not the entry assembly, and
                // inherited attributes are ignored.
                object[] attr = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(LoggerAttribute), false);
                if (attr.Length > 0)
                {
                    LoggerAttribute attribute = attr[0] as LoggerAttribute;
                    // If the attributed type does not derive from LoggerBase, the cast yields null
                    // and GetLogger returns null for every category.
                    DefaultLoggerFactory = category => Activator.CreateInstance(attribute.Logger, category) as LoggerBase;
                }
                else
                {
                    DefaultLoggerFactory = category => new LoggerBase(category);
                }

            }
            catch (Exception)
            {
                DefaultLoggerFactory = category => new LoggerBase(category);
            }
        }
        #endregion

        #region Private static properties
        /// <summary>
        /// Null means the switch has not been read yet; the first IsVerbose call caches the result
        /// for the life of the process.
        /// </summary>
        static bool? isVerbose = null;
        static Func<string, LoggerBase> loggerFactory;
        #endregion

        #region Static fields
        /// <summary>
        /// Default logger factory function.
        /// </summary>
        static readonly Func<string, LoggerBase> DefaultLoggerFactory;
        #endregion

        #region Public properties
        /// <summary>
        /// Checks whether this application's log level is verbose.
        /// </summary>
        public static bool IsVerbose
        {
            get
            {
                // Unsynchronised lazy read: two threads may both build the switch, but both store
                // the same value.
                if (isVerbose == null)
                {
                    try
                    {
                        // Reads the "Global" switch from the application configuration; no entry
                        // leaves the switch off, so IsVerbose is false.
                        TraceSwitch ts = new TraceSwitch("Global", "All purpose switch");
                        isVerbose = ts.TraceVerbose;
                    }
                    catch
                    {
                        // A malformed switch value in configuration lands here and turns verbose
                        // output off rather than throwing to the caller.
                        isVerbose = false;
                    }
                }

                return (bool)isVerbose;
            }
        }
        #endregion

        #region Public static methods

        /// <summary>
        /// Creates a new logger for the specified category.
        /// </summary>
        /// <param name="category">The category for the logger</param>
        /// <returns>The newly created logger</returns>
        public static LoggerBase GetLogger(string category)
        {
            // Each call builds a new logger; nothing is cached per category, so callers should
            // hold on to the result.
            return LoggerFactory(category);
        }

        /// <summary>
        /// Gets or sets the current <see cref="LoggerBase"/> factory function.
        /// </summary>
        public static Func<string, LoggerBase> LoggerFactory
        {
            get
            {
                // Setting null restores the attribute-based default chosen by the static
                // constructor.
                return loggerFactory ?? DefaultLoggerFactory;
            }
            set
            {
                loggerFactory = value;
            }
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="category">A category string for this logger entry.</param>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public static void Info(string category, string format, params object[] args)
        {
            // The category goes to the trace listeners as the category argument, not as part of
            // the message text.
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args), category);
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="category">A category string for this logger entry.</param>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public static void Warning(string category, string format, params object[] args)
        {
            Trace.WriteLine("Warning: " + string.Format(CultureInfo.InvariantCulture, format, args), category);
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="category">A category string for this logger entry.</param>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public static void Error(string category, string format, params object[] args)
        {
            Trace.WriteLine("Error: " + string.Format(CultureInfo.InvariantCulture, format, args), category);
        }

        /// <summary>
        /// Produces a new logger entry for a certain <see cref="Exception"/>.
        /// </summary>
        /// <param name="category">A category string for this logger entry.</param>
        /// <param name="ex">The exception to be logged.</param>
        public static void Error(string category, Exception ex)
        {
            // Passes the already formatted text as an argument, so braces inside an exception
            // message are not read as format items.
            LogManager.Error(category, "{0}", string.Format(CultureInfo.InvariantCulture, "{0}", ex));
        }

        /// <summary>
        /// Produces a new logger entry for a certain <see cref="Exception"/>.
        /// </summary>
        /// <param name="category">A category string for this logger entry.</param>
        /// <param name="ex">The exception to be logged.</param>
        /// <param name="description"></param>
        public static void Error(string category, string description, Exception ex)
        {
            // A null description gives an empty string, leaving a leading space before the
            // exception text.
            LogManager.Error(category, "{0}", string.Format(CultureInfo.InvariantCulture, "{0} {1}", description, ex));
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="category">A category string for this logger entry.</param>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public static void Fatal(string category, string format, params object[] args)
        {
            Trace.WriteLine("Fatal: " + string.Format(CultureInfo.InvariantCulture, format, args), category);
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="category">A category string for this logger entry.</param>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        [Conditional("DEBUG")]
        public static void Debug(string category, string format, params object[] args)
        {
            // Calls to this method are removed at compile time unless the calling code defines
            // DEBUG.
            Trace.WriteLine("Debug: " + string.Format(CultureInfo.InvariantCulture, format, args), category);
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="category">A category string for this logger entry.</param>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public static void Verbose(string category, string format, params object[] args)
        {
            // The switch is read only once, so changing the configuration at run time has no
            // effect on this check.
            if (IsVerbose)
            {
                Info(category, format, args);
            }
        }
        #endregion
    }
}
