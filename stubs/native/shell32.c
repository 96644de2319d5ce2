/* Stand-in for shell32.dll: setting the process's application user model id succeeds. */
#include <stdint.h>
#include <string.h>
#include <stdio.h>

int SetCurrentProcessExplicitAppUserModelID(const uint16_t *id)
{
    return 0; /* S_OK */
}

/* SHGetKnownFolderPath: the Downloads folder is ~/Downloads when it exists; other folders are
   unknown here (E_FAIL). The path is returned in UTF-16, allocated for the caller to free. */
#include <stdlib.h>
#include <sys/stat.h>

static const unsigned char downloads_id[16] = { 0x90, 0xe2, 0x4d, 0x37, 0x3f, 0x12, 0x65, 0x45,
                                                 0x91, 0x64, 0x39, 0xc4, 0x92, 0x5e, 0x46, 0x7b };

int SHGetKnownFolderPath(const unsigned char *id, uint32_t flags, intptr_t token, uint16_t **path)
{
    const char *home = getenv("HOME");
    char folder[4096];
    struct stat st;
    *path = NULL;
    if (!home || memcmp(id, downloads_id, 16) != 0)
        return (int)0x80004005;
    snprintf(folder, sizeof folder, "%s/Downloads", home);
    if (stat(folder, &st) != 0 || !S_ISDIR(st.st_mode))
        return (int)0x80004005;
    size_t n = strlen(folder);
    *path = malloc((n + 1) * sizeof(uint16_t));
    for (size_t i = 0; i <= n; i++)
        (*path)[i] = (unsigned char)folder[i];
    return 0;
}
