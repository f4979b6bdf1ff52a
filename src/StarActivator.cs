/*
 * Reactivates every child star of this object so each new round starts with all stars collectible
 * again.
 */
using UnityEngine;

public class StarActivator : MonoBehaviour
{

    //Aktiviert alle Sterne - wird jedesmal bei einem neuen Versuch aufgerufen
    public void ActivateStars()
    {
        for(int i = 0; i < gameObject.transform.childCount; i++)
        {
            gameObject.transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
