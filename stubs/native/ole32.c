/* Stand-in for ole32.dll's CoCreateInstance on this machine: Mono calls it to create the add-in's COM-typed
   Outlook objects. Each call hands out a fresh object whose vtable holds QueryInterface, AddRef and Release. */
#include <stdlib.h>
#include <stdint.h>

typedef struct Unknown Unknown;
typedef struct {
    int32_t (*QueryInterface)(Unknown *self, const void *iid, void **out);
    uint32_t (*AddRef)(Unknown *self);
    uint32_t (*Release)(Unknown *self);
} UnknownVtbl;
struct Unknown { const UnknownVtbl *vtbl; uint32_t refs; };

static int32_t query_interface(Unknown *self, const void *iid, void **out) { self->refs++; *out = self; return 0; }
static uint32_t add_ref(Unknown *self) { return ++self->refs; }
static uint32_t release(Unknown *self) { uint32_t n = --self->refs; if (n == 0) free(self); return n; }
static const UnknownVtbl vtbl = { query_interface, add_ref, release };

int32_t CoCreateInstance(const void *clsid, void *outer, uint32_t context, const void *iid, void **out)
{
    Unknown *obj = malloc(sizeof *obj);
    if (!obj) return (int32_t)0x8007000E; /* E_OUTOFMEMORY */
    obj->vtbl = &vtbl;
    obj->refs = 1;
    *out = obj;
    return 0;
}
