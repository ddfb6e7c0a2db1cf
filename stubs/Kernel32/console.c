/*
 * Stand-in for the console functions of Windows' kernel32 that the program imports
 * (AttachConsole, AllocConsole, FreeConsole). Under Mono the program already writes to the
 * terminal it was started from, so attaching and allocating succeed without doing anything.
 * Built as libkernel32.so beside the program's exe (see SapConv.csproj).
 */
int AttachConsole(unsigned int processId) { return 1; }
int AllocConsole(void) { return 1; }
int FreeConsole(void) { return 1; }
