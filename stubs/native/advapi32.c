/* Stand-in for advapi32.dll: this host has no Windows access tokens, so token queries fail. */
#include <stdint.h>

int GetTokenInformation(intptr_t token, int infoClass, void *info, int length, int *returned)
{
    if (returned)
        *returned = 0;
    return 0;
}
