/*
 * Places a one-time pickup in a stage that grants souls, essence, potions or items when the player
 * touches it. When the stage becomes ready, it builds a save key from the page id, the stage
 * object's name and its own name. It stays valid only while the save data holds 0 for that key.
 * Active grants the item, shows a message, writes 1 under the key and revalidates, which hides
 * PresentObject and disables the collider.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class PickUpItemTrigger : MonoBehaviour {
    public EGameItemType ItemType;
    public int Id;
    public int Amount;
    public GameObject PresentObject;

    private Collider2D _collider;
    private bool _isValid;
    /// <summary>
    /// Save key built by RefreshUniqueMark; two pickups with the same object name on the same stage
    /// and page share one collected state.
    /// </summary>
    private string _uniqueEventMark = string.Empty;


    public bool IsValid {
        get {
            return _isValid;
        }
        private set {
            _isValid = value;
            
            if(PresentObject)
            {
                PresentObject.SetActive(_isValid);
            }
            else
            {
                Debug.LogErrorFormat("PickUpItemTrigger: {0} 没有配置EffectObject", gameObject.name);
            }

            // Disabling the collider stops further trigger events once the pickup is collected.
            _collider.enabled = _isValid;
        }
    }


	// Use this for initialization
	void Start () {
        gameObject.layer = XUtil.GetGGC().TriggerLayerId;

        // The collider reference used by the IsValid setter is assigned here.
        _collider = GetComponent<Collider2D>();
        _collider.isTrigger = true;
    }

    void OnEnable()
    {
        Singleton<StageManager>.Instance.AddStageReadyListoner(OnStageReady);
    }

    void OnDisable()
    {
        Singleton<StageManager>.Instance.RemoveStageReadyListoner(OnStageReady);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if( IsValid && Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
        {
            Active();
        }
    }

    /// <summary>
    /// Does no validity check itself; OnTriggerEnter2D checks IsValid before calling it.
    /// </summary>
    public void Active()
    {
        switch(ItemType)
        {
            case EGameItemType.Souls:
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(Amount);

                var soulMessage = new ShowMessageWindow.ItemMessage("Soul", Amount, 1050, 1051);
                Singleton<UIManager>.Instance.ShowMessageOfItem(soulMessage);
                break;
            case EGameItemType.Essence:
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifyEssence(Amount);

                var essenceMessage = new ShowMessageWindow.ItemMessage("Essence",Amount,1060, 1061);
                Singleton<UIManager>.Instance.ShowMessageOfItem(essenceMessage);
                break;
            case EGameItemType.Potion:
                Singleton<SaveDataManager>.Instance.CurrProtagData.AddPotion(Amount);

                var potionMessage = new ShowMessageWindow.ItemMessage("Potion", Amount,1070,1071);
                Singleton<UIManager>.Instance.ShowMessageOfItem(potionMessage);
                break;
            case EGameItemType.Equip:
            // Equip and StoryItem share one path through ChangeStoryItemCount; an unknown Id
            // returns null and only logs a warning, but the save key is still marked below.
            case EGameItemType.StoryItem:
                var item = Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(Id,Amount);

                if ( item != null)
                {
                    var questItemMessage = new ShowMessageWindow.ItemMessage(item.IconName, Amount, item.NameId,item.DescriptionId);
                    Singleton<UIManager>.Instance.ShowMessageOfItem(questItemMessage);
                }
                else
                {
                    Debug.LogWarning("无效的物品Id: " + Id);
                }
                break;
            default:
                break;
        }

        // Writing 1 makes CheckMarkValidation return false, so the pickup is hidden, and
        // OnStageReady keeps it hidden while the save data holds that value.
        Singleton<SaveDataManager>.Instance.SetEventValue(_uniqueEventMark, 1, false);
        IsValid = CheckMarkValidation();
    }

    //将这个事件的唯一标识存储
    private void RefreshUniqueMark()
    {
        // Rebuilds the key only when the stage manager is ready and the save data manager and its
        // game data exist; otherwise the previous key is kept.
        if (Singleton<StageManager>.Instance != null && Singleton<StageManager>.Instance.IsReady &&
            Singleton<SaveDataManager>.Instance != null && Singleton<SaveDataManager>.Instance.CurrGameData != null)
        {
            _uniqueEventMark = Singleton<StageManager>.Instance.CurrPageId + Singleton<StageManager>.Instance.CurrStage.gameObject.name + name;
        }
    }

    private bool CheckMarkValidation()
    {
        if (Singleton<SaveDataManager>.Instance != null)
        {
            return Singleton<SaveDataManager>.Instance.GetEventValue(_uniqueEventMark) == 0;
        }
        else
        {
            // With no SaveDataManager, the pickup counts as valid.
            return true;
        }
    }


    private void OnStageReady(bool ready)
    {
       if(ready)
        {
            RefreshUniqueMark();
            IsValid = CheckMarkValidation();
        }
    }
}
