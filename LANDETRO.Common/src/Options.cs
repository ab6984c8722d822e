/*
 * Mirrors the Win32 access, share, creation and attribute constants as typed enums so the
 * CreateFile declaration can take them directly. LogWriter opens its log with FileAppendData, Read
 * and Write sharing and OpenAlways, and truncates it with GenericWrite and TruncateExisting.
 */
using System;

namespace LANDETRO.Common
{
    /// <summary>
    /// Several names share one bit because the system reads it by object type, e.g. 0x0004 means
    /// append data on a file but add subdirectory on a directory.
    /// </summary>
    [Flags]
    public enum EFileAccess : uint
    {
        //
        // Standard Section
        //

        AccessSystemSecurity = 0x1000000,   // AccessSystemAcl access type
        MaximumAllowed = 0x2000000,     // MaximumAllowed access type

        Delete = 0x10000,
        ReadControl = 0x20000,
        WriteDAC = 0x40000,
        WriteOwner = 0x80000,
        Synchronize = 0x100000,

        StandardRightsRequired = 0xF0000,
        StandardRightsRead = ReadControl,
        StandardRightsWrite = ReadControl,
        StandardRightsExecute = ReadControl,
        StandardRightsAll = 0x1F0000,
        SpecificRightsAll = 0xFFFF,


        //
        // File Access Rights
        //

        FileReadData = 0x0001,      // file & pipe
        FileListDirectory = 0x0001,     // directory

        FileWriteData = 0x0002,     // file & pipe
        FileAddFile = 0x0002,       // directory

        /// <summary>
        /// With only this right, as on LogWriter's main handle, each write lands at the current end
        /// of file, so separate processes can append without seeking.
        /// </summary>
        FileAppendData = 0x0004,    // file
        FileAddSubdirectory = 0x0004,       // directory
        FileCreatePipeInstance = 0x0004,    // named pipe


        FileReadEA = 0x0008,            // file & directory

        FileWriteEA = 0x0010,           // file & directory

        FileExecute = 0x0020,   // file
        FileTraverse = 0x0020,  // directory

        FileDeleteChild = 0x0040,   // directory

        FileReadAttributes = 0x0080,    // all

        FileWriteAttributes = 0x0100,   // all


        /// <summary>
        /// Generic rights sit in the top four bits and are mapped to object-specific rights when
        /// the handle is opened.
        /// </summary>
        GenericRead = 0x80000000,
        GenericWrite = 0x40000000,
        GenericExecute = 0x20000000,
        GenericAll = 0x10000000,

        /// <summary>
        /// Composite masks are ORs of the values above, e.g. 0xF0000 | 0x100000 | 0x1FF gives
        /// 0x1F01FF.
        /// </summary>
        FileAllAccess = StandardRightsRequired | Synchronize | 0x1FF,
        FileGenericRead = StandardRightsRead | FileReadData | FileReadAttributes | FileReadEA | Synchronize,
        FileGenericWrite = StandardRightsWrite | FileWriteData | FileWriteAttributes | FileWriteEA | FileAppendData | Synchronize,
        FileGenericExecute = StandardRightsExecute | FileReadAttributes | FileExecute | Synchronize
    }

    /// <summary>
    /// LogWriter passes Read | Write, which is 3, leaving Delete out.
    /// </summary>
    [Flags]
    public enum EFileShare : uint
    {
        None = 0x00000000,
        Read = 0x00000001,
        Write = 0x00000002,
        Delete = 0x00000004
    }

    /// <summary>
    /// Not a flag set, so exactly one value is passed: TruncateExisting fails when the file is
    /// absent, while OpenAlways creates it.
    /// </summary>
    public enum ECreationDisposition : uint
    {
        New = 0x00000001,
        CreateAlways = 0x00000002,
        OpenExisting = 0x00000003,
        OpenAlways = 0x00000004,
        TruncateExisting = 0x00000005
    }

    /// <summary>
    /// LogWriter passes 0 here, requesting no attributes or flags.
    /// </summary>
    [Flags]
    public enum EFileAttributes : uint
    {
        ReadOnly = 0x00000001,
        Hidden = 0x00000002,
        System = 0x00000004,
        Directory = 0x00000010,
        Archive = 0x00000020,
        Device = 0x00000040,
        Normal = 0x00000080,
        Temporary = 0x00000100,
        SparseFile = 0x00000200,
        ReparsePoint = 0x00000400,
        Compressed = 0x00000800,
        Offline = 0x00001000,
        NotContentIndexed = 0x00002000,
        Encrypted = 0x00004000,
        WriteThrough = 0x80000000,
        Overlapped = 0x40000000,
        NoBuffering = 0x20000000,
        RandomAccess = 0x10000000,
        SequentialScan = 0x08000000,
        DeleteOnClose = 0x04000000,
        BackupSemantics = 0x02000000,
        PosixSemantics = 0x01000000,
        OpenReparsePoint = 0x00200000,
        OpenNoRecall = 0x00100000,
        FirstPipeInstance = 0x00080000
    }
}
