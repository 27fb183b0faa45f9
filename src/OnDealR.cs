using UnityEngine;

public class OnDealR : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Has an empty body, so calling it changes nothing.
    /// </summary>
    public void OnDeal()
    {
        
    }
}
