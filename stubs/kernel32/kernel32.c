/*
 * Stand-in for the three kernel32.dll calls that LANDETRO.Common's NativeMethods imports, for running
 * LogWriter on Linux. Not Windows' kernel32: a file descriptor serves as the handle, -1 as a failed
 * open, and BOOL results are 4-byte ints. Share modes, security attributes, file attributes and
 * templates have no POSIX counterpart and are ignored. Build: gcc -shared -fPIC -o kernel32.dll.so kernel32.c
 */
#include <fcntl.h>
#include <stdint.h>
#include <sys/stat.h>
#include <unistd.h>

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define GENERIC_ALL 0x10000000u
#define FILE_READ_DATA 0x0001u
#define FILE_WRITE_DATA 0x0002u
#define FILE_APPEND_DATA 0x0004u

enum { CREATE_NEW = 1, CREATE_ALWAYS, OPEN_EXISTING, OPEN_ALWAYS, TRUNCATE_EXISTING };

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security,
                    uint32_t disposition, uint32_t attributes, void *template_file)
{
    int reads = (access & (GENERIC_READ | GENERIC_ALL | FILE_READ_DATA)) != 0;
    int writes_in_place = (access & (GENERIC_WRITE | GENERIC_ALL | FILE_WRITE_DATA)) != 0;
    int appends = !writes_in_place && (access & FILE_APPEND_DATA) != 0;
    int flags = (writes_in_place || appends) ? (reads ? O_RDWR : O_WRONLY) : O_RDONLY;

    if (appends)
        flags |= O_APPEND;
    switch (disposition) {
    case CREATE_NEW: flags |= O_CREAT | O_EXCL; break;
    case CREATE_ALWAYS: flags |= O_CREAT | O_TRUNC; break;
    case OPEN_EXISTING: break;
    case OPEN_ALWAYS: flags |= O_CREAT; break;
    case TRUNCATE_EXISTING: flags |= O_TRUNC; break;
    default: return -1;
    }
    return open(name, flags | O_CLOEXEC, 0666);
}

int WriteFile(intptr_t file, const void *buffer, uint32_t count, uint32_t *written, void *overlapped)
{
    ssize_t n = write((int)file, buffer, count);

    *written = n < 0 ? 0 : (uint32_t)n;
    return n >= 0;
}

int GetFileSizeEx(intptr_t file, int64_t *size)
{
    struct stat st;

    if (fstat((int)file, &st) != 0)
        return 0;
    *size = st.st_size;
    return 1;
}
