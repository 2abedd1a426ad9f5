/*
 * WPF form of the preset name prompt: Setup fills the caption, name and button texts and resets
 * Accepted. Each button sets Accepted and raises ClosedEvent with that flag and PresetName when a
 * handler is attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelriZa.Client
{
    /// <summary>
    /// Interaction logic for BDewarping_PresetName_WPF.xaml
    /// </summary>
    public partial class BDewarping_PresetName_WPF : UserControl
    {
        public event Action<bool, string> ClosedEvent;

        public BDewarping_PresetName_WPF()
        {
            Accepted = false;

            InitializeComponent();
        }


        public bool Accepted { get; set; }

        public string PresetName { get; set; }

        public bool IsSaveDialog { get; set; }
        
        public void Setup(string caption, string presetName, string cancelBtn, string acceptBtn, bool saving)
        {

            PresetName = presetName;
            IsSaveDialog = saving;
            Accepted = false;
            _lblTitle.Content = caption;
            _tbPreset.Text = presetName;
            _btnClear.Content = cancelBtn;
            _btnSave.Content = acceptBtn;
        }

        void _btnCancelClick(object sender, RoutedEventArgs e)
        {
            // Cancel reports the name given to Setup or last accepted, not the edited text.
            Accepted = false;
            if(ClosedEvent!=null) ClosedEvent(Accepted, PresetName);

        }
        void _btnSaveClick(object sender, RoutedEventArgs e)
        {
            // Only accept copies the text box into PresetName, so the edited name survives
            // afterwards.
            PresetName = _tbPreset.Text;
            Accepted = true;
            if (ClosedEvent != null) ClosedEvent(Accepted, PresetName);
        }
    }
}
