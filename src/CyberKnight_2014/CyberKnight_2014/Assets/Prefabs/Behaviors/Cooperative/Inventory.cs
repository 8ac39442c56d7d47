/*
 * Holds an inventory's item list and owned item numbers; existingItems returns a fresh copy of
 * allItems, sometimes extended with a DLC item.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour {
	public string name;
	public List<Item> allItems;
	public List<int> ownedItems;

	public List<Item> existingItems
	{
	  get {
	    List<Item> items = new List<Item>(allItems);
	    AssetBundle bundle = BundleLoader.instance.getDLCAssetBundle("CollectorsDLC");
	    // The name field is checked for Squire, but the GameObject's own name for Tutorial.
	    if (name.Contains("Squire") && !this.gameObject.name.Contains("Tutorial") && bundle != null) {
	      Object[] assets = bundle.LoadAllAssets();
	      items.Add((assets[0] as GameObject).GetComponent<Item>());
	    }
	    return items;
	  }
	}
}
