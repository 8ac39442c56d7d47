using System.Collections.Generic;
using UnityEngine;
using MelteLor;

public class Node : MonoBehaviour {
	public bool oneShot;
	
	public bool canGoRight;
    public bool canGoLeft;
    public bool canGoUp;
	public bool canGoDown;
	
	public bool rightIsSecret;
	public bool leftIsSecret;
	public bool upIsSecret;
	public bool downIsSecret;
	
	public bool rightIsMain;
	public bool leftIsMain;
	public bool upIsMain;
	public bool downIsMain;
	
	public bool stopFromLeft = true, stopFromRight = true, stopFromTop = true, stopFromBottom = true;
	public List<GameObject> enemiesToKill;
	
	public bool isInitial;
	public bool hasUnderwaterExit;
	public bool hasUndersandExit;
	public bool waitForEvent;
	
	private GameObject root;
	private GameObject nodeCamera;
	private bool isActive;
	
	// geralmente true, se tiver algum spawn que tem q parar a camera false
	private bool cameraStopped;
	// indica se a camera esta dentro do node. Esse estado dura o tempo entre entrar e sair do node.
	private bool inNode;
	// indica se a camera esta saindo do node. Esse estado dura o tempo entre sair do node e voltar a entrar ou destruir o node.
	private bool leavingNode;
	// Tempo para a camera parar quando entra num node que deve parala.
	private float timeToStopCamera;
	// indique q o evento foi recebido
	private bool receivedEvent;
	
	private List<Spawner> spawners = new List<Spawner>();
	private List<Spawner> facultativeSpawners = new List<Spawner>();
	
	public bool isInNode {
        get {
            return cameraStopped;
        }
    }
	
	// Use this for initialization
	void Start () {
		root = GameObject.Find("Root");
		
		if (isInitial && GameState.GetInt("checkpoint") == 0)
        {
			inNode = true;
			
			if (rightIsMain) {
				exitNode(transform.Find("Go_Right").GetComponent<NodeExit>());
			} else if (leftIsMain) {
				exitNode(transform.Find("Go_Left").GetComponent<NodeExit>());
			} else if (upIsMain) {
				exitNode(transform.Find("Go_Up").GetComponent<NodeExit>());
			} else if (downIsMain) {
				exitNode(transform.Find("Go_Down").GetComponent<NodeExit>());
			}
		}
		
		foreach (Transform spawner in transform.Find("Spawners")) {
			(spawner.GetComponent<Collider2D>()).enabled = false;
			spawner.GetComponent<Spawner>().nodeSpawn = true;
			spawners.Add(spawner.GetComponent<Spawner>());
		}
		
		foreach (Transform spawner in transform.Find("FacultativeSpawners")) {
			(spawner.GetComponent<Collider2D>()).enabled = false;
			spawner.GetComponent<Spawner>().nodeSpawn = true;
			facultativeSpawners.Add(spawner.GetComponent<Spawner>());
		}
	}
	
	void Update() {
		if (inNode && !leavingNode && !cameraStopped) {
			timeToStopCamera -= Time.deltaTime;
		}else if (cameraStopped && nodeBeaten()) {
			activateExit();
		}
	}
	
	public void exitNode(NodeExit nodeExit) {
		foreach (Transform exit in transform) {
			if (exit.GetComponent<NodeExit>()) {
				(exit.GetComponent<Collider2D>()).enabled = false;
			}
		}
		
		string currentWay = "";
		
		if (!nodeExit.shouldNotShowWay) {
			switch (nodeExit.name) {
				case "Go_Up": {
					if (upIsMain) {
						currentWay = "Up";
					}else {
						currentWay = "Down";
					}
					break;
				}
				case "Go_Down": {
					if (downIsMain) {
						currentWay = "Down";
					}else {
						currentWay = "Up";
					}
					break;
				}
				case "Go_Right": {
					if (rightIsMain) {
						currentWay = "Right";
					}else {
						currentWay = "Left";
					}
					break;
				}
				case "Go_Left": {
					if (leftIsMain) {
						currentWay = "Left";
					}else {
						currentWay = "Right";
					}
					break;
				}
			}
		}
		
		root.BroadcastMessage("setGoingToEndStage", currentWay, SendMessageOptions.DontRequireReceiver);
		root.BroadcastMessage("OnSetGoHands", new object[]{false, false, false, false, false, false, false, false}, SendMessageOptions.DontRequireReceiver);
		root.BroadcastMessage("OnBCLeftNode", new Vector2(nodeExit.speedx, nodeExit.speedy), SendMessageOptions.DontRequireReceiver);
        root.BroadcastMessage("OnBCExitNode", nodeExit, SendMessageOptions.DontRequireReceiver);
		
		cameraStopped = false;
		leavingNode = true;

        if (oneShot)
        {
            base.GetComponent<Collider2D>().enabled = false;
        }
	}

    public void unlockNode()
    {
        receivedEvent = true;
    }
	
