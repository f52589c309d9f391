/* PLACEHOLDER (issue 7) */
int mciSendString(const char *cmd, char *ret, unsigned int len, void *hwnd) { return 0; }
