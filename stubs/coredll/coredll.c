/*
 * Stand-in for the Windows CE coredll.dll functions that GenericReader imports, for running it on
 * Linux under Mono (mapped with <dllmap> in the program's config file). Built with
 *     gcc -shared -fPIC -o libcoredll.so coredll.c
 *
 * Strings: the program's imports set no CharSet, so Mono passes C# strings and StringBuilders as
 * UTF-8 char* (not UTF-16 as on the phone); the functions here take and give char*.
 * Output for the user (sound, vibrator) goes to stdout, one line each.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/utsname.h>
#include <unistd.h>

#define SPI_GETPLATFORMTYPE 257
#define SPI_GETOEMINFO 258
#define SND_MEMORY 0x0004
#define LMEM_ZEROINIT 0x0040
#define NLED_SETTINGS_INFO_ID 2
#define E_INSUFFICIENT_BUFFER 0x8007007A
#define DEVICE_ID_SIZE 20

typedef struct
{
    uint32_t dwLength;
    uint32_t dwMemoryLoad;
    uint32_t dwTotalPhys;
    uint32_t dwAvailPhys;
    uint32_t dwTotalPageFile;
    uint32_t dwAvailPageFile;
    uint32_t dwTotalVirtual;
    uint32_t dwAvailVirtual;
} MEMORYSTATUS;

typedef struct
{
    uint32_t LedNum;
    uint32_t OffOnBlink;     /* 0 off, 1 on, 2 blink */
    int32_t TotalCycleTime;
    int32_t OnTime;
    int32_t OffTime;
    int32_t MetaCycleOn;
    int32_t MetaCycleOff;
} NLED_SETTINGS_INFO;

/* Reads the first line of a file into buf; returns its length, 0 if the file cannot be read. */
static size_t readLine(const char *path, char *buf, size_t size)
{
    FILE *f = fopen(path, "r");
    size_t n;

    if (f == NULL)
        return 0;
    if (fgets(buf, (int)size, f) == NULL)
        buf[0] = '\0';
    fclose(f);
    n = strcspn(buf, "\n");
    buf[n] = '\0';
    return n;
}

static uint32_t fnv1a(uint32_t h, const unsigned char *p, size_t n)
{
    while (n--)
    {
        h ^= *p++;
        h *= 16777619u;
    }
    return h;
}

/*
 * A 20-byte id for this machine and the application: FNV-1a over /etc/machine-id (the host name
 * if there is none) and the application data, run five times from different starting values.
 */
int GetDeviceUniqueID(const unsigned char *appData, int cbApplicationData, int dwDeviceIDVersion,
                      unsigned char *deviceIDOutput, uint32_t *pcbDeviceIDOutput)
{
    char machine[256];
    size_t n;
    int i;

    if (*pcbDeviceIDOutput < DEVICE_ID_SIZE)
    {
        *pcbDeviceIDOutput = DEVICE_ID_SIZE;
        return (int)E_INSUFFICIENT_BUFFER;
    }
    n = readLine("/etc/machine-id", machine, sizeof machine);
    if (n == 0)
    {
        gethostname(machine, sizeof machine - 1);
        machine[sizeof machine - 1] = '\0';
        n = strlen(machine);
    }
    for (i = 0; i < DEVICE_ID_SIZE / 4; i++)
    {
        uint32_t h = fnv1a(2166136261u + (uint32_t)i, (const unsigned char *)machine, n);
        h = fnv1a(h, appData, (size_t)cbApplicationData);
        memcpy(deviceIDOutput + 4 * i, &h, 4);
    }
    *pcbDeviceIDOutput = DEVICE_ID_SIZE;
    return 0;
}

/*
 * SPI_GETOEMINFO: the maker and model from the machine's DMI data, else the system name and
 * hardware ("Linux x86_64"). SPI_GETPLATFORMTYPE: "PocketPC", the phone kind with a pointer on the
 * screen, as this machine has a mouse. uiParam is the size of the buffer in bytes.
 */
int SystemParametersInfo(uint32_t uiAction, uint32_t uiParam, char *pvParam, uint32_t fWinIni)
{
    char vendor[128], product[128], text[260];
    struct utsname name;

    if (uiAction == SPI_GETOEMINFO)
    {
        if (readLine("/sys/class/dmi/id/sys_vendor", vendor, sizeof vendor) > 0
            && readLine("/sys/class/dmi/id/product_name", product, sizeof product) > 0)
            snprintf(text, sizeof text, "%s %s", vendor, product);
        else if (uname(&name) == 0)
            snprintf(text, sizeof text, "%s %s", name.sysname, name.machine);
        else
            return 0;
    }
    else if (uiAction == SPI_GETPLATFORMTYPE)
        strcpy(text, "PocketPC");
    else
        return 0;
    if (uiParam == 0)
        return 0;
    snprintf(pvParam, uiParam, "%s", text);
    return 1;
}

