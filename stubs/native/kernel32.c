/* Stand-in for kernel32.dll: the file-mapping calls. A mapping handle is taken as a file
   descriptor of this process and mapped read-only with mmap. */
#include <stdint.h>
#include <stddef.h>
#include <sys/mman.h>
#include <sys/stat.h>

#define MAX_VIEWS 64

static struct { void *base; size_t length; } views[MAX_VIEWS];

void *MapViewOfFile(intptr_t handle, uint32_t access, uint32_t offsetHigh, uint32_t offsetLow, size_t length)
{
    off_t offset = ((off_t)offsetHigh << 32) | offsetLow;
    struct stat st;
    if (fstat((int)handle, &st) != 0)
        return NULL;
    if (length == 0) /* 0 maps through to the end */
        length = st.st_size > offset ? (size_t)(st.st_size - offset) : 0;
    /* As on Windows, a view larger than what the mapping holds is refused. */
    if (length == 0 || offset > st.st_size || length > (size_t)(st.st_size - offset))
        return NULL;
    void *base = mmap(NULL, length, PROT_READ, MAP_SHARED, (int)handle, offset);
    if (base == MAP_FAILED)
        return NULL;
    for (int i = 0; i < MAX_VIEWS; i++)
        if (views[i].base == NULL) {
            views[i].base = base;
            views[i].length = length;
            break;
        }
    return base;
}

int UnmapViewOfFile(void *base)
{
    for (int i = 0; i < MAX_VIEWS; i++)
        if (views[i].base == base) {
            munmap(base, views[i].length);
            views[i].base = NULL;
            return 1;
        }
    return 0;
}
