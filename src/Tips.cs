/*
 * Activates one randomly chosen tip object from the list on start.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tips : MonoBehaviour {
  public List<GameObject> tips = new List<GameObject>();

	void Start () {
    tips[Random.Range(0, tips.Count)].SetActive(true);
	}
}
