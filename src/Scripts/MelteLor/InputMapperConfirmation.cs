using Rewired;
using UnityEngine;

namespace MelteLor {
    // The dialog asking whether a key already used by another action should be taken from it.
    public class InputMapperConfirmation : MonoBehaviour {
        // A ConfirmMenu prefab with a child TextMesh "Conflict" that names the action using the key.
        public GameObject confirmMenu;

        public GUI.ConfirmMenu ShowWindow(int conflictCategoryId, string conflictActionName) {
            GameObject newMenu = (GameObject)Instantiate(confirmMenu, transform.position + new Vector3(0, 0, -2), transform.rotation);
            string player = conflictCategoryId == ReInput.mapping.GetMapCategoryId("Squire") ? "Squire" : "Oliver";
            newMenu.transform.Find("Conflict").GetComponent<TextMesh>().text = player + ": " + conflictActionName;
            return newMenu.GetComponent<GUI.ConfirmMenu>();
        }
    }
}
