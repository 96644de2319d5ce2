/* Stand-in for shell32.dll: the process's application user model id, kept for the process. */
#include <stdint.h>
#include <string.h>

static uint16_t app_id[256];

int SetCurrentProcessExplicitAppUserModelID(const uint16_t *id)
{
    size_t n = 0;
    while (id && id[n] && n < 255) {
        app_id[n] = id[n];
        n++;
    }
    app_id[n] = 0;
    return 0; /* S_OK */
}
