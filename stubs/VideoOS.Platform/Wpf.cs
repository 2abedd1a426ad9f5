// Stand-in for the client's SDK (VideoOS.Platform): the WPF properties control base (compiled; WPF does not run here).
namespace VideoOS.Platform.Client
{
    public abstract class PropertiesWpfUserControl : System.Windows.Controls.UserControl
    {
        public abstract void Init();

        public abstract void Close();
    }
}