	private bool nodeBeaten() {
		foreach (Spawner spawner in spawners) {
			if (spawner != null) {
				foreach (GameObject spawnedObject in spawner.spawnedObjects) {
					if (spawnedObject != null && spawnedObject.tag != "Junk") {
						return false;
					}
				}
			}
		}
		
		foreach (Transform enemy in transform.Find("Enemies")) {
			if (enemy.gameObject != null && enemy.gameObject.tag != "Junk") {
				return false;
			}
		}
		
		foreach (GameObject enemy in enemiesToKill) {
			if (enemy != null && enemy.tag != "Junk") {
				return false;
			}
		}
		
		if (waitForEvent && !receivedEvent) {
			return false;
		}
		
		return true;
	}
	
	private void activateExit() {
		if (canGoRight) {
			((Collider2D)transform.Find("Go_Right").GetComponent<Collider2D>()).enabled = true;
		}
		if (canGoLeft) {
			((Collider2D)transform.Find("Go_Left").GetComponent<Collider2D>()).enabled = true;
		}
		if (canGoUp) {
			((Collider2D)transform.Find("Go_Up").GetComponent<Collider2D>()).enabled = true;
		}
		if (canGoDown) {
			((Collider2D)transform.Find("Go_Down").GetComponent<Collider2D>()).enabled = true;
		}
		
		turnOnGoHands(canGoUp && !upIsSecret, canGoDown && !downIsSecret, canGoLeft && !leftIsSecret, canGoRight && !rightIsSecret);
	}
	
	void OnStartGame() {
		isActive = true;
	}
	
	void OnTriggerStay2D(Collider2D other) {
		// tava tendo algum problema de camera travar no meio do node. essa eh uma rota de escape pra isso --
		// so fiz para camera normal, mas para uma camera q comece dentro deste node eh interessante implementar.
		if (other.tag == "MainCamera" && !cameraStopped && inNode && !leavingNode) {
			nodeCamera = other.gameObject;
			if (timeToStopCamera <= 0) {
				root.BroadcastMessage("OnBCEnterNode", this);
				
				// spawn all
				// do a camera parar, o node dela fica passando informacao pra o spawner
				// aka, porque eu coloco o collider do spawner em trigger, wtf
				foreach (Spawner spawner in spawners) {
					if (spawner != null) {
						// do the same thing the camera does
						spawner.gameObject.SendMessage("OnTriggerEnter2D", nodeCamera.GetComponent<Collider2D>());
					}
				}
				
				foreach (Spawner spawner in facultativeSpawners) {
					if (spawner != null) {
						spawner.gameObject.SendMessage("OnTriggerEnter2D", nodeCamera.GetComponent<Collider2D>());
					}
				}
				
				cameraStopped = true;
			}
		} else if (isInitial && other.tag == "MainCamera") {
			nodeCamera = other.gameObject;
		} else if (other.tag == "MainCamera" && !inNode && !leavingNode) {
			// camera saindo do node
			inNode = true;
			leavingNode = true;
			nodeCamera = other.gameObject;
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		if (other != null && other.tag == "MainCamera" && !inNode && !leavingNode && isActive) {
			Vector2 camSpeed = other.GetComponent<MainCameraBahavior>().speedVector;
			if ((camSpeed.x > 0 && stopFromLeft) || (camSpeed.x < 0 && stopFromRight) || (camSpeed.y > 0 && stopFromBottom) || (camSpeed.y < 0 && stopFromTop)) {
				inNode = true;
				timeToStopCamera = ((Vector2)(other.transform.position - transform.position)).magnitude / camSpeed.magnitude;
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D other) {
		if (other != null && other.tag == "MainCamera") {
			// camera sai do node
			inNode = false;
			leavingNode = false;
		}
	}
	
	void OnCameraChangeVelocity(Vector2 velocity) {
		if (inNode && !cameraStopped && nodeCamera != null) {
			Vector2 distanceBetween = transform.position - nodeCamera.transform.position;
			Vector2 camSpeed = nodeCamera.GetComponent<MainCameraBahavior>().speedVector;
			if (camSpeed.magnitude > 0) {
				timeToStopCamera = distanceBetween.magnitude / camSpeed.magnitude;
				leavingNode = ((camSpeed.x != 0 && distanceBetween.x != 0 && (camSpeed.x / Mathf.Abs(camSpeed.x) != distanceBetween.x / Mathf.Abs(distanceBetween.x))) || (camSpeed.y != 0 && distanceBetween.y != 0 && !(camSpeed.y / Mathf.Abs(camSpeed.y) == distanceBetween.y / Mathf.Abs(distanceBetween.y))));
			} else {
				timeToStopCamera = 0;
				leavingNode = false;
			}
		}
	}
	
	private void turnOnGoHands(bool up, bool down, bool left, bool right) {
		root.BroadcastMessage("OnSetGoHands", new object[]{up, down, left, right, upIsMain, downIsMain, leftIsMain, rightIsMain});
	}
}
