using UnityEngine;
using MelteLor;

// On the InputRoot object: turns the second player's squire avatar on and off
public class CoopActivator : MonoBehaviour {

	public GameObject CoopAvatarPrefab;
	public Vector3 spawnOffset = new Vector3(-1, 1, 0);
	public float speedToUse = 2.73f;
	public bool _muteSFX;

	private bool _coopEnabled;
	private CoopAvatar _coopAvatar;
	private bool _inCutscene;
	private bool _stageBeaten;

	public bool CoopEnabled { get { return _coopEnabled; } }
	public CoopAvatar CoopAvatar { get { return _coopAvatar; } }

	// Only while the knight plays: started, alive, outside cutscenes and before the stage end
	public bool CanToggleCoop () {
		GryphonKnight.GryphonKnight knight = GryphonKnight.GryphonKnight.instance;
		return knight != null && knight.Started && knight.HP > 0 && !_inCutscene && !_stageBeaten;
	}

	public bool SetCoopEnabled (bool enable, bool force) {
		if (!force && !CanToggleCoop()) {
			return false;
		}

		if (enable != _coopEnabled) {
			_coopEnabled = enable;
			GameObject root = GameObject.Find("Root");
			GryphonKnight.GryphonKnight knight = GryphonKnight.GryphonKnight.instance;

			if (!enable) {
				DestroyCoopSquire();
			} else if (knight != null && knight.Started) {
				CreateCoopSquire(knight.transform);
			}

			if (knight != null) {
				root.BroadcastMessage("BCSquireUpdate", knight.gameObject, SendMessageOptions.DontRequireReceiver);
			}
			root.BroadcastMessage(enable ? "BCCoopIn" : "BCCoopOut", SendMessageOptions.DontRequireReceiver);

			if (!_muteSFX) {
				root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound(enable ? "Squire_CoopIn" : "Squire_CoopOut", gameObject);
			}
		}

		_muteSFX = false;
		return true;
	}

	public void CreateCoopSquire (Transform knight) {
		GameObject avatar = (GameObject)Instantiate(CoopAvatarPrefab, knight.position + spawnOffset, knight.rotation);
		avatar.layer = knight.gameObject.layer;
		avatar.transform.parent = knight.parent;
		_coopAvatar = avatar.GetComponent<CoopAvatar>();
		_coopAvatar.speed = speedToUse;
	}

	// A cutscene's OnCutsceneOver does not reach the InputRoot: it is over once none plays and the knight has input again
	void Update () {
		GryphonKnight.GryphonKnight knight = GryphonKnight.GryphonKnight.instance;
		if (_inCutscene && knight != null && knight.inputEnabled && !GameObject.Find("Root").GetComponent<CutsceneManager>().playing) {
			CutsceneOver();
		}
	}

	public void DestroyCoopSquire () {
		if (_coopAvatar != null) {
			Destroy(_coopAvatar.gameObject);
		}
		_coopAvatar = null;

		// the knight is gone (its OnDestroy clears the instance first): its cutscene and stage end are over
		if (GryphonKnight.GryphonKnight.instance == null) {
			_inCutscene = false;
			_stageBeaten = false;
		}
	}

	public void CutsceneStart () {
		_inCutscene = true;
		if (_coopAvatar != null) {
			_coopAvatar.gameObject.SetActive(false);
		}
	}

	public void CutsceneOver () {
		_inCutscene = false;
		if (_coopAvatar != null) {
			_coopAvatar.transform.position = GryphonKnight.GryphonKnight.instance.transform.position + spawnOffset;
			_coopAvatar.gameObject.SetActive(true);
		}
	}

	public void StageBeaten () {
		_stageBeaten = true;
	}
}
