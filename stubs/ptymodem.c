/* LD_PRELOAD stand-in for the modem lines of a serial port, which a pseudo-terminal lacks: Mono's
 * SerialPort.Open sets DTR and RTS through ioctl, which fails on a pty with "Inappropriate ioctl
 * for device". This answers those modem-line ioctls on a pty as done (no line set) and passes
 * every other call on to the real ioctl. Built as libptymodem.so beside EtherSPY.exe. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    const char *name;
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real(fd, request, arg);
    if (result == -1 && errno == ENOTTY
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
        && (name = ttyname(fd)) != NULL && strncmp(name, "/dev/pts/", 9) == 0) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
