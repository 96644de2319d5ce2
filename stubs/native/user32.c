/* Stand-in for user32.dll: the window calls the program makes. This host has one 96-DPI screen
   without a digitizer, and window placement and layering are left to Mono's own window system. */
#include <stdint.h>

uint32_t GetDpiForWindow(intptr_t hwnd)
{
    return 96;
}

int GetSystemMetrics(uint32_t index)
{
    return 0; /* the one metric asked for, SM_DIGITIZER: no touch input here */
}

int SetWindowPos(intptr_t hwnd, intptr_t after, int x, int y, int cx, int cy, uint32_t flags)
{
    return 1;
}

int SetLayeredWindowAttributes(intptr_t hwnd, uint32_t key, uint8_t alpha, uint32_t flags)
{
    return 1;
}

intptr_t GetWindow(intptr_t hwnd, uint32_t cmd)
{
    return 0; /* no window order is known here */
}

int SetForegroundWindow(intptr_t hwnd)
{
    return 1; /* Mono raises its own windows */
}

intptr_t GetWindowDpiAwarenessContext(intptr_t hwnd)
{
    return -3; /* per-monitor aware, as the process asked */
}

int GetAwarenessFromDpiAwarenessContext(intptr_t context)
{
    return context == -3 || context == -4 ? 2 : context == -2 ? 1 : context == -1 ? 0 : -1;
}
