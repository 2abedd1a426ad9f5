// Stand-in for the client program (the Smart Client): its start.
using System;
using System.Windows.Forms;

namespace SmartClient
{
    public static class Program
    {
        /// <summary>
        /// SmartClient.exe --camera "Name=image or folder" [--camera ...] [--store DIR] [--start 2026-01-01T00:00:00Z]
        /// [--offline] [--plugin path/WelriZa.dll] [--mode Live|Playback|Setup]
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            ClientHost host = new ClientHost();
            host.Start(args);
            Application.Run(host);
        }
    }
}
