/*
 * Throws a ring of power-ups from this point once in Start, with the count chosen by difficulty.
 * After timeToStop seconds it stops them, reparents them under Root, enables their colliders and
 * destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpSpreader : MonoBehaviour {

	public List<GameObject> powerupModel;
	public float speed = 1;
	public float timeToStop = 1;
	public int easyQuantity = 6;
	public int normalQuantity = 3;
	public int quantity = -1;
	public bool random;
	public float angleOffset = 90;

	#region PROPRIEDADES

	public bool spawnWithoutCollider;

	/// <summary>
	/// Vai spawnar tanto os powerups chacoalha como os que não.
	/// </summary>
	public bool mixed;

	List<GameObject> spawnedObjs = new List<GameObject>();

	#endregion

	GameObject root;

	float ratio;

	void Start () {

		// A quantity of -1 means choose by difficulty. Difficulty 0 uses easyQuantity (or random
		// 4..easyQuantity), and any other difficulty uses normalQuantity (or random
		// 2..normalQuantity). The int Random.Range excludes its upper bound, hence the +1.
		if (quantity == -1 && MelteLor.GameState.GetInt ("CurrentDifficulty", 0) == 0) {

			if (random)
				quantity = Random.Range (4, easyQuantity + 1);
			else
				quantity = easyQuantity;

		} else if (quantity == -1) {

			if (random)
				quantity = Random.Range (2, normalQuantity + 1);
			else
				quantity = normalQuantity;
		}

		// On difficulty 2 a mixed spread is halved by integer division, so 3 becomes 1.
		if (MelteLor.GameState.GetInt ("CurrentDifficulty", 0) == 2 && mixed) {
			quantity /= 2;
		}
		
		if (quantity > 0) {
			// Spreads the power-ups evenly around a circle, for example 4 power-ups are spaced 90
			// degrees apart.
			ratio = 360 / quantity;
			root = GameObject.Find ("Root");

			int modelChange = 0;

			for (int index = 0; index < quantity; index++) {
				GameObject temp = (GameObject)Instantiate (powerupModel [modelChange], transform.position, transform.rotation);

				spawnedObjs.Add(temp);

				temp.GetComponent<Rigidbody2D> ().velocity = new Vector2 (Mathf.Cos ((Mathf.PI / 180) * (transform.eulerAngles.z + 180 + angleOffset - ratio * index)) * speed,
					Mathf.Sin ((Mathf.PI / 180) * (transform.eulerAngles.z + 180 + angleOffset - ratio * index)) * speed);

				temp.GetComponent<Collider2D>().enabled = !spawnWithoutCollider;

				// Objeto alterna modelos
				if (powerupModel.Count > 1) {
					// Alternates models 0, 1, 0, 1 and so on. On difficulty 2 modelChange never
					// becomes 1, so only the first model is used.
					if (modelChange != 0)
						modelChange = 0;
					else {
						if (MelteLor.GameState.GetInt ("CurrentDifficulty", 0) != 2) {
							modelChange = 1;
						}
					}
				}
			}
		}

	}

	// Update is called once per frame
	void Update () {
		if (timeToStop > 0) {
			timeToStop -= Time.deltaTime;

			if (timeToStop < 0) {
				foreach (var powerupObj in spawnedObjs) 
				{
					powerupObj.transform.parent = root.transform;
					powerupObj.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
					powerupObj.GetComponent<Collider2D>().enabled = true;
				}

				Destroy (gameObject);
			}
		}

	}
}
