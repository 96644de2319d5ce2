/* Stand-in for wtsapi32.dll: this host has no terminal-services session changes to report, so
   registration is accepted and no WM_WTSSESSION_CHANGE ever arrives. */
#include <stdint.h>

int WTSRegisterSessionNotification(intptr_t hwnd, int flags)
{
    return 1;
}

int WTSUnRegisterSessionNotification(intptr_t hwnd)
{
    return 1;
}
