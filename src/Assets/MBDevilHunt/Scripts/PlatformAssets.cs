using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages assets that change based on hardware and driver platform.
/// </summary>
public class PlatformAssets : MonoBehaviour {
	[Serializable]
	public class Asset {
		public string name; // the name of the prefab
		public GameObject asset; // the prefab to pull from
	}

	[Serializable]
	public class ControllerEntry {
		[UnityEngine.SerializeField]
		private string _platformName;
		[UnityEngine.SerializeField]
		private Rewired.Data.Mapping.HardwareJoystickMap _hardwareJoystickMap;
		[UnityEngine.SerializeField]
		private GlyphEntry[] _glyphEntries;

		public Guid JoystickId { get { return _hardwareJoystickMap.Guid; } }

		public Sprite GetGlyph(int elementIdentifierId, Rewired.AxisRange axisRange) {
			for(int i = 0; i < _glyphEntries.Length; i++) {
				if(_glyphEntries[i].ElementIdentifierId != elementIdentifierId) continue;
				return _glyphEntries[i].GetGlyph(axisRange);
			}
			return null;
		}
	}

	[Serializable]
	public class GlyphEntry {
		[UnityEngine.SerializeField]
		private int _elementIdentifierId;
		[UnityEngine.SerializeField]
		private Sprite _glyph;
		[UnityEngine.SerializeField]
		private Sprite _glyphPositive;
		[UnityEngine.SerializeField]
		private Sprite _glyphNegative;

		public int ElementIdentifierId {
			get { return _elementIdentifierId; }
		}

		public Sprite GetGlyph(Rewired.AxisRange axisRange) {
			switch(axisRange) {
				case Rewired.AxisRange.Full:
					return _glyph;
				case Rewired.AxisRange.Negative:
					return _glyphNegative;
				case Rewired.AxisRange.Positive:
					return _glyphPositive;
			}
			return _glyph;
		}
	}

	[UnityEngine.SerializeField]
	private ControllerEntry _defaultControllerEntry;
	[UnityEngine.SerializeField]
	private ControllerEntry[] _controllerEntries;

	public List<Asset> assetList;

	static PlatformAssets instance; // singleton instance

	// Use this for initialization
	void Start () {
		instance=this;
		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Gets an asset prefabs
	/// </summary>
	/// <remarks>
	/// Prefab must be set up in this component
	/// </remarks>
	/// <param name="name">name in component</param>
	/// <returns></returns>
	public static GameObject getAsset(string name){
		foreach(Asset asset in instance.assetList){
			if(asset.name==name){
				return asset.asset;
			}
		}
		return null;
	}

	/// <summary>
	/// Gets the controller glyph.
	/// </summary>
	public static Sprite GetGlyph(Guid joystickId, Rewired.ActionElementMap aem) {
		if(aem == null) return null;

		Rewired.AxisRange axisRange = (aem.axisType == Rewired.AxisType.None) ? Rewired.AxisRange.Full : aem.axisRange;

		// Find the right joystick
		ControllerEntry[] controllerEntries = instance._controllerEntries;
		for(int j = 0; j < controllerEntries.Length; j++) {
			if(controllerEntries[j].JoystickId != joystickId) continue;
			return controllerEntries[j].GetGlyph(aem.elementIdentifierId, axisRange);
		}

		// Or return default platform glyph
		return instance._defaultControllerEntry.GetGlyph(aem.elementIdentifierId, axisRange);
	}
}
