// The example pendant: creates the controller stand-in from a settings file (default: the one from
// stubs/, copied beside the program) and opens the screens of the screen configuration in a window.
namespace DRAVEVIO.Robotics.Paint.Example
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.TPU;

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string settings = args.Length > 0 ? args[0] : Path.Combine(folder, "Controller.xml");
            Application.EnableVisualStyles();
            Application.Run(new TpuApplication(new Controller(settings), Path.Combine(folder, "Screens.xml")));
        }
    }
}
