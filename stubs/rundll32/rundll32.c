/* Stand-in for Windows' rundll32.exe, which MainForm starts for "Internet 选项"
 * (`shell32.dll,Control_RunDLL inetcpl.cpl`) and, through ShellExecute, for 删除缓存
 * (`InetCpl.cpl,ClearMyTracksByProcess 255`). It prints one line with what it was asked to run
 * and exits 0; no control panel is opened and nothing is cleared.
 * Build: gcc -o rundll32.exe rundll32.c */
#include <stdio.h>

int main(int argc, char **argv)
{
    printf("rundll32:");
    for (int i = 1; i < argc; i++)
        printf(" %s", argv[i]);
    printf("\n");
    return 0;
}
