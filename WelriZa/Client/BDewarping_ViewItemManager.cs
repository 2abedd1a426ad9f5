/*
 * Keeps the state of one view item: the selected camera, a mounting and a model string, and 17
 * Preset slots. Values are persisted as view item properties whose keys carry the embedded
 * camera's FQID, so each camera keeps its own settings. PropertiesLoaded reads those keys back
 * once a camera is embedded, and the setters write them. It creates the view, properties and WPF
 * properties controls, all sharing this manager, and counts live instances for the warnings in the
 * properties panel.
 */
using System.Collections;
using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace WelriZa.Client
{
	/// <summary>
	/// A named configuration string; a new Preset has the sentinel name, which marks the slot as
	/// unused.
	/// </summary>
	public class Preset
	{
		private string _name = BDewarping_ViewItemManager.emptyPresetString;

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		private string _config;

		public string Config
		{
			get { return _config; }
			set { _config = value; }
		}
	}

	public class BDewarping_ViewItemManager : ViewItemManager
	{
		Item _selectedCamera;
		string _selectedCameraString;
		private readonly ArrayList _presets;

		public BDewarping_ViewItemManager() : base("BDewarping_ViewItemManager")
		{
			_presets = new ArrayList();
			// The loop runs 0 to 16 inclusive and yields 17 slots: slot 0 plus 16 user presets.
			for (int i = 0; i <= _maxNofPresets; i++)
				_presets.Add(new Preset());
			_selectedCameraString = "";
			// The count is raised here and lowered only in the finalizer, so it includes managers
			// not yet collected.
			System.Threading.Interlocked.Increment(ref _count);
			_mounting = "Ceiling";
			_model = "Ixdalin IP panoramic 7000; 360";
		}

		~BDewarping_ViewItemManager()
		{
			_presets.Clear();
			System.Threading.Interlocked.Decrement(ref _count);
		}

		public static UInt32 InstanceCount()
		{
			return (UInt32)_count;
		}

		public const UInt16 _maxNofPresets = 16;
		public const string propPreset = "WelriZa.PropertyIxdalinPreset";
		public const string propMounting = "WelriZa.PropertyIxdalinMounting";
		public const string propModel = "WelriZa.PropertyIxdalinModel";
		/// <summary>
		/// Sentinel name for an unused slot, compared by value wherever a slot is tested for
		/// emptiness.
		/// </summary>
		public const string emptyPresetString = "1105DD03-B556-4312-A971-AE6C34EB159F";
		private static int _count = 0;

		public override void PropertiesLoaded()
		{
			// Nothing is loaded until a camera FQID is stored; until then, fields keep their
			// constructor defaults.
			string embeddedCamera = GetProperty(ClientControl.EmbeddedCameraFQIDProperty);
			if (!String.IsNullOrEmpty(embeddedCamera))
			{
				if (!String.IsNullOrEmpty(GetProperty(propMounting + embeddedCamera)))
					_mounting = GetProperty(propMounting + embeddedCamera);
				if (!String.IsNullOrEmpty(GetProperty(propModel + embeddedCamera)))
					_model = GetProperty(propModel + embeddedCamera);

				FQID selectedCameraFQID = new FQID(embeddedCamera);
				_selectedCameraString = embeddedCamera;
				_selectedCamera = Configuration.Instance.GetItem(selectedCameraFQID);
				for (int i = 0; i <= _maxNofPresets; i++)
				{
					Preset pm = _presets[i] as Preset;
					// Keys are the prefix, camera, slot index and suffix, e.g. slot 3 uses prefix
					// + camera + "3" + "Name".
					pm.Config = GetProperty(propPreset + embeddedCamera + Convert.ToString(i) + "Config");
					if (GetProperty(propPreset + embeddedCamera + Convert.ToString(i) + "Name") != null)
						pm.Name = GetProperty(propPreset + embeddedCamera + Convert.ToString(i) + "Name");
					else
						pm.Name = emptyPresetString;
					pm = null;
				}
			}
		}

		string _mounting;

		public override ViewItemUserControl GenerateViewItemUserControl()
		{
			return new BDewarping_ViewItemUserControl(this);
		}

		public override PropertiesUserControl GeneratePropertiesUserControl()
		{
			return new BDewarping_PropertiesUserControl(this);
		}

		public override PropertiesWpfUserControl GeneratePropertiesWpfUserControl()
		{
			return new BDewarping_PropertiesUserControl_WPF(this);
		}

		public Item SelectedCamera
		{
			set
			{
				_selectedCamera = value;
				// This FQID XML is the key part that PropertiesLoaded, the Mounting and Model
				// setters and SetPreset read back.
				SetProperty(ClientControl.EmbeddedCameraFQIDProperty, _selectedCamera.FQID.ToXmlNode().OuterXml);
				SaveProperties();
			}
			get
			{
				return _selectedCamera;
			}
		}

		public UInt16 NofPresets
		{
			get { return _maxNofPresets; }
		}

		public string Mounting
		{
			set
			{
				_mounting = value;
				// The field always changes, but it is persisted only when a camera is embedded.
				string embeddedCamera = GetProperty(ClientControl.EmbeddedCameraFQIDProperty);
				EnvironmentManager.Instance.Log(false, BDewarping_Definition.StaticName + ": ViewItemManager", "SetMounting: " + value + " fqid: " + embeddedCamera);
				if (!String.IsNullOrEmpty(embeddedCamera))
				{
					SetProperty(propMounting + embeddedCamera, value);
					SaveProperties();
				}
			}
			get
			{
				return _mounting;
			}
		}

		string _model;

		public string Model
		{
			set
			{
				_model = value;
				string embeddedCamera = GetProperty(ClientControl.EmbeddedCameraFQIDProperty);
				EnvironmentManager.Instance.Log(false, BDewarping_Definition.StaticName + ": ViewItemManager", "SetModel: " + value + " fqid: " + embeddedCamera);
				if (!String.IsNullOrEmpty(embeddedCamera))
				{
					SetProperty(propModel + embeddedCamera, value);
					SaveProperties();
				}
			}
			get
			{
				return _model;
			}
		}

		public Preset GetPreset(int index)
		{
			return _presets[index] as Preset;
		}

		public void SetPreset(Preset value, int index)
		{
			// Without an embedded camera, nothing changes, not even the in-memory slot.
			string embeddedCamera = GetProperty(ClientControl.EmbeddedCameraFQIDProperty);
			if (!String.IsNullOrEmpty(embeddedCamera))
			{
				try
				{
					// Any exception while storing is caught and dropped, so callers get no failure
					// signal.
					_presets[index] = value;
					SetProperty(propPreset + embeddedCamera + Convert.ToString(index) + "Config", value.Config);
					SetProperty(propPreset + embeddedCamera + Convert.ToString(index) + "Name", value.Name);
					SaveProperties();
				}
				catch (Exception)
				{
				}
			}
		}


	}
}
