/* Stand-in for a serial device's line controls, preloaded under a program that opens a
   pseudo-terminal as its serial port: of the four requests below, those Linux answers with ENOTTY
   on a pseudo-terminal succeed, as on a device, so that Mono's serial helper opens it. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!next)
    {
        next = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    }
    int result = next(fd, request, arg);
    if (result != -1 || errno != ENOTTY)
    {
        return result;
    }
    if (request == TIOCMGET)
    {
        *(int *)arg = 0;
    }
    else if (request == TIOCGSERIAL)
    {
        memset(arg, 0, sizeof(struct serial_struct));
    }
    else if (request != TIOCMSET && request != TIOCSSERIAL)
    {
        return result;
    }
    return 0;
}
