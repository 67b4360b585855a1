/*
 * Part of the stand-in for the ZBE P1 programming adapter (stubs/zbe-p1), not part of any real device.
 *
 * Mono 6.8's SerialPort cannot open a pseudo-terminal: its modem-line ioctls TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC
 * fail with ENOTTY on a pty (fixed only in later Mono). Loaded with LD_PRELOAD, this library forwards every ioctl
 * to the C library and, when one of those four fails on a terminal with ENOTTY or EINVAL, reports success instead
 * (TIOCMGET answers DTR, RTS, CTS, DSR and CD set). Every other call and result is left unchanged.
 *
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl   (make -C stubs/zbe-p1 puts it into build/)
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list args;
	void *arg;
	int result;
	int error;

	va_start(args, request);
	arg = va_arg(args, void *);
	va_end(args);

	if (real_ioctl == NULL)
	{
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	}

	result = real_ioctl(fd, request, arg);
	error = errno;

	if (result == -1 && (error == ENOTTY || error == EINVAL) && isatty(fd))
	{
		switch (request)
		{
		case TIOCMGET:
			*(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
			return 0;
		case TIOCMSET:
		case TIOCMBIS:
		case TIOCMBIC:
			return 0;
		}
	}

	errno = error;
	return result;
}
