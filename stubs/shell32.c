/* Stand-in for Windows' shell32.dll, which this machine lacks: only SHFileOperation, the one
 * function Brarobex.Shell32 calls. FO_DELETE of each name in pFrom moves the file into the
 * user's trash folder ($XDG_DATA_HOME/Trash/files, else ~/.local/share/Trash/files) with
 * FOF_ALLOWUNDO, and deletes it without. Returns 0 when done, non-zero when not.
 * Built as libshell32.so, the name Mono probes for DllImport("shell32.dll"). */
#include <errno.h>
#include <libgen.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define FO_DELETE 0x0003
#define FOF_ALLOWUNDO 0x0040

struct SHFILEOPSTRUCT {
    void *hwnd;
    unsigned int wFunc;
    const char *pFrom;
    const char *pTo;
    unsigned short fFlags;
    int fAnyOperationsAborted;
    void *hNameMappings;
    const char *lpszProgressTitle;
};

static int trash(const char *path)
{
    char dir[4096], to[4096], name[4096];
    const char *data = getenv("XDG_DATA_HOME");
    if (data && *data)
        snprintf(dir, sizeof dir, "%s/Trash", data);
    else
        snprintf(dir, sizeof dir, "%s/.local/share/Trash", getenv("HOME"));
    mkdir(dir, 0700);
    strncat(dir, "/files", sizeof dir - strlen(dir) - 1);
    mkdir(dir, 0700);
    snprintf(name, sizeof name, "%s", path);
    snprintf(to, sizeof to, "%s/%s", dir, basename(name));
    return rename(path, to) == 0 ? 0 : errno;
}

int SHFileOperation(struct SHFILEOPSTRUCT *op)
{
    const char *p;
    if (op->wFunc != FO_DELETE || op->pFrom == NULL)
        return EINVAL;
    for (p = op->pFrom; *p; p += strlen(p) + 1) {
        int result = (op->fFlags & FOF_ALLOWUNDO) ? trash(p) : (remove(p) == 0 ? 0 : errno);
        if (result != 0)
            return result;
    }
    return 0;
}
