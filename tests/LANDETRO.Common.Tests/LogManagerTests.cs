/*
 * Checks, through captured Trace output, how the static LogManager methods and the loggers from
 * GetLogger format entries: the category comes first, every level but Info adds a label, numbers
 * use the invariant culture, and braces in messages or arguments pass through unchanged. Each test
 * records only the lines written inside its TraceCapture using block. Tests that change
 * process-wide state restore it in finally.
 */
using System;
using System.Globalization;
using Xunit;

namespace LANDETRO.Common.Tests
{
    public class LogManagerTests
    {
        /// <summary>
        /// Exposes the category that LoggerBase got from its constructor, so the factory test can
        /// check which category GetLogger passed on.
        /// </summary>
        private sealed class NamedLogger : LoggerBase
        {
            public NamedLogger(string category) : base(category)
            {
            }

            public string Category
            {
                get { return category; }
            }
        }

        [Fact]
        public void StaticEntriesCarryTheirLevelAndCategoryInTheInvariantCulture()
        {
            // The culture is a copy of the invariant culture with a comma decimal separator, so
            // 1.5 formatted with the current culture would read "1,5". The expected "1.5"
            // therefore shows invariant formatting. The finally block puts the saved culture back
            // for later tests.
            CultureInfo saved = CultureInfo.CurrentCulture;
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            try
            {
                using (var trace = new TraceCapture())
                {
                    LogManager.Info("App", "{0} items", 1.5);
                    LogManager.Warning("App", "{0}", 2.5);
                    LogManager.Error("App", "{0}", 3.5);
                    LogManager.Fatal("App", "{0}", 4.5);

                    // Info entries have no level label, while Warning, Error and Fatal insert
                    // "Level: " after the category.
                    Assert.Equal(new[] { "App: 1.5 items", "App: Warning: 2.5", "App: Error: 3.5", "App: Fatal: 4.5" }, trace.Lines);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void ExceptionEntriesKeepTheBracesOfTheMessage()
        {
            // "{x}" is not a valid format item, so String.Format would throw on this message. The
            // expected lines show that the exception text is written verbatim.
            var ex = new InvalidOperationException("bad {0} {x}");
            using (var trace = new TraceCapture())
            {
                LogManager.Error("App", ex);
                // The extra text sits between the level label and the exception, separated by one
                // space.
                LogManager.Error("App", "While saving", ex);

                Assert.Equal(new[]
                {
                    "App: Error: System.InvalidOperationException: bad {0} {x}",
                    "App: Error: While saving System.InvalidOperationException: bad {0} {x}"
                }, trace.Lines);
            }
        }

        [Fact]
        public void DebugEntriesAreWrittenInADebugBuild()
        {
            using (var trace = new TraceCapture())
            {
                LogManager.Debug("App", "{0}", 1);
                // "{e}" is an argument, not part of the format, so it is inserted once and not
                // parsed again.
                LogManager.GetLogger("Ui").Debug("{0}", "{e}");

                Assert.Equal(new[] { "App: Debug: 1", "Ui: Debug: {e}" }, trace.Lines);
            }
        }

        [Fact]
        public void VerboseEntriesAreDroppedWhileTheGlobalSwitchIsOff()
        {
            using (var trace = new TraceCapture())
            {
                LogManager.Verbose("App", "{0}", 1);
                LogManager.GetLogger("App").Verbose("{0}", 2);

                // Both the static path and the logger path drop Verbose entries while IsVerbose is
                // false. The test relies on the switch being off.
                Assert.False(LogManager.IsVerbose);
                Assert.Empty(trace.Lines);
            }
        }

        [Fact]
        public void GetLoggerUsesTheFactoryThatIsSetAndNullRestoresTheDefault()
        {
            // With no factory set, GetLogger returns a plain LoggerBase.
            Assert.IsType<LoggerBase>(LogManager.GetLogger("App"));
            try
            {
                LogManager.LoggerFactory = category => new NamedLogger(category);
                // The factory receives the category given to GetLogger, so the returned logger
                // carries "Db".
                Assert.Equal("Db", Assert.IsType<NamedLogger>(LogManager.GetLogger("Db")).Category);
            }
            finally
            {
                LogManager.LoggerFactory = null;
            }
            Assert.IsType<LoggerBase>(LogManager.GetLogger("App"));
        }

        [Fact]
        public void LoggerWritesEachLevelUnderItsCategoryAndKeepsBracesInArguments()
        {
            LoggerBase logger = LogManager.GetLogger("Ui");
            var ex = new InvalidOperationException("bad");
            using (var trace = new TraceCapture())
            {
                // Each argument containing braces is substituted literally, at every level.
                logger.Info("{0}", "{a}");
                logger.Warning("{0}", "{b}");
                logger.Error("{0}", "{c}");
                logger.Error(ex);
                logger.Error("While saving", ex);
                logger.Fatal("{0}", "{d}");

                Assert.Equal(new[]
                {
                    "Ui: {a}",
                    "Ui: Warning: {b}",
                    "Ui: Error: {c}",
                    "Ui: Error: System.InvalidOperationException: bad",
                    "Ui: Error: While saving System.InvalidOperationException: bad",
                    "Ui: Fatal: {d}"
                }, trace.Lines);
            }
        }
    }
}
