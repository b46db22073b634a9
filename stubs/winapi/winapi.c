/* Stand-in for the user32.dll / shell32.dll functions that InsuranceHelper.WindowsApi imports
 * (ShowWindow, SendMessage, ShellExecute). Each call prints one line to stderr and returns what
 * Windows returns; nothing is shown or delivered, and ShellExecute starts the named program with
 * its parameters, as Windows does (2, file not found, when it cannot). Mono is pointed here by
 * the <dllmap> entries of winapi.config (see stubs/build-native.sh). */
#define _GNU_SOURCE
#include <pthread.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>

extern char **environ;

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

/* Waits for a started program, so that it does not stay behind as a zombie. */
static void *reap(void *pid)
{
    waitpid((pid_t)(intptr_t)pid, NULL, 0);
    return NULL;
}

/* CharSet.Auto is ANSI (UTF-8) under Mono, which looks up ShellExecute, then ShellExecuteA.
 * The parameters are split at spaces and tabs, double quotes keeping spaces in one argument; the
 * program is looked up on the PATH. Returns 42 once started, else 2 (SE_ERR_FNF), as Windows. */
void *ShellExecute(void *hwnd, const char *operation, const char *file, const char *parameters, const char *directory, int showCmd)
{
    char *args = strdup(parameters ? parameters : "");
    char *argv[64] = { (char *)S(file) };
    int argc = 1;
    char *out = args;
    for (char *p = args; *p && argc < 63;) {
        while (*p == ' ' || *p == '\t') p++;
        if (!*p) break;
        argv[argc++] = out;
        for (int quoted = 0; *p && (quoted || (*p != ' ' && *p != '\t')); p++) {
            if (*p == '"') quoted = !quoted;
            else *out++ = *p;
        }
        *out++ = '\0';
    }
    argv[argc] = NULL;

    posix_spawn_file_actions_t actions;
    posix_spawn_file_actions_init(&actions);
    if (directory && *directory) posix_spawn_file_actions_addchdir_np(&actions, directory);
    pid_t pid;
    int failed = file ? posix_spawnp(&pid, file, &actions, NULL, argv, environ) : 1;
    posix_spawn_file_actions_destroy(&actions);
    free(args);
    pthread_t waiter;
    if (!failed && pthread_create(&waiter, NULL, reap, (void *)(intptr_t)pid) == 0) pthread_detach(waiter);

    void *result = (void *)(intptr_t)(failed ? 2 : 42); /* > 32: success */
    fprintf(stderr, "winapi: ShellExecute(hwnd=%p, operation=%s, file=%s, parameters=%s, directory=%s, nShowCmd=%d) -> %ld\n",
            hwnd, S(operation), S(file), S(parameters), S(directory), showCmd, (long)(intptr_t)result);
    return result;
}

void *ShellExecuteA(void *hwnd, const char *operation, const char *file, const char *parameters, const char *directory, int showCmd)
{
    return ShellExecute(hwnd, operation, file, parameters, directory, showCmd);
}
