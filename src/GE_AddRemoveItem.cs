/*
 * Applies one item change to the current protagonist's save data, chosen by ItemType. When the
 * event blocks, it also shows a message or artifact window, and closing that window runs OnFinish.
 * Souls, essence and potions change by Amount, equipment is added by Name, and story items change
 * count by Id. A non-blocking event opens no window and finishes at the end of Active, unless an
 * earlier branch has already finished it. With no protagonist data loaded, it finishes at once and
 * changes nothing.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GE_AddRemoveItem : GameEvent_Interactive
{
    public EGameItemType ItemType;
    public string Name = string.Empty;
    public int Id = 0;
    public int PrefixId = 0;
    public int Amount = 0;

    /// <summary>
    /// Blocking and interactive mean the same thing here: a non-blocking event never waits on a
    /// window.
    /// </summary>
    public override bool NeedInteraction
    {
        get { return !IsNonBlock; }
    }

    public override void Active()
    {
        base.Active();

        if (Singleton<SaveDataManager>.Instance.CurrProtagData == null)
        {
            OnFinish();
            return;
        }

        switch(ItemType)
        {
            case EGameItemType.Souls:
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(Amount);
                if (NeedInteraction)
                {
                    // The fixed label and two fixed ids fill the slots that the story-item case
                    // fills from the item's icon name, name id and description id. OnFinish runs
                    // through the message window's callback.
                    var itemMsg = new ShowMessageWindow.ItemMessage(
                        "Soul", Amount, 1050, 1051);
                    Singleton<UIManager>.Instance.ShowMessageOfItem(itemMsg, OnFinish);
                }
                break;

            case EGameItemType.Essence:
                Singleton<SaveDataManager>.Instance.CurrProtagData.ModifyEssence(Amount);
                if (NeedInteraction)
                {
                    var itemMsg = new ShowMessageWindow.ItemMessage(
                        "Essence", Amount, 1060, 1061);
                    Singleton<UIManager>.Instance.ShowMessageOfItem(itemMsg, OnFinish);
                }
                break;

            case EGameItemType.Potion:
                Singleton<SaveDataManager>.Instance.CurrProtagData.AddPotion(Amount);
                if (NeedInteraction)
                {
                    var itemMsg = new ShowMessageWindow.ItemMessage(
                        "Potion", Amount, 1070, 1071);
                    Singleton<UIManager>.Instance.ShowMessageOfItem(itemMsg, OnFinish);
                }
                break;

            case EGameItemType.Equip:
                {
                    // Ownership is checked before AddArtifact, so hasIt records whether the
                    // artifact was held before this event; an artifact already owned skips the get
                    // window.
                    bool hasIt = Singleton<SaveDataManager>.Instance.CurrProtagData.GetOwnedArtifact(Name) != null;
                    // A null result means Name matched no artifact; the blocking branch then logs
                    // a warning and finishes.
                    Artifact.Artifact newArti = Singleton<SaveDataManager>.Instance.CurrProtagData.AddArtifact(Name);
                    if (NeedInteraction)
                    {
                        if (newArti != null)
                        {
                            Artifact.Artifact equipedArti = Singleton<SaveDataManager>.Instance.CurrProtagData.EquipedArtifact;
                            // With nothing equipped, the new artifact is put into the current
                            // slot; an artifact that is already equipped is left as it is.
                            if (equipedArti == null)
                            {
                                int currentSlot = Singleton<SaveDataManager>.Instance.CurrProtagData.ArtifactCurrentSlot;
                                Singleton<SaveDataManager>.Instance.CurrProtagData.SetArtifactSlot(newArti.UniqueName, currentSlot);
                            }

                            if (!hasIt)
                            {
                                // The event finishes through the hide action added once the window
                                // is handed to the callback, not right here.
                                Singleton<UIManager>.Instance.ShowUI<GetActifactWindow>(EMenuType.GetActifactWindow, (actifact, info) =>
                                {
                                    if (actifact)
                                    {
                                        actifact.ShowActifact(newArti);
                                        actifact.AddHideAct(OnFinish);
                                    }
                                });
                            }
                            else
                            {
                                OnFinish();
                            }
                        }
                        else
                        {
                            Debug.LogWarning("无效的法器Id: " + Id);
                            OnFinish();
                        }
                    }
                }
                break;

            case EGameItemType.StoryItem:
                {
                    // An item already held as a single item is left unchanged, and the event
                    // finishes before any count change or message.
                    if(Singleton<SaveDataManager>.Instance.CurrProtagData.HasSingleItem(Id))
                    {
                        OnFinish();
                        return;
                    }

                    // A null return sends the blocking branch to the warning path instead of a
                    // message.
                    StoryItem storyItem = Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(Id, Amount);
                    if (NeedInteraction)
                    {
                        if (storyItem != null)
                        {
                            var itemMsg = new ShowMessageWindow.ItemMessage(
                                storyItem.IconName, Amount, storyItem.NameId, storyItem.DescriptionId);
                            Singleton<UIManager>.Instance.ShowMessageOfItem(itemMsg, OnFinish);
                        }
                        else
                        {
                            Debug.LogWarning("无效的物品Id: " + Id);
                            OnFinish();
                        }
                    }
                }
                break;
        }

        // Non-blocking paths open no window, so the event finishes here right after the change.
        if (!NeedInteraction)
        {
            OnFinish();
        }
    }

}
