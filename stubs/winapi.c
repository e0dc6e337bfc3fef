/* Stand-in for the Windows libraries that SetPrintLogin calls: Wtsapi32.dll (Remote
 * Desktop virtual channels), wfapi.dll (Citrix virtual channels) and winspool.drv
 * (SetDefaultPrinter). Built as libWtsapi32.so, libwfapi.so and libwinspool.drv.so.
 * A virtual channel is the client's end: the file named after it in $WTS_CHANNELS.
 * The default printer is set as `lpoptions -d NAME` does, in $HOME/.cups/lpoptions. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>

static char *channel_path(const char *name)
{
    const char *dir = getenv("WTS_CHANNELS");
    char *path;
    if (dir == NULL || name == NULL)
        return NULL;
    path = malloc(strlen(dir) + strlen(name) + 2);
    sprintf(path, "%s/%s", dir, name);
    if (access(path, F_OK) != 0) {
        free(path);
        return NULL;
    }
    return path;
}

static int channel_write(void *handle, const char *data, int length, int *written)
{
    FILE *f;
    int ok;
    *written = 0;
    if (handle == NULL || (f = fopen((const char *)handle, "ab")) == NULL)
        return 0;
    ok = fwrite(data, 1, length, f) == (size_t)length;
    ok = fclose(f) == 0 && ok;
    if (ok)
        *written = length;
    return ok;
}

void *WTSVirtualChannelOpen(void *server, int session, const char *name) { return channel_path(name); }
void *WFVirtualChannelOpen(void *server, int session, const char *name) { return channel_path(name); }
int WTSVirtualChannelWrite(void *h, const char *data, int length, int *written) { return channel_write(h, data, length, written); }
int WFVirtualChannelWrite(void *h, const char *data, int length, int *written) { return channel_write(h, data, length, written); }

int SetDefaultPrinter(const char *name)
{
    const char *home = getenv("HOME");
    char path[4096];
    FILE *f;
    if (home == NULL || name == NULL)
        return 0;
    snprintf(path, sizeof path, "%s/.cups", home);
    mkdir(path, 0700);
    strncat(path, "/lpoptions", sizeof path - strlen(path) - 1);
    if ((f = fopen(path, "w")) == NULL)
        return 0;
    fprintf(f, "Default %s\n", name);
    return fclose(f) == 0;
}
