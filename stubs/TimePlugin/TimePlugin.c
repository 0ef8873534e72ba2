/* Stand-in for the game's native TimePlugin (iPhone and Android), which is not here: ElapsedTime.getTime
   calls _GetElapsedTime through DllImport("TimePlugin"). It answers milliseconds from a steady clock. */
#include <time.h>

double _GetElapsedTime(void)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return now.tv_sec * 1000.0 + now.tv_nsec / 1000000.0;
}
