/* Stand-in for the two user32.dll calls the add-in makes: LoadCursor hands out a handle, SetCursor makes it the
   current cursor and returns the one it replaces. */
#include <stdint.h>

static intptr_t current = 1;

intptr_t LoadCursor(intptr_t instance, intptr_t name) { return 0x10000 + name; }
intptr_t LoadCursorW(intptr_t instance, intptr_t name) { return LoadCursor(instance, name); }
intptr_t SetCursor(intptr_t cursor) { intptr_t previous = current; current = cursor; return previous; }
