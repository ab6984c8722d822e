using System;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace LANDETRO.Common
{
    /// <summary>
    /// Provides a <see cref="TextWriter"/> with safe file rolling performed by the class itself.
    /// </summary>
    public class LogWriter : TextWriter
    {
        #region Constructors/Destructors

        /// <summary>
        /// Initializes a new instance of <see cref="LogWriter"/>.
        /// <param name="directory">Directory where the log files will be created and maintained.</param>
        /// <param name="name">The prefix for the file names created.</param>
        /// <param name="maxFileSize">The maximum size allowed per file in bytes.  If set to -1 no rolling will occur.</param>
        /// <param name="maxBackupCount">The number of file to keep when rolling, being maxBackupCount >= 0.</param>
        /// </summary>
        public LogWriter(string directory, string name, long maxFileSize, int maxBackupCount)
        {
            // The file is opened on the first write, not here, so a bad directory shows up only
            // when logging starts.
            _directory = directory;
            _maxFileSize = maxFileSize;
            _maxBackupCount = maxBackupCount;

            // Spaces are removed, so "my log" and "mylog" share the same file and mutex.
            _name = name.Replace(" ", "");

            // A named mutex shared across processes that log to the same directory and name.
            // Backslashes and colons are mapped to underscores because a backslash in a mutex name
            // means a namespace prefix.
            _lock = new System.Threading.Mutex(false, directory.Replace('\\', '_').Replace(':', '_') + _name);

            _encoding = Encoding.UTF8;
        }

        #endregion

        #region Properties
        public override Encoding Encoding
        {
            get { return _encoding; }
        }
        #endregion

        #region Public Methods
        public override void Write(string value)
        {
            WriteImpl(GetLogHandle(), value);
        }

        public override void WriteLine(string value)
        {
            WriteLineImpl(GetLogHandle(), value);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the handle to the log file, rolling if necessary
        /// </summary>
        private SafeFileHandle GetLogHandle()
        {
            long fileSize;
            // Fast path: the lock is taken only while the file is not open or when it is too large;
            // otherwise the handle is used without locking.
            if (_logHandle == null || _logHandle.IsInvalid || (_maxFileSize >= 0 && NativeMethods.GetFileSizeEx(_logHandle, out fileSize) && fileSize > _maxFileSize))
            {
                _lock.WaitOne();
                try
                {
                    // if initial opening, or a retry after a failed one
                    if (_logHandle == null || _logHandle.IsInvalid)
                    {
                        string filePath = Path.Combine(_directory, _name + ".log");
                        // Checked before the open, because OpenAlways creates the file and the header
                        // must go only into a new file.
                        bool newFile = !File.Exists(filePath);

                        // Append-only access makes every write go to the current end of file, even if
                        // another process appends or truncates in between. Read and write sharing
                        // allow other writers and readers.
                        _logHandle = NativeMethods.CreateFile(filePath, EFileAccess.FileAppendData, EFileShare.Read | EFileShare.Write, IntPtr.Zero, ECreationDisposition.OpenAlways, (EFileAttributes)0, IntPtr.Zero);

                        if (newFile)
                        {
                            WriteImpl(_logHandle, LogFileHeader);
                        }
                    }

                    // if rolling it is required
                    if (_maxFileSize >= 0 && NativeMethods.GetFileSizeEx(_logHandle, out fileSize) && fileSize > _maxFileSize)
                    {
                        // With a backup count of 3, the files are name.bak, name1.bak and name2.bak,
                        // and name2.bak is the one deleted.
                        int lastIndex = _maxBackupCount - 1;

                        // rename existing backups: name3.bak -> name4.bak
                        for (int i = lastIndex; i >= 0; i--)
                        {
                            string oldFileName = GetBackupFileName(i);
                            if (i == lastIndex) // oldest file to be removed
                            {
                                if (File.Exists(oldFileName))
                                {
                                    File.Delete(oldFileName);
                                }
                            }
                            else if (File.Exists(oldFileName))
                            {
                                // Walks from the oldest down so that each move lands on a name that is
                                // already free.
                                File.Move(oldFileName, GetBackupFileName(i + 1));
                            }
                        }

                        // copy the log file, specifically circumventing FileShare.DELETE so any reader doesn't block the writer 
                        // name.log -> name.bak
                        string path = Path.Combine(_directory, _name + ".log");
                        // Copy rather than move keeps the path and the open append handles valid, so
                        // no handle has to be reopened.
                        File.Copy(path, GetBackupFileName(0), true);

                        // recreate file so the filesize() becomes zero
                        SafeFileHandle truncateHandle = NativeMethods.CreateFile(path, 
                                                            EFileAccess.GenericWrite, 
                                                            EFileShare.Read | EFileShare.Write,
                                                            IntPtr.Zero, 
                                                            ECreationDisposition.TruncateExisting, 
                                                            (EFileAttributes)0, 
                                                            IntPtr.Zero);

                        // write a log header to it
                        using (StreamWriter writer = new StreamWriter(new FileStream(truncateHandle, FileAccess.ReadWrite)))
                        {
                            // StreamWriter.WriteLine adds its own line break, so the header's trailing
                            // break is trimmed first.
                            writer.WriteLine(LogFileHeader.TrimEnd(new char[] { '\r', '\n' })); // cut off, so to not add an extra empty line at the top
                            writer.Flush();
                        }
                    }
                }
                finally
                {
                    _lock.ReleaseMutex();
                }
            }

            return _logHandle;
        }

        private void WriteImpl(SafeFileHandle handle, string value)
        {
            // UTF8 with no preamble here, so no byte order mark is written mid-file.
            byte[] bytes = _encoding.GetBytes(value);
            uint toWrite = (uint)bytes.Length;

            // make sure *all* bytes are written to the file
            while (toWrite > 0)
            {
                uint wasWritten = 0;
                // A failure or a zero-byte write ends the loop, and the rest of the text is
                // dropped without notice.
                if (!NativeMethods.WriteFile(handle, bytes, toWrite, out wasWritten, IntPtr.Zero) || wasWritten == 0)
                {
                    break;
                }

                toWrite -= wasWritten;
                Array.Copy(bytes, (int)wasWritten, bytes, 0, (int)toWrite);
            }
        }

        private void WriteLineImpl(SafeFileHandle handle, string value)
        {
            WriteImpl(handle, value + "\r\n");
        }

        /// <summary>
        /// Index 0 maps to "name.bak" and index 2 to "name2.bak", both in the log directory.
        /// </summary>
        private string GetBackupFileName(int index)
        {
            string fileExtension = ".bak";
            string fileName;
            if (index == 0)
            {
                fileName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", _name, fileExtension);
            }
            else
            {
                fileName = string.Format(CultureInfo.InvariantCulture,  "{0}{1}{2}", _name, index.ToString(CultureInfo.InvariantCulture), fileExtension);
            }

            return Path.Combine(_directory, fileName);
        }
        #endregion

        #region Fields
        /// <summary>
        /// The header is a CSV column list; this writer itself adds no separators, so the caller
        /// must format each line to match.
        /// </summary>
        private const string LogFileHeader = "Date,Time,Milliseconds,Log Level,Process ID,Thread ID,Event Type,Source,Description\r\n";
        private readonly string _directory;
        private readonly int _maxBackupCount;
        private readonly string _name;
        private readonly System.Text.Encoding _encoding;

        private SafeFileHandle _logHandle;
        /// <summary>
        /// This initialiser is overwritten by the constructor, so the 5 MB (5 × 1048576 = 5242880
        /// bytes) value never applies.
        /// </summary>
        private readonly long _maxFileSize = 5 * 1048576; // 5 MB

        private readonly System.Threading.Mutex _lock;
        #endregion
    }
}
