/*
 * Stand-in for the lens adapter and for the Windows calls that reach it (hid.dll, setupapi.dll,
 * kernel32.dll, user32.dll). Built into one shared library that Mono finds under each of those
 * names. It holds one attached adapter, set from the environment:
 *   ADAPTER_VID, ADAPTER_PID  hex in upper case, default 0483 and 5750
 *   ADAPTER_VERSION           x.y.z, default 2.1.0
 *   ADAPTER_LENS              id,min,max with the ID in hex, default 1A2B,18,55
 *   ADAPTER_FLASH             the flash image file, default adapter-flash.bin
 *   ADAPTER_UNPLUG            seconds after the device is opened when it goes away; unset, never
 * Each handle that CreateFile opens is one end of its own socketpair, with a thread that answers
 * the reports written to it; as on Windows, every open handle receives every input report.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef void *HANDLE;
typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;
typedef struct { DWORD cbSize; GUID classGuid; DWORD flags; void *reserved; } SP_DEVICE_INTERFACE_DATA;

#define INVALID_HANDLE ((HANDLE)(intptr_t)-1)
#define REPORT 65
#define HANDLES 16

static const GUID hid_guid = { 0x4d1e55b2, 0xf16f, 0x11cf, { 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int host_ends[HANDLES], adapter_ends[HANDLES], opened = 0, flashing = 0, unplugged = 0;

static const char *env(const char *name, const char *value)
{
    const char *v = getenv(name);
    return v && *v ? v : value;
}

static void device_path(char *path, size_t size)
{
    snprintf(path, size, "\\\\?\\hid#vid_%s&pid_%s#7&1a2b3c4d&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
             env("ADAPTER_VID", "0483"), env("ADAPTER_PID", "5750"));
}

/* Answers one 64-byte report; returns 1 when an answer is in out. */
static int answer(const uint8_t *in, uint8_t *out)
{
    static const uint8_t head[4] = { 0x95, 0x27, 0x68, 0x18 };
    memcpy(out, head, 4);
    if (flashing) {
        FILE *f = fopen(env("ADAPTER_FLASH", "adapter-flash.bin"), "ab");
        if (f) {
            fwrite(in, 1, 64, f);
            fclose(f);
        }
        out[4] = out[5] = 0x01;
        return 1;
    }
    if (memcmp(in, head, 4) != 0)
        return 0;
    if (in[4] == 0x01 && in[5] == 0x01) {
        FILE *f = fopen(env("ADAPTER_FLASH", "adapter-flash.bin"), "wb");
        if (f)
            fclose(f);
        flashing = 1;
        out[4] = out[5] = 0x01;
        return 1;
    }
    if (in[4] == 0x02 && in[5] == 0x02) {
        unsigned major = 0, minor = 0, patch = 0, id = 0;
        int min = 0, max = 0;
        sscanf(env("ADAPTER_VERSION", "2.1.0"), "%u.%u.%u", &major, &minor, &patch);
        sscanf(env("ADAPTER_LENS", "1A2B,18,55"), "%x,%d,%d", &id, &min, &max);
        out[4] = out[5] = 0x02;
        if (in[6] == 0 && in[7] == 0x40 && in[8] == 0x00 && in[9] == 0x08) {
            for (int i = 0; i < 4; i++)
                out[10 + i] = id >> (8 * i);
            out[14] = min; out[15] = min >> 8;
            out[16] = max; out[17] = max >> 8;
        } else {
            out[6] = major; out[7] = minor; out[8] = patch;
            out[16] = id >> 8; out[17] = id;
        }
        return 1;
    }
    return 0;
}

/* Serves one handle until it is closed; answers go to every open handle, dropped where it is full. */
static void *serve(void *arg)
{
    uint8_t in[REPORT], out[REPORT];
    int slot = (intptr_t)arg;
    while (recv(adapter_ends[slot], in, REPORT, 0) > 0) {
        memset(out, 0, REPORT);
        pthread_mutex_lock(&lock);
        if (answer(in + 1, out + 1))
            for (int i = 0; i < opened; i++)
                if (host_ends[i] >= 0)
                    send(adapter_ends[i], out, REPORT, MSG_NOSIGNAL | MSG_DONTWAIT);
        pthread_mutex_unlock(&lock);
    }
    close(adapter_ends[slot]);
    return NULL;
}

