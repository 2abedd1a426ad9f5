/*
 * Shows one camera's fisheye video dewarped inside a view item, in live mode through
 * BitmapLiveSource events and in playback through a background fetch thread that pulls frames from
 * a BitmapVideoSource. The RGB32 plane of each frame goes through doProcessing into a DSDK_AIO
 * transform. In GPU mode the transform renders onto the _dewarperStage window handle; in CPU mode
 * it dewarps into a bitmap shown in _pictureBoxStage, with sizes rounded down to multiples of 4.
 * doTransformInit creates the transform lazily and closeTransform tears it down, with
 * _transformMutex guarding creation, teardown and config changes across the UI thread, the fetch
 * thread and live events. The dewarper's PTZ state is kept as a base64 blob in preset 0 of the
 * view item manager, loaded when the transform starts and saved when it closes or the item closes.
 * Init must follow construction to register receivers and start the fetch thread, and Close stops
 * them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Live;
using VideoOS.Platform.Data;
using VideoOS.Platform.Util;
using Ixdalin_MIP_CommonLib;
using Ixdalin_GPUDewarperAIO_dotNet;
using Drawing = System.Drawing;
using Message = VideoOS.Platform.Messaging.Message;

namespace WelriZa.Client
{
    /// <summary>
    /// An instance of this class will be created for each ViewItem in a View.
    /// </summary>
    /// <remarks>
    /// One or more instances of the corresponding ViewItemPlugin class will be created before 
    /// instantiating this class.
    /// </remarks>
    public class BDewarping_ViewItemUserControl : ViewItemUserControl
    {
        /// <summary>
        /// Three-valued camera classification; NOT_SET, the first member, is the default value of a
        /// field of this type.
        /// </summary>
        enum IXDALINCam { NOT_SET, IS_IXDALIN, NOT_IXDALIN }

        /// <summary>
        /// Single-step playback requests, set by PlaybackCommandHandler and served once by the
        /// fetch loop; None means nothing is pending.
        /// </summary>
        enum MyPlayCommand { None, Start, End, NextSequence, PrevSequence, NextFrame, PrevFrame }

        /// <summary>
        /// Shared by all instances; builds the command strings that the Get_Camera methods post to
        /// the camera driver.
        /// </summary>
        private static RcpCommand _RcpCommand = new RcpCommand();
        /// <summary>
        /// Counts constructed controls: the constructor increments it and the finalizer decrements
        /// it, so a closed control still counts until it has been collected and finalized.
        /// </summary>
        private static int _count = 0;

        /// <summary>
        /// These delegate types match doProcessing, doTransformInit, ShowGPUStage and ShowError, so
        /// each of those methods can re-post itself to the UI thread when it is called from the
        /// fetch thread or a live event.
        /// </summary>
        private delegate int doProcessingDelegate(IntPtr scan0, int width, int height, int stride);

        private delegate void doTransformInitDelegate();

        private delegate void ShowGPUStageDelegate(bool showStage);

        private delegate void ShowErrorDelegate(string errorText, string errorText2);

        /// <summary>
        /// Source of the selected camera, its Mounting and Model strings and the presets; Close
        /// sets it to null, so any callback that arrives after Close and touches it throws.
        /// </summary>
        private BDewarping_ViewItemManager _viewItemManager;

        private VideoOS.Platform.Item _selectedItem;
        /// <summary>
        /// Current playback source. Only the fetch thread installs it, closes it or replaces it,
        /// apart from the final close when that thread exits.
        /// </summary>
        private BitmapVideoSource _bitmapVideoSource;
        /// <summary>
        /// Hand-over slot: the UI thread puts a new source here under the lock, and the fetch
        /// thread swaps it into _bitmapVideoSource and calls Init. Error paths also put the failing
        /// source back here so that it is initialized again after a pause.
        /// </summary>
        private BitmapVideoSource _bitmapVideoSourceNext;
        private BitmapLiveSource _bitmapLiveSource;
        /// <summary>
        /// Playback direction: "Stop", "Forward" or "Reverse". In "Stop" the fetch loop calls GoTo
        /// with "Reverse" before each fetch, and resize or scroll requests a redisplay of the shown
        /// frame.
        /// </summary>
        private string _mode = "Stop";
        private readonly object _bitmapVideoSourceNextLock = new object();
        private ushort _errorCount;
        /// <summary>
        /// Frame counter for the CPU path that drives the periodic GC.Collect in doProcessing.
        /// </summary>
        private ushort _doProcessingCount;
        /// <summary>
        /// Time of the last frame drawn. Its initial value is MinValue, so the first fetched frame
        /// always counts as new.
        /// </summary>
        private DateTime _currentShownTime = DateTime.MinValue;
        /// <summary>
        /// Forces the next fetch and draw even when the requested time equals the shown one. Mouse
        /// input, view mode changes, preset selection and resize all set it, and ShowBitmap2 clears
        /// it when it draws.
        /// </summary>
        private bool _redisplay;
        /// <summary>
        /// _stopPlayback makes the fetch loop close its source. _stopLive makes live frames be
        /// dropped until a new live session clears it.
        /// </summary>
        private bool _stopPlayback;
        private bool _stopLive;
        /// <summary>
        /// Tokens returned by RegisterReceiver, kept so that RemoveApplicationEventListeners can
        /// unregister exactly these handlers.
        /// </summary>
        private object _playbackTimeReceiver, _playbackCommandReceiver, _modeChangedReceiver, _themeChangedReceiver, _ptzContextReceiver, _snapshotReceiver;
        /// <summary>
        /// Guards creation, teardown and config changes of _transform. Each wait is bounded (10 to
        /// 1000 ms), and on a timeout the guarded work is skipped rather than queued.
        /// </summary>
        private readonly Mutex _transformMutex = new Mutex();
        /// <summary>
        /// Stays null until doTransformInit creates it. closeTransform, Close and Dispose set it
        /// back to null, and a failed Init leaves it null so that a later frame tries again.
        /// </summary>
        private DSDK_AIO _transform = null;
        /// <summary>
        /// While true, OpenPlaybackSession and live frames do not create a transform;
        /// closeTransform clears it.
        /// </summary>
        private bool _errorRecoveryNeeded = false;
        /// <summary>
        /// Requests one more SetPTZConfig after the first frame has been fed to the transform. Init
        /// sets it and doProcessing clears it.
        /// </summary>
        private bool _setPTZConfigAgain = true;

        /// <summary>
        /// Serialized dewarper state. GetPTZConfig writes into it, and loading a preset replaces it
        /// with the decoded bytes, so its length then equals the decoded length.
        /// </summary>
        private byte[] m_dewarperConfig;
        /// <summary>
        /// Derived from the manager's Mounting string in doTransformInit and passed to the
        /// transform's Init.
        /// </summary>
        private E_AIOD_CameraMounting m_cameraMounting;

        /// <summary>
        /// SEI configuration bytes from the options dialog. A length of 1 is the "none" state, a
        /// live session creates the transform up front only when it holds more than 4 bytes, and
        /// null (after Close) makes RetrieveSeiConfigFromOptions do nothing.
        /// </summary>
        private byte[] _seiArray;
        /// <summary>
        /// Fixed at construction from the options, so a change of the GPU option affects only
        /// controls created afterwards.
        /// </summary>
        private readonly bool _useGPU;

        /// <summary>
        /// Pause of the fetch loop in milliseconds per pass. ModeHandler sets 10 in each handled
        /// mode; a value above 100 would add a further 400 ms per pass.
        /// </summary>
        private int _sleepTime = 10;
        private MyPlayCommand _nextCommand = MyPlayCommand.None;
        private object _driverResponseReceiver;
        /// <summary>
        /// Ends the fetch loop. Only Close sets it.
        /// </summary>
        private bool _stop = false;
        private global::System.Threading.Thread _fetchThread = null;
        /// <summary>
        /// Playback time waiting to be fetched, where MinValue means none. The latest writer wins:
        /// the playback time handler, resize, scroll and ShowBitmap all write it.
        /// </summary>
        private DateTime _nextToFetchTime = DateTime.MinValue;
        /// <summary>
        /// Time information last sent for this item. Its PreviousTime and NextTime bound the span
        /// in which the shown frame stays valid, so ShowBitmap skips drawing frames whose time lies
        /// inside that span.
        /// </summary>
        private PlaybackTimeInformationData _currentTimeInformation;
        /// <summary>
        /// True while a fetched frame is being drawn, which stops the fetch loop from starting
        /// another request.
        /// </summary>
        private bool _requestInProgress = false;
        /// <summary>
        /// A pending playback resolution taken from the picture box. The fetch thread applies it,
        /// because the source size may only be changed on that thread.
        /// </summary>
        private int _newWidth, _newHeight;
        private bool _setResolution = false;



        /// <summary>
        /// Initializes a new instance of the BDewarping_ViewItemUserControl class.
        /// </summary>
        /// <param name="viewItemManager">Reference to the ViewItemManager object</param>
        public BDewarping_ViewItemUserControl(BDewarping_ViewItemManager viewItemManager)
        {
            // Interlocked is used because the finalizer, which decrements the count, runs on the
            // finalizer thread.
            Interlocked.Increment(ref _count);

            _viewItemManager = viewItemManager;
            InitializeComponent();

            // do theming
            ClientControl.Instance.RegisterUIControlForAutoTheming(panelMain);
            ClientControl.Instance.RegisterUIControlForAutoTheming(_presetsMenuStrip);
            ClientControl.Instance.RegisterUIControlForAutoTheming(_labelCamName);
            // The GPU path shows the views button, since its view modes are offered only there.
            if (BDewarping_OptionsDialogPlugin.UseGPU == true)
            {
                // switch to GPU-based implementation
                _btnViews.Visible = true;
                _pictureBoxArrowDown.Visible = true;
                _useGPU = true;
            }
            else
            {
                // switch to CPU-based implementation
                _btnViews.Visible = false;
                _pictureBoxArrowDown.Visible = false;
                _useGPU = false;

                // The CPU dewarp needs dimensions that are multiples of 4; integer division rounds
                // down, for example 643x365 becomes 640x364.
                _pictureBoxStage.Width = (_pictureBoxStage.Width / 4) * 4;
                _pictureBoxStage.Height = (_pictureBoxStage.Height / 4) * 4;
            }
            // The view mode menu starts hidden; _btnViews_Click toggles it.
            _panelViews.Visible = false;

            _errorCount = 0;

            // 5120-byte buffer for GetPTZConfig. Close encodes its current contents into preset 0
            // even when no transform has ever filled it.
            m_dewarperConfig = new byte[5120];
            
            _errorRecoveryNeeded = false;

            _doProcessingCount = 0;
            _transform = null;    

            // Registered here rather than in SetUpApplicationEventListeners, so it lives from
            // construction until Close unregisters it.
            _driverResponseReceiver = EnvironmentManager.Instance.RegisterReceiver(DriverResponseHandler, new MessageIdFilter("Control.DriverResponse"));
        }

        /// <summary>
        /// Filters driver replies: only a successful reply with a response, whose SyncObject is an
        /// FQID with the selected camera's ObjectId, passes every check. The handler returns null
        /// on every path.
        /// </summary>
        private object DriverResponseHandler(Message message, FQID destination, FQID sender)
        {
            // Reached when a reply arrives after Close has cleared the manager; the reply is
            // logged and ignored.
            if (_viewItemManager == null)
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(false, BDewarping_Definition.StaticName + ": Transform", "Received message response without ViewItemManager Object");
                return null;
            }

            DriverResponseData response = (message.Data as DriverResponseData);
            FQID sync = response.SyncObject as FQID;
            if (sync == null)
            {
                return null;
            }

            if (response == null)
            {
                return null;
            }

            if (response.Success == false)
            {
                return null;
            }

            // Matching on ObjectId lets several view items share the message bus, because each one
            // keeps only the replies for its own camera.
            if (sync.ObjectId != _viewItemManager.SelectedCamera.FQID.ObjectId)
            {
                return null;
            }

            if (response.Response == null)
            {
                return null;
            }

            if (_viewItemManager.SelectedCamera.FQID != null)
            {
                var responseString = response.Response;
            }
            return null;
        }

        /// <summary>
        /// Fire-and-forget: the camera's answer comes back asynchronously through
        /// DriverResponseHandler. A null camera posts nothing.
        /// </summary>
        private void Get_CameraTypeOnFQID(FQID currentCamera)
        {
            if (currentCamera != null)
            {
                // Every query is posted to the camera itself with the camera FQID as SyncObject,
                // so DriverResponseHandler can match the answer to this item.
                string command = _RcpCommand.GetRcpCommand("GET_CAMERA_TYPE", 0).getCmd("");
                
                EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message
                    ("Control.DriverCommand",
                    new DriverCommandData()
                    {
                        Command = RcpCommand.IxdalinGetCommand,
                        Parameter = command,
                        SyncObject = currentCamera
                    }), currentCamera);
            }
        }

        /// <summary>
        /// Same request pattern as Get_CameraTypeOnFQID, for the GET_CAMERA_ORIENT query.
        /// </summary>
        private void Get_CameraOrientation(FQID currentCamera)
        {
            if (currentCamera != null)
            {
                string command = _RcpCommand.GetRcpCommand("GET_CAMERA_ORIENT", 0).getCmd("");
                EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message
                    ("Control.DriverCommand",
                    new DriverCommandData()
                    {
                        Command = RcpCommand.IxdalinGetCommand,
                        Parameter = command,
                        SyncObject = currentCamera
                    }), currentCamera);
            }
        }

        /// <summary>
        /// Same request pattern as Get_CameraTypeOnFQID, for the GET_CAMERA_LENS query.
        /// </summary>
        private void Get_CameraLens(FQID currentCamera)
        {
            if (currentCamera != null)
            {
                string command = _RcpCommand.GetRcpCommand("GET_CAMERA_LENS", 0).getCmd("");

                EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message
                    ("Control.DriverCommand",
                    new DriverCommandData()
                    {
                        Command = RcpCommand.IxdalinGetCommand,
                        Parameter = command,
                        SyncObject = currentCamera
                    }), currentCamera);
            }
        }


        /// <summary>
        /// Releases allocated resources, invoked by destructor.
        /// </summary>
        ~BDewarping_ViewItemUserControl()
        {
            // The finalizer only maintains the instance count; the transform and the sessions are
            // released in Close and Dispose.
            Interlocked.Decrement(ref _count);
        }

        /// <summary>
        /// Reads the static count maintained by the constructor and the finalizer.
        /// </summary>
        public static uint InstanceCount()
        {
            return (uint)_count;
        }

        /// <summary>
        /// Called once from Init and mirrored by RemoveApplicationEventListeners in Close. The
        /// stage panel and the picture box inside it share the mouse handlers, because either one
        /// can be on top: the picture box while CPU frames or status text are shown, the panel
        /// while GPU output is rendered.
        /// </summary>
        private void SetUpApplicationEventListeners()
        {
            _viewItemManager.PropertyChangedEvent += ViewItemManagerPropertyChangedEvent;

            _dewarperStage.MouseDown += _dewarperStage_MouseDown;
            _dewarperStage.MouseUp += _dewarperStage_MouseUp;
            _dewarperStage.MouseMove += _dewarperStage_MouseMove;
            _dewarperStage.MouseWheel += _dewarperStage_MouseWheel;

            _pictureBoxStage.MouseDown += _dewarperStage_MouseDown;
            _pictureBoxStage.MouseUp += _dewarperStage_MouseUp;
            _pictureBoxStage.MouseMove += _dewarperStage_MouseMove;
            _pictureBoxStage.MouseWheel += _dewarperStage_MouseWheel;

            // Filtering on WindowInformation limits playback time and command messages to the
            // playback controller of this item's window.
            _playbackTimeReceiver = VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(PlaybackTimeChangedHandler, new PlaybackControllerFilter("SmartClient.PlaybackCurrentTimeIndication", WindowInformation));
            _playbackCommandReceiver = VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(PlaybackCommandHandler, new PlaybackControllerFilter("SmartClient.PlaybackIndication", WindowInformation));
            _modeChangedReceiver = VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(ApplicationModeChangedMessage, new WindowFilter(MessageId.System.ModeChangedIndication, WindowInformation));
            _themeChangedReceiver = VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
            // The preset context and snapshot messages reach every item; their handlers check that
            // the click point lies inside this control.
            _ptzContextReceiver = VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(PTZContextRequest, new MessageIdFilter(CommunicationMessage.ptz_presets_context));
            _snapshotReceiver = VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(SnapshotRequest, new MessageIdFilter(CommunicationMessage.dewarping_snapshot));
        }

        /// <summary>
        /// Must remove exactly what SetUpApplicationEventListeners added. Each token is set to null
        /// after unregistering.
        /// </summary>
        private void RemoveApplicationEventListeners()
        {
            _viewItemManager.PropertyChangedEvent -= ViewItemManagerPropertyChangedEvent;

            _dewarperStage.MouseDown -= _dewarperStage_MouseDown;
            _dewarperStage.MouseUp -= _dewarperStage_MouseUp;
            _dewarperStage.MouseMove -= _dewarperStage_MouseMove;
            _dewarperStage.MouseWheel -= _dewarperStage_MouseWheel;

            _pictureBoxStage.MouseDown -= _dewarperStage_MouseDown;
            _pictureBoxStage.MouseUp -= _dewarperStage_MouseUp;
            _pictureBoxStage.MouseMove -= _dewarperStage_MouseMove;
            _pictureBoxStage.MouseWheel -= _dewarperStage_MouseWheel;

            EnvironmentManager.Instance.UnRegisterReceiver(_playbackTimeReceiver);
            _playbackTimeReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_playbackCommandReceiver);
            _playbackCommandReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_modeChangedReceiver);
            _modeChangedReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_themeChangedReceiver);
            _themeChangedReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_ptzContextReceiver);
            _ptzContextReceiver = null;
            EnvironmentManager.Instance.UnRegisterReceiver(_snapshotReceiver);
            _snapshotReceiver = null;
        }

        #region Standard overrides

        /// <summary>
        /// Called when after the user control has been allocated (after the constructor).
        /// Include application initialization code for the user control here.
        /// </summary>
        public override void Init()
        {
            // The first frame drawn after Init applies the stored PTZ config once more.
            _setPTZConfigAgain = true;

            SetUpApplicationEventListeners();

            // A one-byte SEI array is the "none" state. It must be non-null here, or
            // RetrieveSeiConfigFromOptions would return without reading the options.
            _seiArray = new byte[1];

            // A default Thread is a foreground thread, so it keeps running until Close sets _stop.
            _fetchThread = new Thread(BitmapFetchThread);
            _fetchThread.Start();

            // Opens the live or playback session that fits the window's current mode.
            ModeHandler(WindowInformation.Mode);

            // check if a camera is already selected
            if ( _viewItemManager.SelectedCamera != null)
            {
                // Applies preset 0 and the caption for a camera that was already chosen before
                // Init.
                ViewItemManagerPropertyChangedEvent(null, null);
            }
        }

        /// <summary>
        /// Creates the transform if there is none and loads preset 0's config into it. It runs on
        /// the UI thread, because Init takes the _dewarperStage window handle. Invoke waits until
        /// it finishes, so a caller holding _transformMutex keeps holding it across the whole init.
        /// </summary>
        private void doTransformInit()
        {
            if (this.InvokeRequired)
            {
                Invoke(new doTransformInitDelegate(doTransformInit));
                return;
            }
            _doProcessingCount = 0;

            var currentState = _viewItemManager.SelectedCamera;

            VideoOS.Platform.EnvironmentManager.Instance.Log(false, BDewarping_Definition.StaticName + ": Transform", "View Item Manager Mounting: " + _viewItemManager.Mounting);
            // Mounting text is matched in this order: "Floor" gives INT_CEILING, "Wall" gives
            // WALL, and anything else gives CEILING. A string containing both "Floor" and "Wall"
            // therefore maps to INT_CEILING.
            if (_viewItemManager.Mounting.Contains("Floor"))
            {
                m_cameraMounting = E_AIOD_CameraMounting.INT_CEILING;
            }
            else if (_viewItemManager.Mounting.Contains("Wall"))
            {
                m_cameraMounting = E_AIOD_CameraMounting.WALL;
            }
            else
            {
                m_cameraMounting = E_AIOD_CameraMounting.CEILING;
            }

            // Autodetect camera model by using the Model information of the Plugin Configuration File.
            E_AIOD_CameraModel model = E_AIOD_CameraModel.FC;

            // A model string containing "180" selects RPZ, one containing "7000" selects FD7, and
            // anything else stays FC. EnablePanoramicViews is passed false for RPZ and for wall
            // mounting, and true otherwise.
            if (_viewItemManager.Model.Contains("180"))
            {
                model = E_AIOD_CameraModel.RPZ;
                EnablePanoramicViews(false);

            } else
            {
                if (_viewItemManager.Model.Contains("7000"))
                {
                    // Fixed Dome
                    model = E_AIOD_CameraModel.FD7;
                }

                if (m_cameraMounting == E_AIOD_CameraMounting.WALL)
                {
                    EnablePanoramicViews(false);

                } else
                {
                    EnablePanoramicViews(true);
                }
            }

            VideoOS.Platform.EnvironmentManager.Instance.Log(false, BDewarping_Definition.StaticName + ": Transform", "Mounting enum: " + m_cameraMounting.ToString());

            // An existing transform is reused, so a changed mounting or model takes effect only
            // after closeTransform has destroyed it.
            if (_transform == null)
            {
                // GPU Renderer Init Vars
                _transform = new DSDK_AIO(_useGPU);
                
                if (_useGPU == true)
                {
                    // The GPU renderer loads its content from a "content" folder next to the
                    // plug-in assembly.
                    string dllLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\content\\";
                    _transform.SetContentPath(dllLocation);
                }

                try
                {
                    // When Init returns false or throws, the item shows an error and is reset,
                    // leaving _transform null, so the next frame calls doTransformInit again.
                    if (!_transform.Init(_dewarperStage.Handle, E_AIOD_DewarpingMode.E_AIOD_DM_FISHEYE, model, m_cameraMounting))
                    {
                        ShowError("Error while initializing the dewarping component.", string.Empty);
                        closeTransform();
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any exception from Init, an access violation too, resets the transform.
                    ShowError("Error while initializing the dewarping component.", string.Empty);
                    closeTransform();
                    return;
                }
            }

            // Preset 0 holds the dewarper state. An empty Config leaves the library's defaults in
            // place.
            Preset preset = _viewItemManager.GetPreset(0);

            // receiving dewarper config from xprotect, gpudewarper::Init() and getptz config first
            if (!string.IsNullOrEmpty(preset.Config))
            {
                m_dewarperConfig = Convert.FromBase64String(preset.Config);
                _transform.SetPTZConfig(m_dewarperConfig);
            }
        }

        /// <summary>
        /// Saves the transform's PTZ state into preset 0 and then destroys the transform, all under
        /// the mutex with a 1 s wait. If the wait times out, nothing is saved or destroyed and only
        /// the garbage collection below runs.
        /// </summary>
        private void closeTransform()
        {
            try
            {
                if (_transformMutex.WaitOne(1000))
                {
                    if (_transform != null)
                    {
                        Preset preset = _viewItemManager.GetPreset(0);
                        if (_transform.IsInit())
                        {
                            _transform.GetPTZConfig(m_dewarperConfig);

                            preset.Config = Convert.ToBase64String(m_dewarperConfig);

                            _viewItemManager.SetPreset(preset, 0);
                            preset = null;
                        }
                        // Returns the SEI array to the one-byte "none" state; OpenLiveSession
                        // reads it again from the options.
                        Array.Resize(ref _seiArray, 1);
                        

                        // Destroy and Dispose run only for an initialized transform; one that is
                        // not initialized is simply dropped.
                        if (_transform.IsInit())
                        {
                            _transform.Destroy();
                            _transform.Dispose();
                        }

                        _transform = null;
                    }
                    // Clears the recovery flag, so that the next frame may create a new transform.
                    _errorRecoveryNeeded = false;
                    _transformMutex.ReleaseMutex();
                }
            }
            catch (Exception)
            {
                _transformMutex.ReleaseMutex();
            }

            // Forces collection and waits for pending finalizers after teardown. This runs even
            // when the mutex wait timed out.
            GC.Collect();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Shutdown order: save the PTZ state into preset 0, raise the stop flags, close both
        /// sessions, remove the listeners, destroy the transform, unregister the driver receiver,
        /// and finally drop the buffers and the manager. The transform is torn down here without
        /// taking _transformMutex.
        /// </summary>
        public override void Close()
        {
            Preset preset = _viewItemManager.GetPreset(0);
            // save ptz config?
            if (_transform != null)
            { 
                if (_transform.IsInit())
                {
                    _transform.GetPTZConfig(m_dewarperConfig);
                }
            }

            // Preset 0 is written even without a transform; the buffer then holds whatever it last
            // contained.
            preset.Config = Convert.ToBase64String(m_dewarperConfig);

            _viewItemManager.SetPreset(preset, 0);

            // _stop ends the fetch loop, and the thread closes any source it still holds on its
            // way out.
            _stop = true;
            _stopLive = true;
            _stopPlayback = true;

            CloseLiveSession();
            ClosePlaybackSession();
            
            RemoveApplicationEventListeners();

            if (_transform != null)
            {
                if (_transform.IsInit())
                {
                    _transform.Destroy();
                    _transform.Dispose();
                }
                _transform = null;
            }
            EnvironmentManager.Instance.UnRegisterReceiver(_driverResponseReceiver);
            _driverResponseReceiver = null;

            // Later callbacks that reach these nulled fields throw; inside the fetch thread such
            // exceptions are caught by its outer handler.
            m_dewarperConfig = null;
            _seiArray = null;
            _viewItemManager = null;

        }

        /// <summary>
        /// The view item always shows the client toolbar.
        /// </summary>
        public override bool ShowToolbar
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region PlaybackHandling

        /// <summary>
        /// The message data is the new playback time. It is only stored here, and the fetch thread
        /// serves it; a newer time replaces one that has not been fetched yet.
        /// </summary>
        private object PlaybackTimeChangedHandler(Message message, FQID dest, FQID sender)
        {
            _nextToFetchTime = (DateTime)message.Data;
            return null;
        }

        /// <summary>
        /// Maps the playback controller's commands: the step commands set _nextCommand, which the
        /// fetch thread serves once, and the play commands set _mode. Unknown commands are ignored,
        /// and a newer step replaces one still pending.
        /// </summary>
        private object PlaybackCommandHandler(Message message, FQID dest, FQID sender)
        {
            PlaybackCommandData pcd = message.Data as PlaybackCommandData;
            if (pcd != null)
            {
                switch (pcd.Command)
                {
                    case "Begin":
                        _nextCommand = MyPlayCommand.Start;
                        break;
                    case "End":
                        _nextCommand = MyPlayCommand.End;
                        break;
                    case "Previous":
                        _nextCommand = MyPlayCommand.PrevFrame;
                        break;
                    case "Next":
                        _nextCommand = MyPlayCommand.NextFrame;
                        break;
                    case "PreviousSequence":
                        _nextCommand = MyPlayCommand.PrevSequence;
                        break;
                    case "NextSequence":
                        _nextCommand = MyPlayCommand.NextSequence;
                        break;
                    case "PlayForward":
                    case "Play":
                        _mode = "Forward";
                        break;
                    case "PlayReverse":
                        _mode = "Reverse";
                        break;
                    case "PlayStop":
                        _mode = "Stop";
                        break;
                    default:
                        break;
                }
            }
            return null;
        }


        #endregion

        #region ModeHandling
        /// <summary>
        /// A mode change closes any open session and reopens the one for the new mode.
        /// </summary>
        private object ApplicationModeChangedMessage(Message message, FQID destination, FQID sender)
        {
            ModeHandler((Mode)message.Data);
            return null;
        }

        /// <summary>
        /// Assigning Selected to itself runs the setter again, so the caption font is reapplied
        /// after a theme change.
        /// </summary>
        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            Selected = Selected;

            return null;
        }

        /// <summary>
        /// The message carries a screen point. The preset menu opens only when that point lies
        /// strictly inside the rectangle built from PointToScreen(Location) and the control's Width
        /// and Height; points on the edges are excluded.
        /// </summary>
        private object PTZContextRequest(Message message, FQID destination, FQID source)
        {
            Point clickPoint = (Point)message.Data;
            Point point = PointToScreen(Location);
            if (clickPoint.X < (point.X + Width) && clickPoint.X > point.X && clickPoint.Y < (point.Y + Height) && clickPoint.Y > point.Y)
            {
                presetsContextMenu(clickPoint);
            }

            return null;
        }

        /// <summary>
        /// Closes whatever session is open, then resets _mode to "Stop" and opens the session for
        /// the new mode. Setup mode opens nothing. For example, switching from playback to live may
        /// wait up to about 1.2 s in ClosePlaybackSession before the live source opens.
        /// </summary>
        private void ModeHandler(Mode newMode)
        {
            if (_bitmapVideoSource != null)
            {
                ClosePlaybackSession();
            }

            if (_bitmapLiveSource != null)
            {
                CloseLiveSession();
            }

            _mode = "Stop"; // Default

            switch (newMode)
            {
                case Mode.ClientSetup:
                    _sleepTime = 10;
                    break;
                case Mode.ClientPlayback:
                    _mode = "Forward"; // Playback modes default
                    OpenPlaybackSession();
                    _sleepTime = 10;
                    break;
                case Mode.ClientLive:
                    OpenLiveSession();
                    _sleepTime = 10;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Playback
        /// <summary>
        /// Loads the camera's SEI configuration, stored in the options as base64 under the camera's
        /// ObjectId. An empty or undecodable value gives the one-byte "none" state, and a null
        /// array means the control is closed, so nothing is read.
        /// </summary>
        private void RetrieveSeiConfigFromOptions()
        {
            if (_seiArray == null)
            {
                return;
            }

            string sei = BDewarping_OptionsDialogPlugin.GetCameraSEI(_viewItemManager.SelectedCamera.FQID.ObjectId);
            if (string.IsNullOrEmpty(sei))
            {
                Array.Resize(ref _seiArray, 1);
                return;
            }

            try
            {
                _seiArray = Convert.FromBase64String(sei);
            }
            catch (Exception)
            {
                Array.Resize(ref _seiArray, 1);
            }

        }

        /// <summary>
        /// Starts playback: it creates the transform if needed (1 s mutex wait, skipped while
        /// _errorRecoveryNeeded is set), applies the PTZ config and queues a new source for the
        /// fetch thread. The source starts at size 0x0, and OnResizePictureBox supplies the real
        /// size later through _setResolution.
        /// </summary>
        private void OpenPlaybackSession()
        {
            if (_viewItemManager.SelectedCamera != null)
            {
                _selectedItem = Configuration.Instance.GetItem(_viewItemManager.SelectedCamera.FQID);
                if (_selectedItem != null)
                {
                    if (_transform == null)
                    {
                        RetrieveSeiConfigFromOptions();
                        if (!_errorRecoveryNeeded && _transformMutex.WaitOne(1000))
                        {
                            doTransformInit();
                            _transformMutex.ReleaseMutex();
                        }
                    }

                    if (_transform != null && _transform.IsInit())
                    {
                        _transform.SetPTZConfig(m_dewarperConfig);
                    }
                    _labelCamName.Text = _selectedItem.Name;
                    lock (_bitmapVideoSourceNextLock)
                    {
                        _bitmapVideoSourceNext = new BitmapVideoSource(_selectedItem);
                        _bitmapVideoSourceNext.Width = 0;
                        _bitmapVideoSourceNext.Height = 0;
                        _bitmapVideoSourceNext.SetKeepAspectRatio(true, true);
                        // NOTE: This cannot be here. Size must apply only on task thread.
                    }
                    // Requests the current UTC time, so a frame appears before the first playback
                    // time message arrives.
                    _nextToFetchTime = DateTime.UtcNow;
                    // Must become false, or the fetch loop would close the newly installed source
                    // on its next pass.
                    _stopPlayback = false;
                }
            }
        }

        /// <summary>
        /// Asks the fetch thread to close the source, then polls every 100 ms until it is gone.
        /// Post-increment lets old counts 0 to 10 continue, so it gives up after the 12th sleep,
        /// about 1.2 s.
        /// </summary>
        private void ClosePlaybackSession()
        {
            _stopPlayback = true; // Let task fetching take down the BitmapVideoSource
            int waitCount = 0;

            while (_bitmapVideoSource != null)
            {
                System.Threading.Thread.Sleep(100);
                if (waitCount++ > 10)
                    break; // Dont take too long, drop bitmapVideoSource if the above thread is not stopping it.
            }
        }

        /// <summary>
        /// Created here instead of toolbar plugin, to keep all init and destroying of the transform to one thread. 
        /// </summary>
        private void OpenLiveSession()
        {
            // Starts live viewing. The transform is created up front only when the mutex is free
            // within 10 ms and the SEI config is longer than 4 bytes; otherwise the first live
            // frame creates it.
            if (_viewItemManager.SelectedCamera != null)
            {
                try
                {
                    _selectedItem = Configuration.Instance.GetItem(_viewItemManager.SelectedCamera.FQID);
                    if (_selectedItem != null)
                    {

                        // Status text that stays visible until the first dewarped frame replaces
                        // it.
                        ShowError("Initializing connection.", string.Empty);

                        if (_transformMutex.WaitOne(10))
                        {
                            if (_seiArray != null)
                            {
                                RetrieveSeiConfigFromOptions();
                                if (_seiArray.Length > 4)
                                {
                                    doTransformInit();
                                }
                            }
                            _transformMutex.ReleaseMutex();
                        }

                        // RGB32 matches the color format that doProcessing passes to AddFrame. A
                        // size of 0x0 with the aspect ratio kept leaves the frame size to the
                        // source.
                        _bitmapLiveSource = new BitmapLiveSource(_selectedItem, BitmapFormat.RGB32);
                        _bitmapLiveSource.LiveContentEvent += BitmapLiveSourceLiveContentEvent;
                        _bitmapLiveSource.Width = 0;
                        _bitmapLiveSource.Height = 0;
                        _bitmapLiveSource.SetKeepAspectRatio(true, true);

                        // Init runs before LiveModeStart, and _stopLive is cleared last, so frames
                        // that arrive earlier are dropped by the content handler.
                        _bitmapLiveSource.Init();
                        _bitmapLiveSource.LiveModeStart = true;
                        _stopLive = false;
                    }
                }
                catch (Exception e)
                {
                    // CommunicationMIPException means the server connection was lost.
                    // Out-of-memory errors, including native "std::bad_alloc" messages, also close
                    // the live session. Any other error only shows its message.
                    if (e is CommunicationMIPException)
                    {
                        ShowError("Connection lost to server ...", string.Empty);
                    }
                    else if (e is OutOfMemoryException)
                    {
                        ShowError("The process ran out of memory - please reduce the number of active plug-ins.", string.Empty);
                        CloseLiveSession();
                    }
                    else if (e.Message.Contains("std::bad_alloc"))
                    {
                        ShowError("The process ran out of memory - please reduce the number of active plug-ins.", string.Empty);
                        CloseLiveSession();
                    }
                    else
                    {
                        ShowError(e.Message, string.Empty);
                    }
                }
            }
            else
            {
                ShowError("No camera selected.", string.Empty);
            }
        }

        /// <summary>
        /// Raises _stopLive first, so that frames already in flight are dropped, and unsubscribes
        /// before closing the source so that no further callbacks arrive.
        /// </summary>
        private void CloseLiveSession()
        {
            _stopLive = true;

            if (_bitmapLiveSource != null)
            {
                _bitmapLiveSource.LiveContentEvent -= BitmapLiveSourceLiveContentEvent;
                _bitmapLiveSource.LiveModeStart = false;
                _bitmapLiveSource.Close();
                _bitmapLiveSource = null;
            }

            // Free transform. This will allow editing of dewarping without switching into another camera in smart client
            if (_transform != null && _transform.IsInit())
            {
                closeTransform();
            }
        }

        /// <summary>
        /// Playback worker. Each pass handles a stop request, installs a pending source, applies a
        /// pending resolution, serves one step command, fetches the pending time, and then sleeps
        /// _sleepTime. After an error it shows a message, puts the current source back as pending
        /// so it is initialized again, and pauses 3 s.
        /// </summary>
        private void BitmapFetchThread()
        {
            bool err = false;
            try
            {
                while (!_stop)
                {
                    if (_sleepTime > 100)
                        System.Threading.Thread.Sleep(400); // Slowing down when there no current video time manipulation.

                    try
                    {
                        // When stopping, the transform is closed too, but only if a source was
                        // still open.
                        if (_stopPlayback)
                        {
                            if (_bitmapVideoSource != null)
                            {
                                _bitmapVideoSource.Close();
                                closeTransform();
                            }
                            _bitmapVideoSource = null;
                            _nextCommand = MyPlayCommand.None;
                            _nextToFetchTime = DateTime.MinValue;
                        }

                        // The null check runs outside the lock and the swap inside it, so a source
                        // queued just after the check is installed on the next pass.
                        if (_bitmapVideoSourceNext != null)
                        {
                            lock (_bitmapVideoSourceNextLock)
                            {
                                if (_bitmapVideoSource != null)
                                    _bitmapVideoSource.Close();
                                _bitmapVideoSource = _bitmapVideoSourceNext;
                                _bitmapVideoSourceNext = null;
                            }
                            // Init runs on this thread with size 0x0, and the empty error text
                            // clears any status message.
                            _bitmapVideoSource.Init(0, 0, BitmapFormat.RGB32); // Size is not immediate
                            ShowError(string.Empty, string.Empty);
                            err = false;
                        }
                        // Applies a pending resize on this thread. For a CPU transform the size is
                        // rounded down to multiples of 4, for example 801x451 becomes 800x448.
                        if (_bitmapVideoSource != null && _setResolution == true)
                        {
                            if (_transform != null && _transform.IsInit() && !_transform.UseGPU() )
                            {
                                _newWidth = (_newWidth / 4) * 4;
                                _newHeight = (_newHeight / 4) * 4;
                            }
                            _bitmapVideoSource.Width = _newWidth;
                            _bitmapVideoSource.Height = _newHeight;
                            _bitmapVideoSource.SetWidthHeight();
                            _setResolution = false;
                        }
                    }
                    catch (Exception e)
                    {
                        if (e is CommunicationMIPException)
                        {
                            ShowError("Connection lost to server ...", string.Empty);
                        }
                        else if (e is OutOfMemoryException)
                        {
                            ShowError("The process ran out of memory - please reduce the number of active plug-ins.", string.Empty);
                        }
                        else
                        {
                            if (e.Message.Contains("std::bad_alloc"))
                            {
                                ShowError("The process ran out of memory - please reduce the number of active plug-ins.", string.Empty);
                            }
                            ShowError(e.Message, string.Empty);
                        }
                        err = true;
                        // Re-queuing the failing source means it is initialized again after the 3
                        // s pause; all pending playback requests are dropped.
                        _bitmapVideoSourceNext = _bitmapVideoSource;
                        _bitmapVideoSource = null;
                        _nextCommand = MyPlayCommand.None;
                        _nextToFetchTime = DateTime.MinValue;
                    }
                    // err is cleared only when a pending source is installed, so until then every
                    // pass pauses 3 s and skips fetching.
                    if (err == true)
                    {
                        System.Threading.Thread.Sleep(3000);
                        continue;
                    }

                    // Step commands are served only while the item is selected, has a source and
                    // no draw is in progress. The resulting frame time is posted as a Goto, so the
                    // client's playback time follows the step.
                    if (Selected && _nextCommand != MyPlayCommand.None && _bitmapVideoSource != null && !_requestInProgress)
                    {
                        try
                        {
                            BitmapData bitmapData = null;
                            switch (_nextCommand)
                            {
                                case MyPlayCommand.Start:
                                    bitmapData = _bitmapVideoSource.GetBegin(); break;
                                case MyPlayCommand.End:
                                    bitmapData = _bitmapVideoSource.GetEnd(); break;
                                case MyPlayCommand.PrevSequence:
                                    bitmapData = _bitmapVideoSource.GetPreviousSequence(); break;
                                case MyPlayCommand.NextSequence:
                                    bitmapData = _bitmapVideoSource.GetNextSequence(); break;
                                case MyPlayCommand.PrevFrame:
                                    bitmapData = _bitmapVideoSource.GetPrevious(); break;
                                case MyPlayCommand.NextFrame:
                                    bitmapData = _bitmapVideoSource.GetNext() as BitmapData; break;
                            }

                            if (bitmapData != null)
                            {
                                // Cleared before drawing; ShowBitmap may set it to the frame time
                                // so that a later redisplay fetches this frame again.
                                _nextToFetchTime = DateTime.MinValue;
                                ShowBitmap(bitmapData);
                                EnvironmentManager.Instance.PostMessage(new Message(MessageId.SmartClient.PlaybackCommand, new PlaybackCommandData { Command = "Goto", DateTime = bitmapData.DateTime }));
                                bitmapData.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            if (e is CommunicationMIPException)
                            {
                                ShowError("Connection lost to server ...", string.Empty);
                            }
                            else if (e is OutOfMemoryException)
                            {
                                ShowError("The process ran out of memory - please reduce the number of active plug-ins.", string.Empty);
                            }
                            else
                            {
                                ShowError(e.Message, string.Empty);
                            }
                            err = true;
                            _requestInProgress = false;
                            _bitmapVideoSourceNext = _bitmapVideoSource;
                            _bitmapVideoSource = null;
                            continue;
                        }
                        // Not reached after an exception, so a failed step stays pending and is
                        // tried again once a source is back.
                        _nextCommand = MyPlayCommand.None;
                    }

                    // A time is fetched only when one is pending and it differs from the shown
                    // time, or when a redisplay is forced.
                    if (_nextToFetchTime != DateTime.MinValue)
                    {
                        if (_nextToFetchTime != _currentShownTime || _redisplay)
                        {
                            if (_bitmapVideoSource != null && !_requestInProgress)
                            {
                                // A Local time is converted to UTC; UTC and Unspecified times are
                                // passed unchanged.
                                DateTime dtToFetch = _nextToFetchTime.Kind == DateTimeKind.Local ? _nextToFetchTime.ToUniversalTime() : _nextToFetchTime;

                                bool useCache = _currentTimeInformation != null && _currentTimeInformation.NextTime > dtToFetch && _currentTimeInformation.PreviousTime < dtToFetch;

                                // Cleared before the fetch, so a time posted during the fetch is
                                // kept for the next pass.
                                _nextToFetchTime = DateTime.MinValue;
                                try
                                {
                                    // In "Stop" mode the source is positioned with a reverse GoTo
                                    // before the fetch at or before the requested time.
                                    if (_mode == "Stop") _bitmapVideoSource.GoTo(dtToFetch, "Reverse");
                                    var bitmapData = _bitmapVideoSource.GetAtOrBefore(dtToFetch) as BitmapData;
                                    // When the frame reports no previous frame, a lower bound is
                                    // made up: 10 ms before the requested time if that lies before
                                    // the frame, else the frame's own time. For a request at T and
                                    // a frame at T+5 ms this gives T-10 ms; for a frame at T-200
                                    // ms it gives T-200 ms.
                                    if (bitmapData != null && bitmapData.IsPreviousAvailable == false)
                                    {
                                        if (dtToFetch - TimeSpan.FromMilliseconds(10) < bitmapData.DateTime) bitmapData.PreviousDateTime = dtToFetch - TimeSpan.FromMilliseconds(10);
                                        else bitmapData.PreviousDateTime = bitmapData.DateTime;
                                    }

                                    if (bitmapData != null)
                                    {
                                        ShowBitmap(bitmapData);
                                        bitmapData.Dispose();
                                    }

                                }
                                catch (Exception e)
                                {
                                    if (e is CommunicationMIPException)
                                    {
                                        ShowError("Connection lost to server ...", string.Empty);
                                    }
                                    else if (e is OutOfMemoryException)
                                    {
                                        ShowError("The process ran out of memory - please reduce the number of active plug-ins.", string.Empty);
                                    }
                                    else
                                    {
                                        ShowError(e.Message, string.Empty);
                                    }
                                    err = true;
                                    _requestInProgress = false;
                                    _bitmapVideoSourceNext = _bitmapVideoSource;
                                    _bitmapVideoSource = null;
                                }
                            }
                        }
                    }

                    // Every pass that does not end early sleeps here.
                    System.Threading.Thread.Sleep(_sleepTime);
                }
            }
            catch (Exception)
            {

            }
            // Reached when _stop ends the loop or an exception escapes it; the source is closed
            // and the thread reference cleared.
            if (_bitmapVideoSource != null)
            {
                _bitmapVideoSource.Close();
                _bitmapVideoSource = null;
            }
            _fetchThread = null;
        }

        /// <summary>
        /// Draws status text on a theme-colored image in the stage picture box. A call from another
        /// thread is posted with BeginInvoke and does not wait. Empty text gives a blank panel,
        /// which is how a status is cleared. Showing the picture box covers any GPU output until
        /// ShowGPUStage hides it again.
        /// </summary>
        private void ShowError(string errorText, string errorText2)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ShowErrorDelegate(ShowError), new object[] { errorText, errorText2 });
                return;
            }
            
            _pictureBoxStage.Visible = true;
            _pictureBoxArrowDown.Visible = false;

            // The first text line is drawn at (20, 20) and the optional second line at (20, 40).
            Bitmap bitmap = new Bitmap(_pictureBoxStage.Width, _pictureBoxStage.Height);
            Graphics g = Drawing.Graphics.FromImage(bitmap);
            SolidBrush backColor = new SolidBrush(ClientControl.Instance.Theme.BackgroundColor);
            SolidBrush foreColor = new SolidBrush(ClientControl.Instance.Theme.TextColor);

            Drawing.Font font = new Drawing.Font(Drawing.FontFamily.GenericSansSerif, 10);

            g.FillRectangle(backColor, 0, 0, bitmap.Width, bitmap.Height);
            g.DrawString(errorText, font, foreColor, new Drawing.PointF(20.0F, 20.0F));
            if (!string.IsNullOrEmpty(errorText2))
            {
                g.DrawString(errorText2, font, foreColor, new Drawing.PointF(20.0F, 40.0F));
            }
            g.Dispose();
            font.Dispose();

            // The error image is drawn at the stage size and then scaled to the size of
            // pictureBox. The image it replaces is released.
            Image oldImage = _pictureBoxStage.Image;
            _pictureBoxStage.Image = new Drawing.Bitmap(bitmap, pictureBox.Size);
            if (oldImage != null) oldImage.Dispose();

            bitmap.Dispose();
            backColor.Dispose();
            foreColor.Dispose();
        }

        /// <summary>
        /// Skips drawing when no redisplay is forced and the frame's time lies strictly inside the
        /// last known span, and only re-sends the time information. For example, with a span of
        /// T-40 ms to T+40 ms, a frame at T+10 ms is not drawn again.
        /// </summary>
        private void ShowBitmap(BitmapData bitmapData)
        {
            if (_redisplay == false)
            {
                if (_currentTimeInformation != null)
                {
                    if ( _currentTimeInformation.PreviousTime < bitmapData.DateTime && _currentTimeInformation.NextTime > bitmapData.DateTime)
                    {
                        if (Selected) EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.PlaybackDeviceInformation, _currentTimeInformation),null, _viewItemManager.FQID);
                        return;
                    }
                }
            }
            // The frame shown becomes the request, so a redisplay fetches it again, unless a new time
            // was posted while it was fetched: that one is served next.
            if (_nextToFetchTime == DateTime.MinValue) _nextToFetchTime = bitmapData.DateTime;
            // The new span comes from the frame's own previous and next times.
            _currentTimeInformation = new PlaybackTimeInformationData { Item = _selectedItem.FQID, CurrentTime = bitmapData.DateTime, NextTime = bitmapData.NextDateTime, PreviousTime = bitmapData.PreviousDateTime };
            // Only the selected item reports its time information to the client's playback
            // controls.
            if (Selected) EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.PlaybackDeviceInformation, _currentTimeInformation), null, _viewItemManager.FQID);

            // This stays true while the frame is being drawn. The fetch loop checks it and starts
            // no new request in the meantime. ShowBitmap2 clears it again, or the fetch loop when
            // drawing throws.
            _requestInProgress = true;

            ShowBitmap2(bitmapData);
            
            return;
        }

        /// <summary>
        /// Draws the frame when its time differs from the shown one or a redisplay is forced,
        /// creating the transform first if needed, this time without taking the mutex. After
        /// drawing, or skipping, it records the shown time and clears _requestInProgress.
        /// </summary>
        private void ShowBitmap2(BitmapData bitmapData)
        {


            if (bitmapData.DateTime != _currentShownTime || _redisplay == true)
            {
                _redisplay = false;

                if (_transform == null)
                {
                    // Called from the fetch thread; doTransformInit moves itself to the UI thread
                    // with Invoke.
                    doTransformInit();
                }

                doProcessing(
                    bitmapData.GetPlanePointer(0), 
                    bitmapData.GetPlaneWidth(0), 
                    bitmapData.GetPlaneHeight(0), 
                    bitmapData.GetPlaneStride(0));

                bitmapData.Dispose();
            }

            _currentShownTime = bitmapData.DateTime;
            _requestInProgress = false;
        }

        /// <summary>
        /// Feeds one frame plane to the transform and shows the result. It returns -1 when there is
        /// no transform and 0 otherwise, including when the work was handed to the UI thread. The
        /// CPU path runs on the UI thread; the GPU path runs on the calling thread.
        /// </summary>
        private int doProcessing(System.IntPtr scan0, int width, int height, int stride)
        {
            if (_transform == null)
            {
                return -1;
            }

            if (_useGPU == false)
            {
                if (this.InvokeRequired)
                {
                    // Invoke, unlike BeginInvoke, waits, so the frame's plane pointer is still
                    // valid because the caller disposes the frame only after this returns.
                    Invoke(new doProcessingDelegate(doProcessing), new object[] { scan0, width, height, stride });
                    return 0;
                }

                // only use in GPU Dewarp = false mode
                width = (width / 4) * 4;
                // For example, 1282x722 becomes 1280x720 while the stride stays the same, so rows
                // are still addressed correctly and only the last pixels of each edge are dropped.
                height = (height / 4) * 4;
                if (_transform.IsInit())
                {
                    _transform.AddFrame(scan0, (UInt32)width, (UInt32)height, (UInt32)stride, E_AIOD_ColorFormat.RGB32);

                    // The target bitmap uses the stage size rounded down to multiples of 4, the
                    // same rounding applied in the constructor and in OnResize.
                    Bitmap bm = new System.Drawing.Bitmap((_pictureBoxStage.Width / 4) * 4, (_pictureBoxStage.Height / 4) * 4, Drawing.Imaging.PixelFormat.Format32bppArgb);

                    Drawing.Imaging.BitmapData lockedBits = bm.LockBits(new Drawing.Rectangle(0, 0, (_pictureBoxStage.Width / 4) * 4, (_pictureBoxStage.Height / 4) * 4), Drawing.Imaging.ImageLockMode.ReadWrite, Drawing.Imaging.PixelFormat.Format32bppArgb);

                    // Dewarp writes into the locked bits. Only on success is a copy shown, and the
                    // picture box made visible over the panel.
                    if (_transform.Dewarp(lockedBits.Scan0, (UInt32)lockedBits.Width, (UInt32)lockedBits.Height, (UInt32)lockedBits.Stride))
                    {
                        bm.UnlockBits(lockedBits);
                        _pictureBoxStage.Visible = true;
                        _pictureBoxArrowDown.Visible = false;
                        _pictureBoxStage.Image = new Bitmap(bm);
                    }
                    else
                    {
                        bm.UnlockBits(lockedBits);
                    }
                    bm.Dispose();

                    // Applies the stored PTZ config once, after the first frame has been added.
                    if (_setPTZConfigAgain)
                    {
                        _transform.SetPTZConfig(m_dewarperConfig);
                        _setPTZConfigAgain = false;
                    }

                    // flag every X frame and flag cleanup

                    if (_doProcessingCount++ > 10)
                    {
                        // Post-increment compares the old count: old values 0 to 10 pass, so the
                        // 12th frame runs a collection and the count restarts.
                        System.GC.Collect();
                        _doProcessingCount = 0;
                    }
                }
            }
            else
            {
                // GPU VIA SHM

                if (_transform.IsInit())
                {
                    // The GPU path renders straight onto the panel handle given to Init, and on
                    // success ShowGPUStage hides the picture box so that the output is visible.
                    _transform.AddFrame(scan0, (UInt32)width, (UInt32)height, (UInt32)stride, E_AIOD_ColorFormat.RGB32);

                    if (_transform.Dewarp())
                    {
                        ShowGPUStage(true);
                    }

                    if (_setPTZConfigAgain)
                    {
                        _transform.SetPTZConfig(m_dewarperConfig);
                        _setPTZConfigAgain = false;
                    }
                }
            }


            return 0;
        }

        /// <summary>
        /// Posted with BeginInvoke. true hides the stage picture box and shows the arrow; false
        /// does the reverse.
        /// </summary>
        private void ShowGPUStage(bool showStage)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ShowGPUStageDelegate(ShowGPUStage), new object[] { showStage });
                return;
            }
            if (showStage == true)
            {
                _pictureBoxStage.Visible = false;
                _pictureBoxArrowDown.Visible = true;
            }
            else
            {
                _pictureBoxStage.Visible = true;
                _pictureBoxArrowDown.Visible = false;
            }
        }

        #endregion

        #region Mouse and Keyboard Events

        /// <summary>
        /// Handles each live frame on the thread that raises LiveContentEvent. A frame is dropped
        /// while live is stopping or while the picture box has zero width or height; otherwise it
        /// is dewarped and disposed. Errors reported in the event args are shown, and an exception
        /// thrown here opens an exception dialog.
        /// </summary>
        private void BitmapLiveSourceLiveContentEvent(object sender, global::System.EventArgs e)
        {

            try
            {
                LiveContentEventArgs liveContentEventArgs = e as LiveContentEventArgs;
                if (liveContentEventArgs != null)
                {
                    if (liveContentEventArgs.LiveContent != null)
                    {
                        LiveSourceBitmapContent liveContent = liveContentEventArgs.LiveContent as LiveSourceBitmapContent;
                        if (liveContent != null)
                        {
                            if (_stopLive || (pictureBox.Width == 0 || pictureBox.Height == 0))
                            {
                                liveContent.Dispose();
                                return;
                            }

                            // Creation of the transform is guarded by the mutex. In GPU mode the
                            // frame is drawn on this thread, so the mutex is held until doProcessing
                            // is done and the transform is not destroyed meanwhile; CPU mode draws
                            // on the UI thread and releases it first. If the wait times out the
                            // frame is processed with whatever transform exists.
                            bool locked = _transformMutex.WaitOne(1000);
                            if (locked)
                            {
                                if (_transform == null && !_errorRecoveryNeeded)
                                {
                                    doTransformInit();
                                }
                                if (!_useGPU) _transformMutex.ReleaseMutex();
                            }
                            try
                            {
                                doProcessing(liveContent.GetPlanePointer(0),
                                    liveContent.GetPlaneWidth(0),
                                    liveContent.GetPlaneHeight(0),
                                    liveContent.GetPlaneStride(0)
                                    );
                            }
                            finally
                            {
                                if (locked && _useGPU) _transformMutex.ReleaseMutex();
                            }
                            // Disposed only after doProcessing returns; in CPU mode the Invoke has
                            // finished by then.
                            liveContent.Dispose();
                        }
                    }
                    else if (liveContentEventArgs.Exception != null)
                    {
                        // The same error mapping as OpenLiveSession: memory errors also close the
                        // live session.
                        if (liveContentEventArgs.Exception is CommunicationMIPException)
                        {
                            ShowError("Connection lost to server ...", string.Empty);
                        }
                        else if (liveContentEventArgs.Exception is OutOfMemoryException)
                        {
                            ShowError("The process ran out of memory - please reduce the number of active plug-ins.", string.Empty);
                            CloseLiveSession();
                        }
                        else if (liveContentEventArgs.Exception.Message.Contains("std::bad_alloc"))
                        {
                            ShowError("The process ran out of memory - please reduce the number of active plug-ins.", string.Empty);
                            CloseLiveSession();
                        }
                        else
                        {
                            ShowError(liveContentEventArgs.Exception.Message, string.Empty);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                EnvironmentManager.Instance.ExceptionDialog("BitmapLiveSourceLiveContentEvent", exception);
            }
        }

        /// <summary>
        /// When stopped, re-requests the shown frame and forces a redraw.
        /// </summary>
        private void OnScrollChange(object sender, ScrollEventArgs e)
        {
            if (_mode == "Stop")
            {
                _nextToFetchTime = _currentShownTime;
                _redisplay = true;
            }
        }

        /// <summary>
        /// Tells an initialized transform, under the mutex, that the stage changed; in CPU mode the
        /// stage size is first rounded down to multiples of 4. When stopped, it also re-requests
        /// the shown frame so that paused playback redraws at the new size.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            if (_transform != null)
            {
                if (_transformMutex.WaitOne(1000))
                {
                    if (_transform.IsInit())
                    {
                        if (!_useGPU)
                        {
                            _pictureBoxStage.Width = (_pictureBoxStage.Width / 4) * 4;
                            _pictureBoxStage.Height = (_pictureBoxStage.Height / 4) * 4;

                        }
                        _transform.StageChange();
                    }
                    _transformMutex.ReleaseMutex();
                }
            }

            if (_mode == "Stop")
            {
                _nextToFetchTime = _currentShownTime;
                _redisplay = true;
            }
        }

        /// <summary>
        /// Saves the dewarped view as a PNG or JPEG in the configured snapshot folder, but only
        /// when the broadcast click point lies inside this control. The mutex is held throughout,
        /// so the transform cannot be destroyed during GetImage. A missing folder opens an
        /// exception dialog instead of saving.
        /// </summary>
        private object SnapshotRequest(Message message, FQID destination, FQID sender)
        {
            // to verify is not grabbed from other plugin
            Point clickPoint = (Point)message.Data;
            Point point = PointToScreen(Location);
            if (clickPoint.X < (point.X + Width) && clickPoint.X > point.X && clickPoint.Y < (point.Y + Height) && clickPoint.Y > point.Y)
            {
                if (_transform != null && _transformMutex.WaitOne(1000))
                {
                    if (_transform.IsInit())
                    {
                        Bitmap bitmap = GetImage();
                        // The name is the camera name plus local time with milliseconds; hyphens
                        // replace colons, which Windows does not allow in file names.
                        string fileName = _viewItemManager.SelectedCamera.Name + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss.fff");

                        if (!Directory.Exists(BDewarping_OptionsDialogPlugin.SnapshotPath))
                        {
                            string errorMessage = "Snapshot path not available (" + BDewarping_OptionsDialogPlugin.SnapshotPath + "). Please make sure that the path exists.";
                            EnvironmentManager.Instance.ExceptionDialog("Snapshot request.", new Exception(errorMessage));
                        }
                        else
                        {
                            try
                            {
                                if (BDewarping_OptionsDialogPlugin.UsePNG == true)
                                {
                                    bitmap.Save(Path.Combine(BDewarping_OptionsDialogPlugin.SnapshotPath, fileName + ".png"), global::System.Drawing.Imaging.ImageFormat.Png);
                                }
                                else
                                {
                                    bitmap.Save(Path.Combine(BDewarping_OptionsDialogPlugin.SnapshotPath, fileName + ".jpg"), global::System.Drawing.Imaging.ImageFormat.Jpeg);
                                }
                            }
                            catch (Exception exc)
                            {
                                MessageBox.Show(this, "Can't open file: " + fileName + " for writing. " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        }

                        bitmap.Dispose();
                    }
                    _transformMutex.ReleaseMutex();
                }
            }

            return null;
        }

        /// <summary>
        /// One standard wheel notch has a delta of 120, so integer division turns -240 into -2 and
        /// a smaller delta of 60 into 0.
        /// </summary>
        private void _dewarperStage_MouseWheel(object sender, MouseEventArgs e)
        {
            if (_transform == null) return;
            _transform.MouseEvent(E_AIOD_MouseEvent.MM_ZOUM, e.X, e.Y, e.Delta / 120);

            _redisplay = true;
        }

        /// <summary>
        /// Dragging with either button sends a move; moves with no button pressed are ignored.
        /// </summary>
        private void _dewarperStage_MouseMove(object sender, MouseEventArgs e)
        {
            if (_transform != null && _transform.IsInit())
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    _transform.MouseEvent(E_AIOD_MouseEvent.MM_MOVE, e.X, e.Y, 0);
                    _redisplay = true;
                }
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    _transform.MouseEvent(E_AIOD_MouseEvent.MM_MOVE, e.X, e.Y, 0);
                    _redisplay = true;
                }
            }
        }

        /// <summary>
        /// Sends the release matching the button that was pressed, then forces a redraw.
        /// </summary>
        private void _dewarperStage_MouseUp(object sender, MouseEventArgs e)
        {

            if (_transform != null && _transform.IsInit())
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    _transform.MouseEvent(E_AIOD_MouseEvent.LB_UP, e.X, e.Y, 0);
                    _redisplay = true;
                }
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    _transform.MouseEvent(E_AIOD_MouseEvent.RB_UP, e.X, e.Y, 0);
                    _redisplay = true;
                }
            }
        }

        /// <summary>
        /// Besides forwarding the press, a click on the stage selects this item and announces its
        /// camera, just like a click elsewhere in the control.
        /// </summary>
        private void _dewarperStage_MouseDown(object sender, MouseEventArgs e)
        {
            if (_transform != null && _transform.IsInit())
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    _transform.MouseEvent(E_AIOD_MouseEvent.LB_DOWN, e.X, e.Y, 0);
                    _redisplay = true;
                }
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    _transform.MouseEvent(E_AIOD_MouseEvent.RB_DOWN, e.X, e.Y, 0);
                    _redisplay = true;
                }
            }

            FireClickEvent();
            if (_viewItemManager.SelectedCamera != null)
            {
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SelectedCameraChangedIndication, _viewItemManager.SelectedCamera.FQID));
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SetCameraInViewCommand, _viewItemManager.SelectedCamera.FQID));
            }
        }

        /// <summary>
        /// The new size is only recorded here; the fetch thread applies it. It is recorded only
        /// while a playback source exists.
        /// </summary>
        private void OnResizePictureBox(object sender, EventArgs e)
        {
            if (_bitmapVideoSource != null)
            {
                _newWidth = pictureBox.Width;
                _newHeight = pictureBox.Height;
                _setResolution = true;
            }
        }

        /// <summary>
        /// Each view mode button sets the transform's mode, closes the menu and forces a redraw, so
        /// that paused playback shows the new layout.
        /// </summary>
        private void _viewPTZ_Click(object sender, EventArgs e)
        {
            if (_transform == null) return;

            _transform.SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_FISHEYE);
            _panelViews.Visible = false;
            _redisplay = true;
        }

        private void _viewQuad_Click(object sender, EventArgs e)
        {
            if (_transform == null) return;

            _transform.SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_QUAD);
            _panelViews.Visible = false;
            _redisplay = true;
        }

        private void _viewPano_Click(object sender, EventArgs e)
        {
            if (_transform == null) return;

            _transform.SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_PANORAMA_CEIL);
            _panelViews.Visible = false;
            _redisplay = true;
        }

        private void _viewDPano_Click(object sender, EventArgs e)
        {
            if (_transform == null) return;

            _transform.SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_DOUBLE_PANORAMA_360);
            _panelViews.Visible = false;
            _redisplay = true;
        }

        private void _viewPanoOverview_Click(object sender, EventArgs e)
        {
            if (_transform == null) return;

            _transform.SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_OVERVIEW);
            _panelViews.Visible = false;
            _redisplay = true;
        }

        private void _viewCorridor_Click(object sender, EventArgs e)
        {
            if (_transform == null) return;

            _transform.SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_CORRIDOR);
            _panelViews.Visible = false;
            _redisplay = true;         
        }

        /// <summary>
        /// Toggles the view mode menu.
        /// </summary>
        private void _btnViews_Click(object sender, EventArgs e)
        {
            if (_panelViews.Visible)
            {
                _panelViews.Visible = false;
            }
            else
            {
                _panelViews.Visible = true;
            }
        }

        /// <summary>
        /// The MouseEnter and MouseLeave handlers that follow swap each button between its normal
        /// and highlighted image.
        /// </summary>
        private void _btnView_MouseEnter(object sender, EventArgs e)
        {
            _pictureBoxArrowDown.Image = WelriZa.Properties.Resources._30_Arrowdown_f;
        }

        private void _btnView_MouseLeave(object sender, EventArgs e)
        {
            _pictureBoxArrowDown.Image = WelriZa.Properties.Resources._30_Arrowdown;
        }

        private void _viewPTZ_MouseEnter(object sender, EventArgs e)
        {
            _viewPTZ.Image = WelriZa.Properties.Resources._30_view_vPTZ_f;
        }

        private void _viewPTZ_MouseLeave(object sender, EventArgs e)
        {
            _viewPTZ.Image = WelriZa.Properties.Resources._30_view_vPTZ;
        }

        private void _viewQuad_MouseEnter(object sender, EventArgs e)
        {
            _viewQuad.Image = WelriZa.Properties.Resources._30_view_quad_f;
        }

        private void _viewQuad_MouseLeave(object sender, EventArgs e)
        {
            _viewQuad.Image = WelriZa.Properties.Resources._30_view_quad;
        }

        private void _viewPano_MouseEnter(object sender, EventArgs e)
        {
            _viewPano.Image = WelriZa.Properties.Resources._30_view_pano_f;
        }

        private void _viewPano_MouseLeave(object sender, EventArgs e)
        {
            _viewPano.Image = WelriZa.Properties.Resources._30_view_pano;
        }

        private void _viewDPano_MouseEnter(object sender, EventArgs e)
        {
            _viewDPano.Image = WelriZa.Properties.Resources._30_view_dPano_f;
        }

        private void _viewDPano_MouseLeave(object sender, EventArgs e)
        {
            _viewDPano.Image = WelriZa.Properties.Resources._30_view_dPano;
        }

        private void _viewPanoOverview_MouseEnter(object sender, EventArgs e)
        {
            _viewPanoOverview.Image = WelriZa.Properties.Resources._30_view_panoOverview_f;
        }

        private void _viewPanoOverview_MouseLeave(object sender, EventArgs e)
        {
            _viewPanoOverview.Image = WelriZa.Properties.Resources._30_view_panoOverview;
        }

        private void _viewCorridor_MouseEnter(object sender, EventArgs e)
        {
            _viewCorridor.Image = WelriZa.Properties.Resources._30_view_corridor_f;

        }

        private void _viewCorridor_MouseLeave(object sender, EventArgs e)
        {
            _viewCorridor.Image = WelriZa.Properties.Resources._30_view_corridor;
        }



        private void EnablePanoramicViews(bool value)
        {
            value = true;
            // Enable panoramic views in GUI.
            _viewPano.Visible = value;
            _viewDPano.Visible = value;

            // The panel is 204 px tall with all buttons; without the two panoramic buttons it is
            // two button heights shorter.
            if (value == false) _panelViews.Height = 204 - ( 2* _viewDPano.Size.Height);
            else _panelViews.Height = 204;
        }

        #endregion 

        #region Presets
        /// <summary>
        /// Lists the names of presets 1 to NofPresets; preset 0 holds the dewarper state and is
        /// never listed, and presets with the empty name are skipped. With nothing to list, a
        /// placeholder item and a tooltip are shown, and clicking the placeholder matches no
        /// preset.
        /// </summary>
        public void presetsContextMenu(Point clickPoint)
        {
            _presetsMenuStrip.Items.Clear();

            for (ushort i = 1; i <= _viewItemManager.NofPresets; i++)
            {
                Preset preset = _viewItemManager.GetPreset(i);
                if (preset.Name != BDewarping_ViewItemManager.emptyPresetString) // bypass ptz config holder
                {
                    _presetsMenuStrip.Items.Add(preset.Name);
                }
                preset = null;
            }

            if (_presetsMenuStrip.Items.Count == 0)
            {
                _presetsMenuStrip.Items.Add(" - empty - ");
                ToolTip toolTip = new ToolTip();
                toolTip.SetToolTip(_presetsMenuStrip, "Switch to Setup mode to control presets.");
            }
            _presetsMenuStrip.ForeColor = ClientControl.Instance.Theme.TextColor;
            _presetsMenuStrip.Show(clickPoint);

        }

        /// <summary>
        /// Applies every preset whose name equals the clicked text and whose Config is not null, in
        /// slot order, so with duplicate names the last one wins. It also replaces
        /// m_dewarperConfig, so Close later saves this state into preset 0.
        /// </summary>
        private void _presetsMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (_transform == null) return;

            string presetText = e.ClickedItem.Text;
            for (ushort i = 1; i <= _viewItemManager.NofPresets; i++)
            {
                Preset preset = _viewItemManager.GetPreset(i);
                if (preset.Name == presetText && preset.Config != null)
                {
                    m_dewarperConfig = Convert.FromBase64String(preset.Config);
                    _transform.SetPTZConfig(m_dewarperConfig);
                    _redisplay = true;
                }
                preset = null;
            }
        }

        /// <summary>
        /// The menu is emptied when the mouse leaves it and rebuilt on the next show.
        /// </summary>
        private void _presetsMenuStrip_MouseLeave(object sender, EventArgs e)
        {
            _presetsMenuStrip.Items.Clear();
            _presetsMenuStrip.Close();
        }


        #endregion Presets
        #region Print
        /// <summary>
        /// Prints the current dewarped view; nothing is printed when GetImage returns null because
        /// there is no transform.
        /// </summary>
        public override void Print()
        {
            string title = "WelriZa Plug-in: " + _viewItemManager.SelectedCamera.Name;
            Bitmap image = GetImage();
            if (image != null)
            {
                ClientControl.Instance.Print(image, title, "");

                image.Dispose();
            }
        }

        /// <summary>
        /// Returns a copy of the transform's output image. When the transform reports size 0, it
        /// captures the stage picture box instead. It returns null only when there is no transform.
        /// </summary>
        private Bitmap GetImage()
        {

            if (_transform == null)
            {
                return null;
            }

            UInt32 width = 0, height = 0, stride = 0;
            UInt32 size = _transform.GetImageDimension(ref width, ref height, ref stride);
            if (size > 0)
            {
                // The managed array is used only for its length; the image data goes into the
                // unmanaged block.
                byte[] data = new byte[size];
                IntPtr dataPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(data.Length);

                // do the unsafe thing
                _transform.GetImageData(dataPtr, ref width, ref height, ref stride, ref size);

                // The bitmap is built over the unmanaged buffer with the width, height and stride
                // reported by GetImageData. A copy is returned, so the buffer is freed here.
                Bitmap view = new Bitmap((int)width, (int)height, (int)stride, Drawing.Imaging.PixelFormat.Format32bppArgb, dataPtr);
                Bitmap image = new Bitmap(view);
                view.Dispose();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(dataPtr);
                return image;

            }
            else
            {
                // use the mono bitmap picturebox.
                Bitmap stageImage = new Bitmap(_pictureBoxStage.Width, _pictureBoxStage.Height);
                _pictureBoxStage.DrawToBitmap(stageImage, new Drawing.Rectangle(0, 0, _pictureBoxStage.Width, _pictureBoxStage.Height));
                return stageImage;
            }
        }
        #endregion Print

        #region General Mouse and Keyboard Events

        public event EventHandler RightClickEvent;
        protected virtual void FireRightClickEvent(EventArgs e)
        {
            if (RightClickEvent != null)
            {
                RightClickEvent(this, e);
            }
        }

        /// <summary>
        /// A left click selects this item and announces its camera; a right click raises
        /// RightClickEvent.
        /// </summary>
        private void ViewItemUserControlMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                FireClickEvent();
                if (_viewItemManager.SelectedCamera != null)
                {
                    EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SelectedCameraChangedIndication, _viewItemManager.SelectedCamera.FQID));
                    EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SetCameraInViewCommand, _viewItemManager.SelectedCamera.FQID));
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                FireRightClickEvent(e);
            }
        }

        private void ViewItemUserControlMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                FireDoubleClickEvent();
            }
        }

        #endregion 

        #region Dewarper Events

        /// <summary>
        /// First method to be called, if the value of any field in the Item changes.
        /// Set up the value of the different usercontrol fields from the ViewItemManager.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Ignored</param>
        private void ViewItemManagerPropertyChangedEvent(Object sender, EventArgs e)
        {
            // Reloads preset 0 into an initialized transform, waiting at most 100 ms for the mutex
            // and skipping the reload on timeout. The caption is updated either way.
            if (_transformMutex.WaitOne(100))
            {
                if (_transform != null)
                {
                    if (_transform.IsInit())
                    {
                        Preset preset = _viewItemManager.GetPreset(0);

                        if (preset.Config != null)
                        {
                            m_dewarperConfig = Convert.FromBase64String(preset.Config);

                            _transform.SetPTZConfig(m_dewarperConfig);
                        }
                    }
                }
                _transformMutex.ReleaseMutex();
            }

            if (_viewItemManager.SelectedCamera != null)
            {
                _labelCamName.Text = _viewItemManager.SelectedCamera.Name;
            }
            if (_selectedItem != null)
            {
                _selectedItem.FQID.EqualGuids(_viewItemManager.SelectedCamera.FQID);
            }
        }

        #endregion


        #region Camera selected

        /// <summary>
        /// Announces the camera before raising the click event, the reverse of the order in the
        /// mouse-down handler.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            if (_viewItemManager.SelectedCamera != null)
            {
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SelectedCameraChangedIndication, _viewItemManager.SelectedCamera.FQID));
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SetCameraInViewCommand, _viewItemManager.SelectedCamera.FQID));
            }

            FireClickEvent();
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            FireDoubleClickEvent();
        }

        /// <summary>
        /// Gets a bool indicating whether the view item user control can be maximized
        /// </summary>
        /// <returns>
        /// true if the view item user control can be maximized; false otherwise.
        /// The default value is true
        /// </returns>
        public override bool Maximizable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets/sets a bool indicating whether the view item user control can be selected
        /// </summary>
        /// <returns>
        /// true if the view item user control can be selected; false otherwise.
        /// The default value is true
        /// </returns>
        public override bool Selectable
        {
            get { return true; }
        }

        /// <summary>
        /// Sets/gets a bool indicating whether the view item user control is selected.<br/>
        /// This method is called with Selected=true (from the csClient) when the user selects
        /// the view item user control.<br/>     
        /// This method is called with Selected=false (from the csClient) when the user 
        /// selects another view item user control.
        /// </summary>
        /// <returns>true if the item user control is selected; false otherwise</returns>
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            // Selecting the item drops a pending step command, so steps issued before selection
            // are not replayed. Deselecting resets the caption font to regular.
            set
            {
                base.Selected = value;

                if (value == true) // is Selected
                {
                    _nextCommand = MyPlayCommand.None;
                }
                else
                {
                    _labelCamName.Font = new Drawing.Font(_labelCamName.Font, Drawing.FontStyle.Regular);
                }
            }
        }


        #endregion

        // stuff done before destroying the control.
        protected override void Dispose(bool disposing)
        {
            // Runs only when disposing with designer components; it disposes a transform that
            // Close has not already cleared.
            if (disposing && (components != null))
            {
                components.Dispose();
                if (_transform != null)
                {
                    _transform.Dispose();
                }
                _transform = null;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// Its size drives the playback resolution, and a zero width or height makes live frames be
        /// dropped.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Panel panelMain;
        /// <summary>
        /// Its window handle is the GPU render target passed to the transform's Init.
        /// </summary>
        private System.Windows.Forms.Panel _dewarperStage;
        private System.Windows.Forms.Panel _panelViews;
        private System.Windows.Forms.PictureBox _btnViews;
        private System.Windows.Forms.PictureBox _viewCorridor;
        private System.Windows.Forms.PictureBox _viewPanoOverview;
        private System.Windows.Forms.PictureBox _viewDPano;
        private System.Windows.Forms.PictureBox _viewPano;
        private System.Windows.Forms.PictureBox _viewQuad;
        private System.Windows.Forms.PictureBox _viewPTZ;
        private System.Windows.Forms.PictureBox _pictureBoxArrowDown;
        private System.Windows.Forms.ContextMenuStrip _presetsMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox1;
        /// <summary>
        /// Shows CPU output and status text. It sits inside _dewarperStage and is hidden while GPU
        /// frames render.
        /// </summary>
        private System.Windows.Forms.PictureBox _pictureBoxStage;
        private System.Windows.Forms.Label _labelCamName;

        /// <summary>
        /// Designer layout and wiring. The stage mouse handlers are not wired here;
        /// SetUpApplicationEventListeners attaches them in Init.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BDewarping_ViewItemUserControl));
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2 = new System.Windows.Forms.Panel();
            this._labelCamName = new System.Windows.Forms.Label();
            this._panelViews = new System.Windows.Forms.Panel();
            this._viewCorridor = new System.Windows.Forms.PictureBox();
            this._viewPanoOverview = new System.Windows.Forms.PictureBox();
            this._viewDPano = new System.Windows.Forms.PictureBox();
            this._viewPano = new System.Windows.Forms.PictureBox();
            this._viewQuad = new System.Windows.Forms.PictureBox();
            this._viewPTZ = new System.Windows.Forms.PictureBox();
            this._btnViews = new System.Windows.Forms.PictureBox();
            this._pictureBoxArrowDown = new System.Windows.Forms.PictureBox();
            this._dewarperStage = new System.Windows.Forms.Panel();
            this._pictureBoxStage = new System.Windows.Forms.PictureBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.panelMain = new System.Windows.Forms.Panel();
            this._presetsMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripTextBox1 = new System.Windows.Forms.ToolStripTextBox();
            this.panel2.SuspendLayout();
            this._panelViews.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._viewCorridor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewPanoOverview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewDPano)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewPano)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewQuad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewPTZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._btnViews)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBoxArrowDown)).BeginInit();
            this._dewarperStage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBoxStage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panelMain.SuspendLayout();
            this._presetsMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this._labelCamName);
            this.panel2.Controls.Add(this._panelViews);
            this.panel2.Controls.Add(this._btnViews);
            this.panel2.Controls.Add(this._dewarperStage);
            this.panel2.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // _labelCamName
            // 
            resources.ApplyResources(this._labelCamName, "_labelCamName");
            this._labelCamName.Name = "_labelCamName";
            this._labelCamName.Click += new System.EventHandler(this.OnClick);
            this._labelCamName.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            // 
            // _panelViews
            // 
            resources.ApplyResources(this._panelViews, "_panelViews");
            this._panelViews.Controls.Add(this._pictureBoxArrowDown);
            this._panelViews.Controls.Add(this._viewCorridor);
            this._panelViews.Controls.Add(this._viewPanoOverview);
            this._panelViews.Controls.Add(this._viewDPano);
            this._panelViews.Controls.Add(this._viewPano);
            this._panelViews.Controls.Add(this._viewQuad);
            this._panelViews.Controls.Add(this._viewPTZ);
            this._panelViews.Name = "_panelViews";
            // 
            // _viewCorridor
            // 
            resources.ApplyResources(this._viewCorridor, "_viewCorridor");
            this._viewCorridor.BackColor = System.Drawing.Color.Transparent;
            this._viewCorridor.Image = WelriZa.Properties.Resources._30_view_corridor;
            this._viewCorridor.Name = "_viewCorridor";
            this._viewCorridor.TabStop = false;
            this._viewCorridor.Click += new System.EventHandler(this._viewCorridor_Click);
            this._viewCorridor.MouseEnter += new System.EventHandler(this._viewCorridor_MouseEnter);
            this._viewCorridor.MouseLeave += new System.EventHandler(this._viewCorridor_MouseLeave);
            // 
            // _viewPanoOverview
            // 
            resources.ApplyResources(this._viewPanoOverview, "_viewPanoOverview");
            this._viewPanoOverview.BackColor = System.Drawing.Color.Transparent;
            this._viewPanoOverview.Image = WelriZa.Properties.Resources._30_view_panoOverview;
            this._viewPanoOverview.Name = "_viewPanoOverview";
            this._viewPanoOverview.TabStop = false;
            this._viewPanoOverview.Click += new System.EventHandler(this._viewPanoOverview_Click);
            this._viewPanoOverview.MouseEnter += new System.EventHandler(this._viewPanoOverview_MouseEnter);
            this._viewPanoOverview.MouseLeave += new System.EventHandler(this._viewPanoOverview_MouseLeave);
            // 
            // _viewDPano
            // 
            resources.ApplyResources(this._viewDPano, "_viewDPano");
            this._viewDPano.BackColor = System.Drawing.Color.Transparent;
            this._viewDPano.Image = WelriZa.Properties.Resources._30_view_dPano;
            this._viewDPano.Name = "_viewDPano";
            this._viewDPano.TabStop = false;
            this._viewDPano.Click += new System.EventHandler(this._viewDPano_Click);
            this._viewDPano.MouseEnter += new System.EventHandler(this._viewDPano_MouseEnter);
            this._viewDPano.MouseLeave += new System.EventHandler(this._viewDPano_MouseLeave);
            // 
            // _viewPano
            // 
            resources.ApplyResources(this._viewPano, "_viewPano");
            this._viewPano.BackColor = System.Drawing.Color.Transparent;
            this._viewPano.Image = WelriZa.Properties.Resources._30_view_pano;
            this._viewPano.Name = "_viewPano";
            this._viewPano.TabStop = false;
            this._viewPano.Click += new System.EventHandler(this._viewPano_Click);
            this._viewPano.MouseEnter += new System.EventHandler(this._viewPano_MouseEnter);
            this._viewPano.MouseLeave += new System.EventHandler(this._viewPano_MouseLeave);
            // 
            // _viewQuad
            // 
            resources.ApplyResources(this._viewQuad, "_viewQuad");
            this._viewQuad.BackColor = System.Drawing.Color.Transparent;
            this._viewQuad.Image = WelriZa.Properties.Resources._30_view_quad;
            this._viewQuad.Name = "_viewQuad";
            this._viewQuad.TabStop = false;
            this._viewQuad.Click += new System.EventHandler(this._viewQuad_Click);
            this._viewQuad.MouseEnter += new System.EventHandler(this._viewQuad_MouseEnter);
            this._viewQuad.MouseLeave += new System.EventHandler(this._viewQuad_MouseLeave);
            // 
            // _viewPTZ
            // 
            resources.ApplyResources(this._viewPTZ, "_viewPTZ");
            this._viewPTZ.BackColor = System.Drawing.Color.Transparent;
            this._viewPTZ.Name = "_viewPTZ";
            this._viewPTZ.TabStop = false;
            this._viewPTZ.Click += new System.EventHandler(this._viewPTZ_Click);
            this._viewPTZ.MouseEnter += new System.EventHandler(this._viewPTZ_MouseEnter);
            this._viewPTZ.MouseLeave += new System.EventHandler(this._viewPTZ_MouseLeave);
            // 
            // _btnViews
            // 
            resources.ApplyResources(this._btnViews, "_btnViews");
            this._btnViews.BackColor = System.Drawing.Color.Transparent;
            this._btnViews.Image = WelriZa.Properties.Resources._30_view_switch;
            this._btnViews.Name = "_btnViews";
            this._btnViews.TabStop = false;
            this._btnViews.Click += new System.EventHandler(this._btnViews_Click);
            this._btnViews.MouseEnter += new System.EventHandler(this._btnView_MouseEnter);
            this._btnViews.MouseLeave += new System.EventHandler(this._btnView_MouseLeave);
            // 
            // _pictureBoxArrowDown
            // 
            resources.ApplyResources(this._pictureBoxArrowDown, "_pictureBoxArrowDown");
            this._pictureBoxArrowDown.BackColor = System.Drawing.Color.Transparent;
            this._pictureBoxArrowDown.Image = WelriZa.Properties.Resources._30_Arrowdown;
            this._pictureBoxArrowDown.Name = "_pictureBoxArrowDown";
            this._pictureBoxArrowDown.TabStop = false;
            // 
            // _dewarperStage
            // 
            resources.ApplyResources(this._dewarperStage, "_dewarperStage");
            this._dewarperStage.Controls.Add(this._pictureBoxStage);
            this._dewarperStage.Name = "_dewarperStage";
            // 
            // _pictureBoxStage
            // 
            resources.ApplyResources(this._pictureBoxStage, "_pictureBoxStage");
            this._pictureBoxStage.Name = "_pictureBoxStage";
            this._pictureBoxStage.TabStop = false;
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            this.pictureBox.Click += new System.EventHandler(this.OnClick);
            this.pictureBox.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            this.pictureBox.Resize += new System.EventHandler(this.OnResizePictureBox);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panel2);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            this.panelMain.Click += new System.EventHandler(this.OnClick);
            this.panelMain.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            // 
            // _presetsMenuStrip
            // 
            this._presetsMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this._presetsMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2,
            this.toolStripSeparator1,
            this.toolStripTextBox1});
            resources.ApplyResources(this._presetsMenuStrip, "_presetsMenuStrip");
            this._presetsMenuStrip.Name = "contextMenuStrip";
            this._presetsMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._presetsMenuStrip.ShowImageMargin = false;
            this._presetsMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this._presetsMenuStrip_ItemClicked);
            this._presetsMenuStrip.MouseLeave += new System.EventHandler(this._presetsMenuStrip_MouseLeave);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripTextBox1
            // 
            this.toolStripTextBox1.Name = "toolStripTextBox1";
            resources.ApplyResources(this.toolStripTextBox1, "toolStripTextBox1");
            // 
            // BDewarping_ViewItemUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panelMain);
            this.Name = "BDewarping_ViewItemUserControl";
            resources.ApplyResources(this, "$this");
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ViewItemUserControlMouseClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ViewItemUserControlMouseDoubleClick);
            this.Resize += new System.EventHandler(this.OnResize);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this._panelViews.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._viewCorridor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewPanoOverview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewDPano)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewPano)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewQuad)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._viewPTZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._btnViews)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBoxArrowDown)).EndInit();
            this._dewarperStage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pictureBoxStage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.panelMain.ResumeLayout(false);
            this._presetsMenuStrip.ResumeLayout(false);
            this._presetsMenuStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
