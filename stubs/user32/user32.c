/* Stand-in for the Windows user32.dll functions the program imports (Mono has no user32):
   each call prints one line naming the call and its arguments to stderr and succeeds. */
#include <stdio.h>

typedef struct
{
    unsigned int cbSize;
    void *hwnd;
    unsigned int dwFlags;
    unsigned int uCount;
    unsigned int dwTimeout;
} FLASHWINFO;

int RegisterHotKey(void *hwnd, int id, unsigned int mods, unsigned int vk)
{
    fprintf(stderr, "RegisterHotKey hwnd=%p id=%d mods=%u vk=%u\n", hwnd, id, mods, vk);
    fflush(stderr);
    return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
    fprintf(stderr, "UnregisterHotKey hwnd=%p id=%d\n", hwnd, id);
    fflush(stderr);
    return 1;
}

void SwitchToThisWindow(void *hwnd, int altTab)
{
    fprintf(stderr, "SwitchToThisWindow hwnd=%p altTab=%d\n", hwnd, altTab);
    fflush(stderr);
}

int FlashWindowEx(FLASHWINFO *fi)
{
    fprintf(stderr, "FlashWindowEx cbSize=%u hwnd=%p flags=%u count=%u timeout=%u\n",
            fi->cbSize, fi->hwnd, fi->dwFlags, fi->uCount, fi->dwTimeout);
    fflush(stderr);
    return 1;
}
