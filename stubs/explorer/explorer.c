/* Stand-in for Windows' explorer.exe, which the catch centre starts on the folder of its error
 * reports (导出错误数据). It prints the folder it was given and the names of the files in it, and
 * exits 0; no window is opened. Build: gcc -o explorer.exe explorer.c */
#include <dirent.h>
#include <errno.h>
#include <stdio.h>
#include <string.h>

int main(int argc, char **argv)
{
    if (argc < 2) {
        fprintf(stderr, "explorer: no folder given (usage: explorer <folder>)\n");
        return 1;
    }
    const char *folder = argv[1];
    DIR *dir = opendir(folder);
    if (!dir) {
        fprintf(stderr, "explorer: cannot open %s: %s\n", folder, strerror(errno));
        return 1;
    }
    printf("explorer: %s\n", folder);
    struct dirent *entry;
    while ((entry = readdir(dir)) != NULL)
        if (strcmp(entry->d_name, ".") != 0 && strcmp(entry->d_name, "..") != 0)
            printf("explorer:   %s\n", entry->d_name);
    closedir(dir);
    return 0;
}
