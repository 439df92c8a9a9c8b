/*
 * Stand-in for Windows' shell32.dll, which Mono does not have (see README). Mono finds it as
 * libshell32.so beside the calling assembly. Only SHGetSpecialFolderPath for CSIDL_APPDATA:
 * it writes this machine's per-user application data folder as .NET finds it on Linux,
 * XDG_CONFIG_HOME when it is an absolute path, else HOME followed by /.config, and answers
 * FALSE for any other folder.
 */
#include <stdio.h>
#include <stdlib.h>

#define CSIDL_APPDATA 0x1A
#define MAX_PATH 260

int SHGetSpecialFolderPath(void *hwndOwner, char *lpszPath, int nFolder, int fCreate)
{
    const char *config = getenv("XDG_CONFIG_HOME");
    const char *home = getenv("HOME");
    int n;

    if (nFolder != CSIDL_APPDATA)
        return 0;
    if (config != NULL && config[0] == '/')
        n = snprintf(lpszPath, MAX_PATH, "%s", config);
    else if (home != NULL)
        n = snprintf(lpszPath, MAX_PATH, "%s/.config", home);
    else
        return 0;
    return n > 0 && n < MAX_PATH;
}
