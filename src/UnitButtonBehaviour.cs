/*
 * Switches a unit action button between an active and an inactive look. Awake finds the child
 * images named "ActiveImage" and "InactiveImage", throws if either is missing, and starts the
 * button inactive. active(bool) sets the Button's interactable flag and shows exactly one of the
 * two images.
 */
using UnityEngine;
using UnityEngine.UI;




public class UnitButtonBehaviour : MonoBehaviour {

    GameObject activeGO;
    GameObject inactiveGO;
    

    void Awake()
    {
	    
        foreach (Transform childTransform in gameObject.GetComponent<Transform>())
        {
            if (childTransform.gameObject.name == "ActiveImage")
                activeGO = childTransform.gameObject;

            if (childTransform.gameObject.name == "InactiveImage")
                inactiveGO = childTransform.gameObject;
        }

        if (activeGO == null || inactiveGO == null)
            throw new UnityException("Unit button " + gameObject.name + " must have both an active an inactive image");
        
        // Every button starts inactive: not clickable and showing the inactive image.
        active(false);
    }

    public void active(bool active)
    {
	    gameObject.GetComponent<Button>().interactable = active;
                
        activeGO.SetActive(active);
	    inactiveGO.SetActive(!active);
    }
}
