/*
 * Additively loads the ExtractionData15 scene if no ExtractionData exists, then destroys itself.
 */
using UnityEngine;

class CreateExtractionData15 : MonoBehaviour
{
    void Start()
    {
        if(ExtractionData.Instance() == null)
		{
        	Device.ClearShaderCache();
			Application.LoadLevelAdditive("ExtractionData15");
		}
		
		Destroy(gameObject);
	}
}
