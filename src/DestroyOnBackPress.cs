using UnityEngine;

class DestroyOnBackPress : MonoBehaviour 
{
	// Update is called once per frame
	void Update ()
	{
		// Should listen for BackKeyHandler messages really, but most windows have their own modal Update loop
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Destroy(gameObject);
		}
	}
}