static uint32_t clampBytes(unsigned long long kb)
{
    unsigned long long bytes = kb * 1024;
    return bytes > 0xFFFFFFFFull ? 0xFFFFFFFFu : (uint32_t)bytes;
}

/*
 * This machine's memory from /proc/meminfo: physical memory (MemTotal, MemAvailable), the page
 * file as the swap (SwapTotal, SwapFree) and the virtual memory as what the system can commit
 * (CommitLimit, less Committed_AS). Sizes over 4 GB read as 4 GB - 1.
 */
void GlobalMemoryStatus(MEMORYSTATUS *ms)
{
    unsigned long long total = 0, avail = 0, swapTotal = 0, swapFree = 0, limit = 0, committed = 0;
    unsigned long long value;
    char key[64];
    FILE *f = fopen("/proc/meminfo", "r");

    if (f != NULL)
    {
        while (fscanf(f, "%63s %llu kB\n", key, &value) == 2)
        {
            if (strcmp(key, "MemTotal:") == 0) total = value;
            else if (strcmp(key, "MemAvailable:") == 0) avail = value;
            else if (strcmp(key, "SwapTotal:") == 0) swapTotal = value;
            else if (strcmp(key, "SwapFree:") == 0) swapFree = value;
            else if (strcmp(key, "CommitLimit:") == 0) limit = value;
            else if (strcmp(key, "Committed_AS:") == 0) committed = value;
        }
        fclose(f);
    }
    ms->dwLength = sizeof(MEMORYSTATUS);
    ms->dwMemoryLoad = total > 0 ? (uint32_t)(100 - avail * 100 / total) : 0;
    ms->dwTotalPhys = clampBytes(total);
    ms->dwAvailPhys = clampBytes(avail);
    ms->dwTotalPageFile = clampBytes(swapTotal);
    ms->dwAvailPageFile = clampBytes(swapFree);
    ms->dwTotalVirtual = clampBytes(limit);
    ms->dwAvailVirtual = clampBytes(limit > committed ? limit - committed : 0);
}

/*
 * Takes the sound, a WAV file name or (with SND_MEMORY) a WAV file in memory, and reports it on one
 * line; this machine plays nothing. A file that is not there, or memory that is not a RIFF file,
 * is refused.
 */
int PlaySound(const char *sound, void *hmod, int flags)
{
    struct stat st;
    const unsigned char *p = (const unsigned char *)sound;

    if (flags & SND_MEMORY)
    {
        if (memcmp(p, "RIFF", 4) != 0)
        {
            printf("PlaySound: sound in memory is not a RIFF file, flags 0x%x\n", flags);
            fflush(stdout);
            return 0;
        }
        printf("PlaySound: %u bytes from memory, flags 0x%x\n",
               (unsigned)(p[4] | p[5] << 8 | p[6] << 16 | (uint32_t)p[7] << 24) + 8, flags);
    }
    else
    {
        if (stat(sound, &st) != 0)
        {
            printf("PlaySound: no file %s, flags 0x%x\n", sound, flags);
            fflush(stdout);
            return 0;
        }
        printf("PlaySound: %s, %lld bytes, flags 0x%x\n", sound, (long long)st.st_size, flags);
    }
    fflush(stdout);
    return 1;
}

/* Imported by ordinal #33 and #36; the config file maps those to these names. */
void *LocalAlloc(uint32_t uFlags, uint32_t uBytes)
{
    return (uFlags & LMEM_ZEROINIT) ? calloc(1, uBytes) : malloc(uBytes);
}

void *LocalFree(void *hMem)
{
    free(hMem);
    return NULL;
}

/* The vibrator: reports whether it is switched on, off or set to blink. */
int NLedSetDevice(int nDeviceId, const NLED_SETTINGS_INFO *info)
{
    static const char *states[] = { "off", "on", "blink" };

    if (nDeviceId != NLED_SETTINGS_INFO_ID || info->OffOnBlink > 2)
        return 0;
    printf("Vibrator (LED %u): %s\n", info->LedNum, states[info->OffOnBlink]);
    fflush(stdout);
    return 1;
}
