/* Stand-in for the serial port's UART, which a pseudo-terminal lacks. Preloaded (LD_PRELOAD)
   into the process that opens the port, so that Mono's SerialPort works on a pty:
   - the custom-divisor and modem-line ioctls that a pty refuses with ENOTTY answer success;
   - a pty is asked for no parity, since it drops PARENB and later opens then fail.
   Every other call goes through to the real one. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

static int is_pty(int fd)
{
	char *name = ttyname(fd);
	return name && strncmp(name, "/dev/pts/", 9) == 0;
}

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int r;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl) real_ioctl = dlsym(RTLD_NEXT, "ioctl");
	r = real_ioctl(fd, request, arg);
	if (r == -1 && errno == ENOTTY && isatty(fd))
	{
		switch (request)
		{
		case TIOCGSERIAL: memset(arg, 0, sizeof(struct serial_struct)); return 0;
		case TIOCMGET: memset(arg, 0, sizeof(int)); return 0;
		case TIOCSSERIAL: case TIOCMSET: case TIOCMBIS: case TIOCMBIC: return 0;
		}
	}
	return r;
}

int tcsetattr(int fd, int actions, const struct termios *t)
{
	static int (*real_tcsetattr)(int, int, const struct termios *);
	struct termios copy = *t;

	if (!real_tcsetattr) real_tcsetattr = dlsym(RTLD_NEXT, "tcsetattr");
	if (is_pty(fd)) copy.c_cflag &= ~(PARENB | PARODD);
	return real_tcsetattr(fd, actions, &copy);
}
