using System.Linq;
using System.Windows.Forms;
using Obrotro.DesktopViewer.Utilities;

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// One session's window, titled from the launch file: the Title of the first application
    /// listed under [ApplicationServers], or that application's name.
    /// </summary>
    public class MainWindow : Form
    {
        internal MainWindow(string icaFileContent)
        {
            IcaFile = new IniFile(icaFileContent);
            string application = IcaFile.GetSectionKeys("ApplicationServers").FirstOrDefault() ?? string.Empty;
            SessionName = IcaFile.GetValue(application, "Title") ?? application;
            Text = SessionName;
        }

        internal IniFile IcaFile { get; }

        internal string SessionName { get; }
    }
}
