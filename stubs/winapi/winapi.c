/* Stand-in for the user32.dll / shell32.dll functions that InsuranceHelper.WindowsApi imports
 * (ShowWindow, SendMessage, ShellExecute). Each call prints one line to stderr and returns what
 * Windows returns on success; nothing is shown, delivered or opened. Mono is pointed here by the
 * <dllmap> entries of winapi.config (see stubs/build-native.sh). */
#include <stdint.h>
#include <stdio.h>

/* WindowsApi.COPYDATASTRUCT: {IntPtr dwData; int cData; string lpData (LPStr)}, sequential. */
typedef struct {
    intptr_t dwData;
    int cData;
    const char *lpData;
} COPYDATASTRUCT;

#define S(s) ((s) ? (s) : "(null)")

int ShowWindow(void *hWnd, int nCmdShow)
{
    fprintf(stderr, "winapi: ShowWindow(hWnd=%p, nCmdShow=%d) -> 1\n", hWnd, nCmdShow);
    return 1;
}

/* Windows would deliver the message (WM_COPYDATA = 0x4A to another process); this delivers nothing. */
int SendMessage(void *hWnd, int msg, int wParam, void *lParam)
{
    if (msg == 0x4A && lParam) {
        const COPYDATASTRUCT *data = lParam;
        fprintf(stderr, "winapi: SendMessage(hWnd=%p, WM_COPYDATA, wParam=%d, dwData=%ld, cData=%d, lpData=%s) -> 0\n",
                hWnd, wParam, (long)data->dwData, data->cData, S(data->lpData));
    } else {
        fprintf(stderr, "winapi: SendMessage(hWnd=%p, msg=0x%X, wParam=%d, lParam=%p) -> 0\n", hWnd, msg, wParam, lParam);
    }
    return 0;
}

/* CharSet.Auto is ANSI (UTF-8) under Mono, which looks up ShellExecute, then ShellExecuteA. */
void *ShellExecute(void *hwnd, const char *operation, const char *file, const char *parameters, const char *directory, int showCmd)
{
    fprintf(stderr, "winapi: ShellExecute(hwnd=%p, operation=%s, file=%s, parameters=%s, directory=%s, nShowCmd=%d) -> 42\n",
            hwnd, S(operation), S(file), S(parameters), S(directory), showCmd);
    return (void *)42; /* > 32: success */
}

void *ShellExecuteA(void *hwnd, const char *operation, const char *file, const char *parameters, const char *directory, int showCmd)
{
    return ShellExecute(hwnd, operation, file, parameters, directory, showCmd);
}
