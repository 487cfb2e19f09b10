// Stand-in for the VirtualHub installer that the release server stand-in offers for download.
class Installer
{
    static void Main()
    {
        System.Console.WriteLine("VirtualHub installer stand-in: nothing to install.");
    }
}
