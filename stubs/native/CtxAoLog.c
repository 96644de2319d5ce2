/* Stand-in for the vendor's Always On Logging client DLL: CtxAoLogStop tells the log service that
   this process no longer writes to it; here it notes that on stderr. */
#include <stdio.h>

void CtxAoLogStop(void)
{
    fprintf(stderr, "CtxAoLog: process released the event log\n");
}
