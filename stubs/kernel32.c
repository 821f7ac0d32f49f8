/*
 * Stand-in for Windows' kernel32 off Windows, not the real library: only MoveFileEx, and only
 * its delete-at-restart form. With no new name and MOVEFILE_DELAY_UNTIL_REBOOT it appends the
 * path, one a line, to PendingFileRenameOperations in the temp folder ($TMPDIR, else /tmp),
 * where Windows would record the file for deletion at the next restart, and returns nonzero
 * once that is written. Nothing here deletes the file. Any other call returns 0.
 */
#include <stdio.h>
#include <stdlib.h>

#define MOVEFILE_DELAY_UNTIL_REBOOT 0x4

int MoveFileEx(const char *existing, const char *newName, unsigned flags)
{
    const char *temp = getenv("TMPDIR");
    char path[4096];
    FILE *file;
    int written;

    if (existing == NULL || newName != NULL || !(flags & MOVEFILE_DELAY_UNTIL_REBOOT))
    {
        return 0;
    }
    if (temp == NULL || *temp == '\0')
    {
        temp = "/tmp";
    }
    snprintf(path, sizeof path, "%s/PendingFileRenameOperations", temp);
    file = fopen(path, "a");
    if (file == NULL)
    {
        return 0;
    }
    written = fprintf(file, "%s\n", existing) > 0;
    return fclose(file) == 0 && written;
}
