/*
 * Holds client-wide dewarping options (GPU use, PNG format, warning suppression, snapshot path) in
 * static properties, plus a per-camera SEI string map shared by every instance and guarded by a
 * mutex. The constructor loads stored properties, or in offline mode an exported XML file. It then
 * fills the statics, using defaults when a value is missing or fails to parse, and copies every
 * property whose key contains the SEI prefix into the map. GenerateUserControl seeds the dialog
 * from the statics, and SaveChanges copies the edits back. DumpProperties writes the statics and
 * the map back as properties and is called from Close, Export and the finalizer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace WelriZa.Client
{
    class BDewarping_OptionsDialogPlugin : OptionsDialogPlugin
    {
        /// <summary>
        /// Keys are propSeiString followed by a camera Guid string, so one entry per camera; read
        /// and written under _dictMutex by GetCameraSEI, SetCameraSEI and DumpProperties.
        /// </summary>
        internal static Dictionary<string, string> _SeiMap;
        /// <summary>
        /// A Mutex must be released by the thread that acquired it, so each WaitOne below is paired
        /// with ReleaseMutex in the same method.
        /// </summary>
        internal static Mutex _dictMutex;
        /// <summary>
        /// Count of live instances, changed only through Interlocked so constructor and finalizer
        /// threads can both update it.
        /// </summary>
        private static int _instances;

        private const string propUseGPU = "WelriZa.ODP.UseGPU";
        private const string propSnapPath = "WelriZa.ODP.SnapPath";
        private const string propFormat = "WelriZa.ODP.Format";
        private const string propSeiString = "WelriZa.ODP.SEIString";
        private const string propWarnings = "WelriZa.ODP.DisableWarnings";
        private BDewarping_OptionsUserControl _userControl;
        /// <summary>
        /// UseGPU property.
        /// </summary>
        internal static bool UseGPU { get; set; }
        internal static bool UsePNG { get; set; }
        internal static bool DisableWarnings { get; set; }
        internal static string SnapshotPath { get; set; }

        /// <summary>
        /// Writes the current values back; the last instance then empties the shared map and drops
        /// the mutex. The next constructor recreates both. Nothing thrown here may leave the
        /// finalizer thread.
        /// </summary>
        ~BDewarping_OptionsDialogPlugin()
        {
            try
            {
                DumpProperties();
            }
            catch
            {
            }
            _userControl = null;

            // Decrement returns the new count: with two instances, finalizing the first leaves 1
            // and keeps the map; only the step to 0 clears it.
            if (Interlocked.Decrement(ref _instances) == 0 && _SeiMap != null)
            {
                _SeiMap.Clear();
                _SeiMap = null;
                _dictMutex = null;
            }

        }


        public BDewarping_OptionsDialogPlugin()
        {
            Interlocked.Increment(ref _instances);
            // Only the first construction, or the first after the last finalizer nulled them,
            // creates the map and mutex; later instances reuse them.
            if (_SeiMap == null)
            {
                _SeiMap = new Dictionary<string, string>();
            }
            if (_dictMutex == null)
            {
                _dictMutex = new Mutex();
            }

            // Online, values come from the Smart Client property store; offline, they come from
            // the file that Export writes.
            if (!EnvironmentManager.Instance.SmartClientInOfflineMode)
            {
                LoadProperties(loadAll: false);
            }
            else
            {
                // Path is built from the application base directory, one level up, in the Data
                // folder.
                string xmlFile = AppDomain.CurrentDomain.BaseDirectory + @"..\Data\IxdalinDeawarpingOptions.xml";
                if (File.Exists(xmlFile))
                {
                    string xmlStr = File.ReadAllText(xmlFile);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);
                    // Restores the exported properties so the GetProperty calls below read them.
                    Deserialize(doc.DocumentElement);
                    doc = null;

                }
                else
                {
                    // Without the file the options below fall back to their defaults.
                    MessageBox.Show(null, "Config data for the SelmeTia not found", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            try
            {
                // Convert.ToBoolean accepts "True"/"False" in any case, matching bool.ToString in
                // DumpProperties; other text throws FormatException and the catch applies the
                // default.
                string str  = GetProperty(propUseGPU);
                if (str==null)
                {
                    UseGPU = true;
                }
                else
                {
                    UseGPU = Convert.ToBoolean(str);
            }
            }
            catch
            {
                UseGPU = true;
            }

            try
            {
                // A missing value means PNG (true), but an unparsable one means false.
                string str = GetProperty(propFormat);
                if (str==null)
                {
                    UsePNG = true;
                }
                else
                {
                    UsePNG = Convert.ToBoolean(str);
                }
            }
            catch
            {
                UsePNG = false;
            }

            try
            {
                string str = GetProperty(propWarnings);
                if(str==null)
                {
                    DisableWarnings = false;
                }
                else
                {
                    DisableWarnings = Convert.ToBoolean(str);
                }
            }
            catch
            {
                DisableWarnings = false;
            }

            // Null if never stored; passed to the user control unchanged.
            SnapshotPath = GetProperty(propSnapPath);

            // A key the shared map already holds takes the stored value.
            ICollection keys = GetPropertyKeys();
            if (keys != null)
            {
                //Load all SEI strings
                foreach (string s in keys)
                {
                    // Matches on Contains; keys built by SetCameraSEI start with the prefix, so
                    // they are all picked up.
                    if (s.Contains(propSeiString))
                    {
                        var val = GetProperty(s);
                        _SeiMap[s] = val;
                    }
                }
            }
        }

        public override OptionsDialogUserControl GenerateUserControl()
        {
            // Each call replaces the stored control, and SaveChanges reads only the most recent
            // one.
            _userControl = new BDewarping_OptionsUserControl
            {
                SnapshotPath = SnapshotPath,
                UseGPU = UseGPU,
                UsePNG = UsePNG,
                DisableWarnings = DisableWarnings
            };

            return _userControl;
        }

        /// <summary>
        /// xmlPath is a folder; the file name is appended after a backslash and CreateText
        /// overwrites any existing file. DumpProperties runs first so the serialized node holds the
        /// current values.
        /// </summary>
        public void Export(string xmlPath)
        {
            DumpProperties();
            using (var writer = File.CreateText(xmlPath + @"\IxdalinDeawarpingOptions.xml"))
            {
                writer.WriteLine(SerializeToXmlNode().OuterXml);

            }
        }
        public override void Close()
        {
            // Persists the statics as they stand; dialog edits reach them only through
            // SaveChanges.
            DumpProperties();

            _userControl = null;
        }
        private void DumpProperties()
        {
            SetProperty(propUseGPU, UseGPU.ToString());
            SetProperty(propSnapPath, SnapshotPath);
            SetProperty(propFormat, UsePNG.ToString());
            SetProperty(propWarnings, DisableWarnings.ToString());


            // The map is null after the last instance was finalized; then the properties are set
            // but SaveProperties is not called.
            if (_SeiMap != null)
            {
                _dictMutex.WaitOne();
                foreach (KeyValuePair<string, string> pair in _SeiMap)
                {
                    SetProperty(pair.Key, pair.Value);
                }
                _dictMutex.ReleaseMutex();

                SaveProperties(false);
            }

        }
        public override Guid Id
        {
            get { return new Guid("36A69E0D-D7B2-423A-9384-5911C754CD25"); }
        }

        public override void Init()
        {

        }

        /// <summary>
        /// This name appears in the file/optionsdialog menu
        /// </summary>
        public override string Name
        {
            get { return "WelriZa"; }
        }

        /// <summary>
        /// Save changes
        /// </summary>
        public override bool SaveChanges()
        {
            // With no generated control the statics stay as they are; the result is true either
            // way.
            if (_userControl != null)
            {
                SnapshotPath = _userControl.SnapshotPath;
                UseGPU = _userControl.UseGPU;
                UsePNG = _userControl.UsePNG;
                DisableWarnings = _userControl.DisableWarnings;


            }


            // Dropped so a later SaveChanges without a new control does not apply stale edits.
            _userControl = null;
            return true;
        }
        internal static string GetCameraSEI(Guid CamId)
        {
            string val;
            _dictMutex.WaitOne();
            // Leaves val null when the camera has no entry.
            _SeiMap.TryGetValue(propSeiString + CamId.ToString(), out val);
            _dictMutex.ReleaseMutex();
            return val;
        }
        internal static void SetCameraSEI(Guid CamId, string value)
        {
            _dictMutex.WaitOne();
            // Remove then Add replaces any earlier value; Add alone throws ArgumentException on a
            // duplicate key.
            _SeiMap.Remove(propSeiString + CamId.ToString());
            _SeiMap.Add(propSeiString + CamId.ToString(), value);
            _dictMutex.ReleaseMutex();
        }
    }
}
