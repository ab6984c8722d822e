using System;
using System.Diagnostics;
using System.Globalization;

namespace LANDETRO.Common
{
    /// <summary>
    /// Provides a simple logger interface that works with the <see cref="LogManager"/> class.
    /// </summary>
    public class LoggerBase
    {
        #region Fields
        /// <summary>
        /// Passed as the trace category on every entry this logger writes.
        /// </summary>
        protected readonly string category;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object to the specified category.
        /// </summary>
        /// <param name="category">The category for this logger</param>
        public LoggerBase(string category)
        {
            this.category = category;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public virtual void Info(string format, params object[] args)
        {
            // Formats once here, then passes the result through "{0}" so braces in the formatted
            // text are not parsed a second time.
            LogManager.Info(category, "{0}", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public virtual void Warning(string format, params object[] args)
        {
            // The "Warning: " prefix is added by LogManager.Warning, not here.
            LogManager.Warning(category, "{0}", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public virtual void Error(string format, params object[] args)
        {
            LogManager.Error(category, "{0}", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Produces a new logger entry for a certain <see cref="Exception"/>.
        /// </summary>
        /// <param name="ex">The exception to be logged.</param>
        public virtual void Error(Exception ex)
        {
            // Same output as LogManager.Error with no description: the full exception, including
            // its stack trace.
            LogManager.Error(category, ex);
        }

        /// <summary>
        /// Produces a new logger entry for a certain <see cref="Exception"/>.
        /// </summary>
        /// <param name="description">Friendly description text for this error logging call.</param>
        /// <param name="ex">The exception to be logged.</param>
        public virtual void Error(string description, Exception ex)
        {
            LogManager.Error(category, description, ex);
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public virtual void Fatal(string format, params object[] args)
        {
            // Same double formatting as Info, so braces in the arguments survive.
            LogManager.Fatal(category, "{0}", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        [Conditional("DEBUG")]
        public virtual void Debug(string format, params object[] args)
        {
            LogManager.Debug(category, "{0}", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Produces a new logger entry.
        /// </summary>
        /// <param name="format">A formatting string.</param>
        /// <param name="args">Any arguments for the formatting string.</param>
        public virtual void Verbose(string format, params object[] args)
        {
            // Formatting runs even when verbose output is off, because the switch is checked only
            // inside LogManager.Verbose.
            LogManager.Verbose(category, "{0}", string.Format(CultureInfo.InvariantCulture, format, args));
        }
        #endregion
    }
}
