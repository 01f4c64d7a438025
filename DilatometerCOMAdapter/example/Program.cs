using System;
using DilatometerCOMAdapter;

namespace AdapterExample
{
    /// <summary>
    /// Usage: AdapterExample.exe NEW_FOLDER. Creates a project there through the adapter, as a
    /// sequence in the instrument host would, and prints the project path and the chamber status.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            ICOMRemotingAdapter adapter = new COM_RemotingAdapter();
            adapter.CreateNewProject(args[0]);
            Console.WriteLine("Project: " + adapter.GetCurrentProjectPath());
            Console.WriteLine("Chamber: " + adapter.GetChamberStatus());
        }
    }
}
