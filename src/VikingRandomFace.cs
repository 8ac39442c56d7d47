/*
 * Turns on one random beard child and at most one helmet child at Start.
 */
using UnityEngine;

public class VikingRandomFace : MonoBehaviour
{

  void Start()
  {
    int beard = Random.Range(0, transform.Find("Beard").childCount);
    // Three extra values match no child, so with 4 helmets 3 of 7 rolls leave the head bare.
    int helmet = Random.Range(0, transform.Find("Helmet").childCount + 3);


    for (int i = 0; i < transform.Find("Beard").childCount; i++) {
      if (i == beard) {
        transform.Find("Beard").GetChild(i).transform.gameObject.SetActive(true);
      }
    }

    for (int i = 0; i < transform.Find("Helmet").childCount; i++) {
      if (i == helmet) {
        transform.Find("Helmet").GetChild(i).transform.gameObject.SetActive(true);
      }
    }
    
  }

  void Update()
  {
    
  }
}
