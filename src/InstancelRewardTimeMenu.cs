/*
 * Shows the completion screen for the current stage page. On show it finds the current
 * protagonist's record for that page, formats its fastest and latest clear times as hh:mm:ss and
 * marks the record cleared. When HasFirstReward equals 1, it walks the level config's RewardLevel
 * pairs and grants story items through TakeOldReward. A cancel, escape or confirm press closes the
 * menu and transfers back to the last page in normal level mode.
 */
using System;

public class InstancelRewardTimeMenu : MenuBase {
    private XTextMeshUGUI _txtFastestTime;
    private XTextMeshUGUI _txtClearTime;
    /// <summary>
    /// Guards InitView so the child text lookups happen once, on the first show.
    /// </summary>
    private bool m_InitView = false;

    private void InitView() {
        if (!m_InitView) {
            m_InitView = true;
            _txtFastestTime = transform.FindComponentAtPath<XTextMeshUGUI>("FastestTime");
            _txtClearTime = transform.FindComponentAtPath<XTextMeshUGUI>("ClearTime");
        }
    }

    protected override void OnShow() {
        base.OnShow();
        InitView();
        // With no current protagonist data, the text fields keep whatever they last showed.
        if (Singleton<SaveDataManager>.Instance.CurrProtagData != null) {
            ShowReward();
        }
    }

    private void ShowReward() {
        var instanceItem = Singleton<SaveDataManager>.Instance.CurrProtagData.GetInstance(Singleton<StageManager>.Instance.CurrPageId);
        if (instanceItem != null) {
            // TimeSpan(0, 0, s) splits seconds into hours, minutes and seconds; for example, 3725
            // is shown as 01:02:05.
            var fsesonds = new TimeSpan(0, 0, instanceItem.FastestClearSecond);
            _txtFastestTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", fsesonds.Hours, fsesonds.Minutes, fsesonds.Seconds);
            var seconds = new TimeSpan(0, 0, instanceItem.CurrentClearSecond);
            _txtClearTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", seconds.Hours, seconds.Minutes, seconds.Seconds);
            // The flag is set on the record every time the menu shows, before any reward handling.
            instanceItem.Cleared = true;
            //旧版奖励方式，每次第一次通关奖励道具
            if (instanceItem.HasFirstReward == 1) {
                var instanceConfig = AbsSingleton<ConfigManager>.Instance.GetInstanceLevelConfig(Singleton<StageManager>.Instance.CurrPageId);
                // Each key is passed on as a reward id and each value as a count string.
                var Iterator = instanceConfig.RewardLevel.GetEnumerator();
                while (Iterator.MoveNext()) {
                    TakeOldReward(Iterator.Current.Key, Iterator.Current.Value);
                }
            }
        }
    }

    private void TakeOldReward(int rewardId, string rewardNum) {
        // Artifact, Soul and Story reward types are skipped; every other id is treated as a story
        // item.
        switch ((ERewardType) rewardId) {
            case ERewardType.Artifact:
            case ERewardType.Soul:
            case ERewardType.Story:
                break;
            default:
                //已拥有物品数量
                int count = Singleton<SaveDataManager>.Instance.CurrProtagData.GetStoryItemCount(rewardId);
                //关卡持续要增加的物品数量
                int addCount = Int32.Parse(rewardNum);
                //有剧情物品，没有关联物品，并且物品奖励数量大于已获得物品数量
                if (count == 0 && addCount == 1) {
                    Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(rewardId, addCount);
                }

                break;
        }
    }

    public override void HandleInputCommand(InputCommandState inCmdState) {
        switch (inCmdState.InputCommand) {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
            case EInGameCommand.UI_Confirm:
                // Acts only on Press. It closes this UI, refreshes battle state before the
                // transfer, restores normal level mode, then transfers; the base handler still
                // runs afterwards for every command.
                if (inCmdState.InputState == EInputState.Press) {
                    Singleton<UIManager>.Instance.BackToPrevUI(UIType);
                    Singleton<BattleManager2D>.Instance.RefreshBeforeTransfer();
                    Singleton<GameInfo>.Instance.SetLevelMode(ELevelMode.Normal);
                    Singleton<StageManager>.Instance.TransferToLastPage();
                    PlayBackAudio();
                    inCmdState.Do();
                }

                break;
        }

        base.HandleInputCommand(inCmdState);
    }
}
