/* Stand-in for the Windows kernel32 calls the game makes (HiPerfTimer.cs, OpenGLHelper.cs),
   mapped in Arkanoid.exe.config with dllmap. */
#include <errno.h>
#include <time.h>

int QueryPerformanceCounter(long long *count)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    *count = (long long)now.tv_sec * 1000000000LL + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(long long *frequency)
{
    *frequency = 1000000000LL;
    return 1;
}

unsigned int GetLastError(void)
{
    return (unsigned int)errno;
}
