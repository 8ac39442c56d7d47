/*
 * Plain data for a purchasable item: index, base price, per-level prices, purchase limits and
 * display object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Item : MonoBehaviour {

	public int maxAvailable = 1;
	public int index;
	public int price;
	public bool canBuyMultiples;
	public List<int> pricePerLevel;
	public GameObject itemDisplayer;

}