static void *unplug(void *arg)
{
    sleep((intptr_t)arg);
    pthread_mutex_lock(&lock);
    unplugged = 1;
    for (int i = 0; i < opened; i++)
        if (host_ends[i] >= 0)
            shutdown(host_ends[i], SHUT_RDWR);
    pthread_mutex_unlock(&lock);
    return NULL;
}

/* user32.dll */
void SetProcessDPIAware(void)
{
}

/* hid.dll */
void HidD_GetHidGuid(GUID *guid)
{
    *guid = hid_guid;
}

/* setupapi.dll: one device information set that holds the adapter while it is plugged in */
HANDLE SetupDiGetClassDevsW(const GUID *guid, const void *enumerator, void *parent, DWORD flags)
{
    (void)guid; (void)enumerator; (void)parent; (void)flags;
    return (HANDLE)&hid_guid;
}

BOOL SetupDiEnumDeviceInterfaces(HANDLE set, void *info, const GUID *guid, DWORD index, SP_DEVICE_INTERFACE_DATA *data)
{
    (void)set; (void)info;
    if (index > 0 || unplugged || memcmp(guid, &hid_guid, sizeof(GUID)) != 0)
        return 0;
    data->classGuid = hid_guid;
    return 1;
}

BOOL SetupDiGetDeviceInterfaceDetailW(HANDLE set, SP_DEVICE_INTERFACE_DATA *data, void *detail, DWORD size, DWORD *required, void *info)
{
    char path[256];
    size_t length;
    (void)set; (void)data; (void)info;
    device_path(path, sizeof path);
    length = strlen(path);
    if (required)
        *required = 4 + 2 * (length + 1);
    if (!detail || size < 4 + 2 * (length + 1))
        return 0;
    for (size_t i = 0; i <= length; i++) {
        ((uint8_t *)detail)[4 + 2 * i] = path[i];
        ((uint8_t *)detail)[5 + 2 * i] = 0;
    }
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(HANDLE set)
{
    (void)set;
    return 1;
}

/* kernel32.dll: the adapter's path opens a handle to it */
HANDLE CreateFileW(const uint16_t *name, DWORD access, DWORD share, void *security, DWORD disposition, DWORD flags, HANDLE template)
{
    char path[256];
    size_t i = 0;
    int fd = -1, ends[2];
    pthread_t thread;
    (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)template;
    device_path(path, sizeof path);
    while (name[i] && i < sizeof path && name[i] == (uint8_t)path[i])
        i++;
    pthread_mutex_lock(&lock);
    if (!unplugged && !name[i] && !path[i] && opened < HANDLES && socketpair(AF_UNIX, SOCK_SEQPACKET, 0, ends) == 0) {
        fd = host_ends[opened] = ends[0];
        adapter_ends[opened] = ends[1];
        pthread_create(&thread, NULL, serve, (void *)(intptr_t)opened++);
        if (getenv("ADAPTER_UNPLUG"))
            pthread_create(&thread, NULL, unplug, (void *)(intptr_t)atoi(getenv("ADAPTER_UNPLUG")));
    }
    pthread_mutex_unlock(&lock);
    return fd < 0 ? INVALID_HANDLE : (HANDLE)(intptr_t)fd;
}

BOOL ReadFile(HANDLE file, void *buffer, DWORD size, DWORD *read, void *overlapped)
{
    ssize_t n = recv((int)(intptr_t)file, buffer, size, 0);
    (void)overlapped;
    *read = n > 0 ? n : 0;
    return n > 0;
}

BOOL WriteFile(HANDLE file, const void *buffer, DWORD size, DWORD *written, void *overlapped)
{
    ssize_t n = send((int)(intptr_t)file, buffer, size, MSG_NOSIGNAL);
    (void)overlapped;
    *written = n > 0 ? n : 0;
    return n > 0;
}

BOOL CloseHandle(HANDLE handle)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < opened; i++)
        if (host_ends[i] == (int)(intptr_t)handle)
            host_ends[i] = -1;
    pthread_mutex_unlock(&lock);
    return close((int)(intptr_t)handle) == 0;
}
