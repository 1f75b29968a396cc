/*
 * Stand-in for the three ETW functions of Windows' advapi32.dll that ETWLogger imports
 * (EventRegister, EventUnregister, EventWriteString). Linux has no ETW; this library, built as
 * libadvapi32.so beside the assembly, lets ETWLogger run and writes each event as one line,
 * "level keyword message", to the file that ADVAPI32_STUB_LOG names, else to stderr.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

uint32_t EventRegister(const void *providerId, void *enableCallback, void *callbackContext,
                       int64_t *registrationHandle)
{
    *registrationHandle = 1;
    return 0;
}

uint32_t EventUnregister(int64_t registrationHandle)
{
    return 0;
}

uint32_t EventWriteString(int64_t registrationHandle, uint8_t level, uint64_t keywords,
                          const uint16_t *message)
{
    size_t units = 0;
    while (message[units]) units++;

    char text[4096];
    char *in = (char *)message, *out = text;
    size_t inLeft = units * 2, outLeft = sizeof text - 1;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    iconv(cd, &in, &inLeft, &out, &outLeft);
    iconv_close(cd);
    *out = '\0';

    const char *path = getenv("ADVAPI32_STUB_LOG");
    FILE *f = path ? fopen(path, "a") : stderr;
    if (!f) return 1;
    fprintf(f, "%u 0x%llx %s\n", level, (unsigned long long)keywords, text);
    if (f != stderr) fclose(f);
    return 0;
}
