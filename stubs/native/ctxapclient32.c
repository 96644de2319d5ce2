/* Stand-in for the app-protection client DLL (export #13, EPDisableScreenshots, mapped by name in
   App.config). No screen-capture blocking exists on this host; the request is recorded in the
   file named by OBROTRO_APPPROTECTION_FILE, or on stderr, and reported as done. */
#include <stdio.h>
#include <stdlib.h>

int EPDisableScreenshots(int disableScreenshots, int disableSnapshots)
{
    const char *path = getenv("OBROTRO_APPPROTECTION_FILE");
    FILE *out = path ? fopen(path, "a") : stderr;
    if (!out)
        return 0;
    fprintf(out, "app protection: screenshots %s, snapshots %s\n",
            disableScreenshots ? "blocked" : "allowed", disableSnapshots ? "blocked" : "allowed");
    if (out != stderr)
        fclose(out);
    return 1;
}
