/*
 * Sets the protagonist's revive page to PageId, or to the stage's current page when PageId is -1,
 * then finishes.
 */
using UnityEngine;

public class GE_SetRevivePage : GameEvent {

    public int PageId = -1;

	public override void Active () {
        base.Active();

        Singleton<SaveDataManager>.Instance.CurrProtagData.RevivePageId = PageId == -1 ? Singleton<StageManager>.Instance.CurrPageId : PageId;
        
        OnFinish();
    }

}
