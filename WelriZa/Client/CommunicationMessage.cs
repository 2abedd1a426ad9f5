/*
 * Defines two constant message identifiers, one for the PTZ preset context and one for snapshots.
 */
namespace WelriZa.Client
{
    public static class CommunicationMessage
    {
        public const string ptz_presets_context = "WelriZa.Client.BDewarping_Toolbar.ptz_preset_context";
        public const string dewarping_snapshot = "WelriZa.Client.BDewarping_Toolbar.snapshot";
    }
}
