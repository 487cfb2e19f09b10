/*
 * Stand-in for user32.dll, built as libuser32.so, which Mono finds on LD_LIBRARY_PATH before its
 * own library. RegisterWindowMessage gives the same id, from 0xC000 to 0xFFFF, for the same
 * string; PostMessage delivers nothing, since no window here takes a broadcast, and returns 0.
 */
int RegisterWindowMessage(const char *message)
{
    unsigned int hash = 5381;
    while (*message)
        hash = hash * 33 + (unsigned char)*message++;
    return 0xC000 + hash % 0x4000;
}

int PostMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    return 0;
}
