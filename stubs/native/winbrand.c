/* Stand-in for winbrand.dll: BrandingFormatString replaces %WINDOWS_LONG% with this host's
   operating system name and release (uname). Text is UTF-16, allocated for the caller to free. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <sys/utsname.h>

uint16_t *BrandingFormatString(const uint16_t *format)
{
    static const char token[] = "%WINDOWS_LONG%";
    char in[1024], out[2048], os[512];
    size_t n = 0;
    struct utsname u;
    while (format && format[n] && n < sizeof in - 1) {
        in[n] = (char)format[n];
        n++;
    }
    in[n] = 0;
    if (uname(&u) == 0)
        snprintf(os, sizeof os, "%s %s", u.sysname, u.release);
    else
        strcpy(os, "unknown");
    out[0] = 0;
    for (char *p = in; *p;) {
        if (strncmp(p, token, sizeof token - 1) == 0) {
            strncat(out, os, sizeof out - strlen(out) - 1);
            p += sizeof token - 1;
        } else {
            size_t len = strlen(out);
            if (len < sizeof out - 1) {
                out[len] = *p;
                out[len + 1] = 0;
            }
            p++;
        }
    }
    n = strlen(out);
    uint16_t *result = malloc((n + 1) * sizeof(uint16_t));
    for (size_t i = 0; i <= n; i++)
        result[i] = (unsigned char)out[i];
    return result;
}
