/* Stand-in for user32 (Windows' window functions), built into libuser32.so for Mono:
   only the functions that run here. It keeps the handle of the window in front. */
static void *foreground;

void *GetForegroundWindow(void)
{
  return foreground;
}

int SetForegroundWindow(void *hWnd)
{
  foreground = hWnd;
  return 1;
}
