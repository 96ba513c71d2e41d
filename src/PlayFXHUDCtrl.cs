using UnityEngine;
using System.Collections.Generic;


public class PlayFxHUDCtrl : UIBase
{
    public List<GameObject> PlayFxObjs = new List<GameObject>();
    public void PlayFXObj(GameObject obj,Vector2 offsex)
    {
        PlayFxObjs.Add(obj);
        // Deactivated while it is moved and reset, then activated again so its effects start over
        // at the given offset.
        obj.SetActive(false);
        obj.transform.SetParent(this.transform);
        obj.transform.ResetLocalPropertyS();
        obj.transform.localPosition = offsex;
        obj.SetActive(true);
    }
    /// <summary>
    /// Every effect still in the list (the FX manager takes out those it stops or recycles) is
    /// destroyed when the HUD is hidden; entries that are already destroyed are skipped.
    /// </summary>
    void OnDisable()
    {
        if (PlayFxObjs.Count > 0)
        {
            foreach (GameObject eachObject in PlayFxObjs)
            {
                if (eachObject)
                {
                    eachObject.SetActive(false);
                    GameObject.DestroyObject(eachObject);
                }
            }
            PlayFxObjs.Clear();
        }
    }
}
