/* Stand-in for the Windows service manager's SetServiceStatus (advapi32.dll), built as libadvapi32.dll.so beside
   the exe so that Service1.OnStart runs under mono-service. There is no service manager here: it only says done. */
int SetServiceStatus(void *handle, void *status)
{
    (void)handle;
    (void)status;
    return 1;
}
