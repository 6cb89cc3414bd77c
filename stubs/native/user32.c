/* Stand-in for user32.dll's caret calls for runs on Linux: each does nothing and reports success. */
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

EXPORT int CreateCaret(void *hWnd, void *hBitmap, int nWidth, int nHeight) { (void)hWnd, (void)hBitmap, (void)nWidth, (void)nHeight; return 1; }
EXPORT int64_t DestroyCaret(void) { return 1; }
EXPORT int64_t SetCaretBlinkTime(int64_t milliseconds) { (void)milliseconds; return 1; }
EXPORT int64_t SetCaretPos(int64_t x, int64_t y) { (void)x, (void)y; return 1; }
EXPORT int ShowCaret(void *hWnd) { (void)hWnd; return 1; }
EXPORT int64_t HideCaret(void *hWnd) { (void)hWnd; return 1; }
