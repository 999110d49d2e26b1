/*
 * Stand-in for the Windows Mobile GPS Intermediate Driver (gpsapi.dll), for running GenericReader
 * on Linux under Mono (mapped with <dllmap> in the program's config file). Built with
 *     gcc -shared -fPIC -o libgpsapi.so gpsapi.c
 *
 * The receiver reads its position from the file gps.txt in the folder of libgpsapi.so (beside the
 * program): two or three numbers separated by blanks, latitude and longitude in degrees (north and
 * east positive, '.' as decimal point) and, optionally, the altitude in metres above sea level.
 * No file, or one that does not start with two numbers, means no fix.
 *
 * Functions (GPSGetPosition and GPSCloseDevice return 0, ERROR_SUCCESS):
 *   void *GPSOpenDevice(void *newLocationReady, void *serviceStateChange, const uint16_t *name, int flags)
 *       The two event handles are not signalled (the caller asks with GPSGetPosition); name is
 *       UTF-16 as on the phone (not wchar_t, which is 32 bits here), is not read and may be NULL.
 *   int GPSGetPosition(void *device, GPS_POSITION *position, int maximumAge, int flags)
 *       Reads gps.txt now, so every answer is younger than maximumAge; flags is unused.
 *   int GPSCloseDevice(void *device)
 *
 * GPS_POSITION, 48 bytes, no padding (C#: LayoutKind.Sequential):
 *   offset  0  uint32 dwVersion      set by the caller, not read
 *   offset  4  uint32 dwSize         set by the caller, not read
 *   offset  8  uint32 dwValidFields  GPS_VALID_* bits of the fields that hold a value
 *   offset 12  float  flAltitude     metres above sea level
 *   offset 16  SYSTEMTIME stUTCTime  eight int16: year, month, dayOfWeek, day, hour, minute,
 *                                    second, millisecond (the given SystemTime struct); time of the fix
 *   offset 32  double dblLatitude    degrees
 *   offset 40  double dblLongitude   degrees
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <locale.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>
#include <time.h>

#define GPS_VALID_UTC_TIME  0x01
#define GPS_VALID_LATITUDE  0x02
#define GPS_VALID_LONGITUDE 0x04
#define GPS_VALID_ALTITUDE  0x08

typedef struct
{
    int16_t wYear;
    int16_t wMonth;
    int16_t wDayOfWeek;
    int16_t wDay;
    int16_t wHour;
    int16_t wMinute;
    int16_t wSecond;
    int16_t wMilliseconds;
} SYSTEMTIME;

typedef struct
{
    uint32_t dwVersion;
    uint32_t dwSize;
    uint32_t dwValidFields;
    float flAltitude;
    SYSTEMTIME stUTCTime;
    double dblLatitude;
    double dblLongitude;
} GPS_POSITION;

typedef struct
{
    char file[PATH_MAX];
} GPS_DEVICE;

void *GPSOpenDevice(void *newLocationReady, void *serviceStateChange, const uint16_t *name, int flags)
{
    GPS_DEVICE *device = malloc(sizeof(GPS_DEVICE));
    Dl_info info;
    const char *slash = NULL;
    int folder = 0;

    if (device == NULL)
        return NULL;
    if (dladdr((void *)GPSOpenDevice, &info) != 0 && info.dli_fname != NULL)
        slash = strrchr(info.dli_fname, '/');
    if (slash != NULL)
        folder = (int)(slash - info.dli_fname + 1);
    snprintf(device->file, sizeof device->file, "%.*sgps.txt", folder, folder > 0 ? info.dli_fname : "");
    printf("GPSOpenDevice: position from %s\n", device->file);
    fflush(stdout);
    return device;
}

int GPSGetPosition(void *device, GPS_POSITION *position, int maximumAge, int flags)
{
    GPS_DEVICE *gps = device;
    double latitude, longitude;
    float altitude;
    int count = 0;
    struct timeval now;
    struct tm utc;
    locale_t c = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
    locale_t old = uselocale(c);
    FILE *f = fopen(gps->file, "r");

    if (f != NULL)
    {
        count = fscanf(f, "%lf %lf %f", &latitude, &longitude, &altitude);
        fclose(f);
    }
    uselocale(old);
    freelocale(c);

    position->dwValidFields = 0;
    if (count < 2)
        return 0;
    gettimeofday(&now, NULL);
    gmtime_r(&now.tv_sec, &utc);
    position->stUTCTime.wYear = (int16_t)(utc.tm_year + 1900);
    position->stUTCTime.wMonth = (int16_t)(utc.tm_mon + 1);
    position->stUTCTime.wDayOfWeek = (int16_t)utc.tm_wday;
    position->stUTCTime.wDay = (int16_t)utc.tm_mday;
    position->stUTCTime.wHour = (int16_t)utc.tm_hour;
    position->stUTCTime.wMinute = (int16_t)utc.tm_min;
    position->stUTCTime.wSecond = (int16_t)utc.tm_sec;
    position->stUTCTime.wMilliseconds = (int16_t)(now.tv_usec / 1000);
    position->dblLatitude = latitude;
    position->dblLongitude = longitude;
    position->dwValidFields = GPS_VALID_UTC_TIME | GPS_VALID_LATITUDE | GPS_VALID_LONGITUDE;
    if (count == 3)
    {
        position->flAltitude = altitude;
        position->dwValidFields |= GPS_VALID_ALTITUDE;
    }
    return 0;
}

int GPSCloseDevice(void *device)
{
    free(device);
    return 0;
}
