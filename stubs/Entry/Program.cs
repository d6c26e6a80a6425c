// Stand-in for the Android launcher: the process entry point hands the app to the stand-in host,
// which starts the activity marked MainLauncher.
static class Program
{
    static void Main()
    {
        Android.App.ActivityHost.Run(typeof(Program).Assembly);
    }
}
