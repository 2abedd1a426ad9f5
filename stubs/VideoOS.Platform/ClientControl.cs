// Stand-in for the client's SDK (VideoOS.Platform): the client's theme, printing and built-in ids.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    public enum ThemeType
    {
        Dark,
        Light
    }

    public class Theme
    {
        public Theme(ThemeType themeType)
        {
            bool dark = themeType == ThemeType.Dark;
            ThemeType = themeType;
            BackgroundColor = dark ? Color.FromArgb(38, 38, 38) : Color.FromArgb(242, 242, 242);
            TextColor = dark ? Color.FromArgb(230, 230, 230) : Color.FromArgb(30, 30, 30);
            TitleBarTextColor = dark ? Color.White : Color.Black;
        }

        public ThemeType ThemeType { get; private set; }

        public Color BackgroundColor { get; private set; }

        public Color TextColor { get; private set; }

        public Color TitleBarTextColor { get; private set; }
    }

    public class ClientControl
    {
        public static readonly Guid LiveBuildInWorkSpaceId = new Guid("0F8B4C2A-6B41-4E0C-9A3E-4C1D2B7A9E01");
        public static readonly Guid PlaybackBuildInWorkSpaceId = new Guid("0F8B4C2A-6B41-4E0C-9A3E-4C1D2B7A9E02");

        /// <summary>
        /// View item property holding the FQID XML of the item's camera.
        /// </summary>
        public const string EmbeddedCameraFQIDProperty = "EmbeddedCameraFQID";

        private readonly List<Control> _controls = new List<Control>();
        private readonly List<ViewItemToolbarPlugin> _toolbarPlugins = new List<ViewItemToolbarPlugin>();
        private Theme _theme = new Theme(ThemeType.Dark);

        public static ClientControl Instance { get; } = new ClientControl();

        /// <summary>
        /// Host: the client switches the theme here (on the UI thread); the registered controls take its colours.
        /// </summary>
        public Theme Theme
        {
            get
            {
                return _theme;
            }
            set
            {
                _theme = value;
                foreach (Control control in _controls.ToArray())
                {
                    ApplyTheme(control);
                }
            }
        }

        /// <summary>
        /// Host: receives the printed page; the image is disposed when it returns.
        /// </summary>
        public Action<Image, string, string> PrintHandler { get; set; }

        public void RegisterUIControlForAutoTheming(Control control)
        {
            _controls.Add(control);
            control.Disposed += (sender, e) => _controls.Remove(control);
            ApplyTheme(control);
        }

        public void RegisterUIControlForAutoTheming(ViewItemToolbarPlugin plugin)
        {
            _toolbarPlugins.Add(plugin);
        }

        /// <summary>
        /// Host: whether the client themes this toolbar plug-in's buttons.
        /// </summary>
        public bool IsAutoThemed(ViewItemToolbarPlugin plugin)
        {
            return _toolbarPlugins.Contains(plugin);
        }

        public void Print(Image image, string title, string text)
        {
            Action<Image, string, string> handler = PrintHandler;
            if (handler != null)
            {
                handler(image, title, text);
            }
        }

        private void ApplyTheme(Control control)
        {
            control.BackColor = _theme.BackgroundColor;
            control.ForeColor = _theme.TextColor;
            ToolStrip strip = control as ToolStrip;
            if (strip != null)
            {
                // Under Mono a ToolStrip hides Control's colours with its own, which its drop-down is drawn with.
                strip.BackColor = _theme.BackgroundColor;
                strip.ForeColor = _theme.TextColor;
            }
        }
    }
}
