using UnityEngine;

// ReSharper disable once CheckNamespace
// ReSharper disable once UnusedMember.Local
public class LevelManager : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
