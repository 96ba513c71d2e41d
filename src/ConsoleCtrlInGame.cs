/*
 * Runs the in-game developer console window. Text typed into an InputField is echoed into a
 * TextMeshPro log, kept in a history for arrow-key recall, and dispatched by word count to
 * handlers that call the save-data, battle, stage, UI and FX singletons. A submission runs in this
 * order: OnInputEnd echoes the text, stores it in history, clears the recall cursor, runs
 * HandleCommand, empties the field and appends a separator. Two builders hold the log: LogContent
 * is everything shown, and SystemLogContent is only what the public Log method wrote. Hiding the
 * window rebuilds the display from SystemLogContent alone, so command echoes and their results are
 * dropped. Commands and arrow keys act only while the game manager reports the GameScene phase.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A WindowBase subclass, so UIManager shows and hides it through OnShow, Hide and
/// HandleInputCommand, while Update polls the keyboard directly for Escape and the arrow keys.
/// </summary>
public class ConsoleCtrlInGame : WindowBase
{
    public int LogAreaHeight = 975;
    /// <summary>
    /// Receives the whole LogContent string after every change, so the displayed text is replaced
    /// each time rather than added to.
    /// </summary>
    public TextMeshProUGUI LogText;
    /// <summary>
    /// Re-activated after each submission, each time the window is shown and on Escape, so typing
    /// focus keeps returning to it.
    /// </summary>
    public InputField CommandField;
    /// <summary>
    /// The inspector limits this to 10–100. StoreInputCommand removes the oldest entry only once
    /// the count is already greater than this, so the history can hold MaxCommandMemory + 1
    /// entries: 51 with the default of 50.
    /// </summary>
    [Range(10, 100)]
    public int MaxCommandMemory = 50;

    /// <summary>
    /// Everything currently shown. Cleared and reseeded by ResetContentInLog, and also written to
    /// directly by the one-word "list" command.
    /// </summary>
    private StringBuilder LogContent = new StringBuilder();
    /// <summary>
    /// Written only by Log. It is kept across Hide and is the only text restored when the log is
    /// reset.
    /// </summary>
    private StringBuilder SystemLogContent = new StringBuilder();
    /// <summary>
    /// Scratch builder shared by the help and listing methods. Each one empties it with Length = 0
    /// before use, so they must not call one another while building.
    /// </summary>
    private StringBuilder _tempSB = new StringBuilder();
    /// <summary>
    /// The trimmed command now being handled, set at the start of HandleCommand so that
    /// LogUnvalidCommand can quote it from any nested handler.
    /// </summary>
    private string _currCmd = string.Empty;
    /// <summary>
    /// Running count of displayed lines as measured by LineCountToShow. Appends add to it, and a
    /// reset recomputes it from the full text.
    /// </summary>
    private int _loggedLineCount = 0;
    /// <summary>
    /// Width of one tab stop, in the units BuildColumString uses to measure text (4 per Chinese
    /// character, 1.05 per other character).
    /// </summary>
    private float _tabLen = 10f; 
    /// <summary>
    /// Command history with the oldest first and the newest last. A command equal to the last
    /// stored one is not added again.
    /// </summary>
    private LinkedList<string> _prevCommands = new LinkedList<string>();
    /// <summary>
    /// Recall cursor into _prevCommands. Null means the user is not browsing, so the next Up arrow
    /// starts from the newest entry.
    /// </summary>
    private LinkedListNode<string> _rememberCmdIndex;

    /// <summary>
    /// onEndEdit fires when editing ends, whether by submitting or by losing focus. OnInputEnd
    /// ignores empty text, so losing focus with an empty field logs nothing.
    /// </summary>
    void Start()
    {
        CommandField.onEndEdit.AddListener(OnInputEnd);
        CommandField.ActivateInputField();
    }

    /// <summary>
    /// Refocuses the field each time the window opens, so the user can type at once.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        CommandField.ActivateInputField();
    }

    /// <summary>
    /// After the base hide, the log is cut back to the lines written by Log, so the next opening
    /// shows only system output.
    /// </summary>
    public override void Hide()
    {
        base.Hide();

        ResetContentInLog();
    }
    
    /// <summary>
    /// Polled every frame but does nothing outside GameScene. Escape is checked on key release, and
    /// each arrow key is checked on press, so one press moves the history cursor by one step.
    /// </summary>
    void Update()
    {
        if (Singleton<ManagerRoot>.Instance.GM.GamePhase == EGamePhase.GameScene)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                CommandField.ActivateInputField();
                Singleton<UIManager>.Instance.HideUI(EMenuType.ConsoleCommand);
            }

            // 通过上下方向键调出过场指令
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // Up moves toward older commands.
                RecoverBackPrevCommand();
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                // Down moves toward newer commands, and stepping past the newest one clears the
                // field.
                RecoverForwardPrevCommand();
            }
        }
    }

    /// <summary>
    /// Cancel and Escape share one branch and act only on the Press state. They close this window
    /// through its own UIType and then call Do on the state. Other commands fall through the switch
    /// untouched.
    /// </summary>
    public override void HandleInputCommand(InputCommandState inCmdState)
    {
        switch (inCmdState.InputCommand)
        {
            case EInGameCommand.UI_Cancel:
            case EInGameCommand.UI_Escape:
                {
                    if (inCmdState.InputState == EInputState.Press)
                    {
                        Singleton<UIManager>.Instance.HideUI(UIType);
                        inCmdState.Do();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Focus is restored before the empty check, so a blank submission still leaves the field
    /// ready. The echo and the history entry are written before the command runs, so its output
    /// appears under the echo. The cursor is reset so the next Up starts from this command.
    /// </summary>
    void OnInputEnd(string cmd)
    {
        CommandField.ActivateInputField();

        if (cmd.Length == 0)
        {
            return;
        }

        AppendLog(cmd);
        StoreInputCommand(cmd);
        ResetPrevCommandIndex();

        HandleCommand(cmd);
        // Cleared only after HandleCommand, so any handler that reads the field still sees the
        // submitted text.
        CommandField.text = string.Empty;

        // This yellow rule closes each command's output block, including commands that printed
        // nothing or were rejected.
        AppendLog("<color=#ffff56>------------------------------------------------------------------------------------------------------------------------</color>");
    }

    /// <summary>
    /// Entry point for other code. Writing to both builders is what lets these lines survive the
    /// reset on Hide, while the same line shows at once through AppendLog.
    /// </summary>
    public void Log(string content)
    {
        SystemLogContent.AppendLine(content);
        AppendLog(content);
    }

    /// <summary>
    /// AppendLine adds the newline, so callers pass bare text. The line count grows only by this
    /// content's own LineCountToShow, not by a recount of the whole log.
    /// </summary>
    void AppendLog(string content)
    {
        LogContent.AppendLine(content);
        LogText.text = LogContent.ToString();
        _loggedLineCount += content.LineCountToShow();

        UpdateLogAreaHeight();
    }

    #region 上下方向键调出指令输入
    /// <summary>
    /// Duplicates are dropped only against the newest entry: "help", "help", "fps", "help" stores
    /// help, fps, help. The trim happens before adding, so a full list gives up its oldest entry to
    /// make room.
    /// </summary>
    void StoreInputCommand(string cmd)
    {
        if (_prevCommands.Count > 0 && _prevCommands.Last.Value == cmd)
        {
            return;
        }

        if (_prevCommands.Count > MaxCommandMemory)
        {
            _prevCommands.RemoveFirst();
        }
        _prevCommands.AddLast(cmd);
    }

    /// <summary>
    /// From a null cursor this jumps to the newest entry. Otherwise it steps back one and stops at
    /// the oldest. Example with history [a, b, c]: Up shows c, then b, then a, then a again.
    /// </summary>
    void RecoverBackPrevCommand()
    {
        if (_prevCommands.Count > 0)
        {
            if (_rememberCmdIndex == null)
            {
                _rememberCmdIndex = _prevCommands.Last;
            }
            else
            {
                if (_rememberCmdIndex.Previous != null)
                {
                    _rememberCmdIndex = _rememberCmdIndex.Previous;
                }
            }

            CommandField.text = _rememberCmdIndex.Value;
        }
    }

    /// <summary>
    /// Does nothing unless browsing has started with Up. At the newest entry it empties the field
    /// but leaves the cursor on that entry. From [a, b, c] with the cursor on c, Down clears the
    /// field, and a following Up shows b.
    /// </summary>
    void RecoverForwardPrevCommand()
    {
        if (_prevCommands.Count > 0 && _rememberCmdIndex != null)
        {
            if (_rememberCmdIndex.Next != null)
            {
                _rememberCmdIndex = _rememberCmdIndex.Next;

                CommandField.text = _rememberCmdIndex.Value;
            }
            else
            {
                CommandField.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Called after every submitted command, so browsing always restarts from the newest entry.
    /// </summary>
    void ResetPrevCommandIndex()
    {
        _rememberCmdIndex = null;
    }
    #endregion

    /// <summary>
    /// Setting Length to 0 empties the builder before the system lines are copied back in. The line
    /// count is then recomputed from the rebuilt text instead of being adjusted.
    /// </summary>
    void ResetContentInLog()
    {
        LogContent.Length = 0;
        LogContent.Append(SystemLogContent);

        LogText.text = LogContent.ToString();
        _loggedLineCount = LogText.text.LineCountToShow();
        UpdateLogAreaHeight();
    }

    void UpdateLogAreaHeight()
    {
    }

    #region 调试指令相关
    /// <summary>
    /// Public, so other code can run commands too. It returns silently outside GameScene. Input is
    /// trimmed, then split on single spaces, and the number of parts picks the handler.
    /// </summary>
    public void HandleCommand(string cmd)
    {
        if (Singleton<ManagerRoot>.Instance.GM.GamePhase != EGamePhase.GameScene)
        {
            return;
        }

        cmd = cmd.Trim();
        _currCmd = cmd;

        // Split on one space keeps empty parts. "fill  ep" with two spaces gives three parts,
        // "fill", "" and "ep", which reaches the three-word handler, and an all-space input
        // becomes one empty word that ends as an invalid command.
        string[] parts = cmd.Split(' ');

        switch (parts.Length)
        {
            case 1:
                HandleOneWordCmd(parts[0]);
                break;
            case 2:
                HandleTwoWordCmd(parts[0], parts[1]);
                break;
            case 3:
                HandleThreeWordCmd(parts[0], parts[1], parts[2]);
                break;
            case 4:
                HandleFourWordCmd(parts[0], parts[1], parts[2], parts[3]);
                break;
            // Five or more words are rejected without looking at any word.
            default:
                LogUnvalidCommand();
                break;
        }
    }

    /// <summary>
    /// Quotes the whole trimmed command from _currCmd, in red, not just the word that failed to
    /// match.
    /// </summary>
    void LogUnvalidCommand()
    {
        AppendLog($"<color=#ff5628>无效的命令: {_currCmd}</color>");
    }

    /// <summary>
    /// Matching is exact and case-sensitive, so "Help" falls to the default branch.
    /// </summary>
    void HandleOneWordCmd(string opWord)
    {
        switch (opWord)
        {
            case "help":
                ListAllValidCommands();
                break;
            case "save":
                Singleton<SaveDataManager>.Instance.SaveCurrentData();
                AppendLog("保存游戏");
                break;
            case "idrule":
                ListIdRules();
                break;
            case "fps":
                // The message is chosen from the state before the toggle, so !isOpen means the
                // monitor HUD was just shown.
                bool isOpen = Singleton<UIManager>.Instance.IsShowingUI(EMenuType.GameMonitorHUD);
                if (isOpen)
                {
                    Singleton<UIManager>.Instance.HideUI(EMenuType.GameMonitorHUD);
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowUI(EMenuType.GameMonitorHUD);
                }

                AppendLog(!isOpen ? "打开帧率显示" : "关闭帧率显示");
                break;
            case "hud":
                // Flips the UIManager flag and then reports its new value.
                Singleton<UIManager>.Instance.ConsoleHidingHUD = !Singleton<UIManager>.Instance.ConsoleHidingHUD;

                AppendLog(Singleton<UIManager>.Instance.ConsoleHidingHUD ? "强制隐藏HUD" : "不强制隐藏HUD");
                break;
            case "gm":
                {
                    // Buff 11 acts as the on/off flag: any stacks present mean the mode is on.
                    // Turning it off removes the buff, passing int.MaxValue as the amount.
                    int buffStack = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.GetBuffStackCount(11);
                    if (buffStack > 0)
                    {
                        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.RemoveBuff(11, int.MaxValue, true);
                        
                        AppendLog("关闭无敌模式");
                    }
                    else
                    {
                        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.AddPreBuff(11, 100000000, 1);

                        // With no current protagonist data, only the buff is added and no
                        // artifacts are unlocked, but the message is still logged.
                        ProtagRuntimeData currData = Singleton<SaveDataManager>.Instance.CurrProtagData;
                        if (currData != null)
                        {
                            string[] skillWhiteList = null;
                            if (currData.CharacterEnum == EProtagnist.LuYunChuan)
                            {
                                skillWhiteList = XUtil.GetRealseCfg().LYCAllSkills;
                            }
                            else if (currData.CharacterEnum == EProtagnist.XiaHouXue)
                            {
                                skillWhiteList = XUtil.GetRealseCfg().XHXAllSkills;
                            }

                            // 判断相关的法器是否可以解锁
                            foreach (var pair in ConfigManager.ArtifactConfigs.DataDict.AsDictionary)
                            {
                                // Array.IndexOf scans the character's skill list once for each
                                // artifact key. An artifact is added only when its config key
                                // appears in that list.
                                if (System.Array.IndexOf(skillWhiteList, pair.Key) > -1)
                                {
                                    Singleton<SaveDataManager>.Instance.CurrProtagData.AddArtifact(pair.Key);
                                }
                            }
                        }

                        AppendLog("打开无敌模式");
                    }
                }
                break;
            case "pageid":
                // Prints the current page id followed by the stage name.
                AppendLog($"当前page信息: {Singleton<StageManager>.Instance.CurrPageId}: {Singleton<StageManager>.Instance.CurrStageName}");
                break;
            case "mlid":
                // Only flips the static flag and reports its new value. Other code reads the flag.
                StaticFlag.Flag_Mlid_Show = !StaticFlag.Flag_Mlid_Show;
                AppendLog(StaticFlag.Flag_Mlid_Show ? "界面显示多语言ID " : "界面不显示多语言ID");
                break;
            case "list":
                // Unity's object truthiness check, so a destroyed stage counts as missing.
                // FindChildrenNameRecursivelyLimit writes straight into LogContent with a limit of
                // 2, bypassing AppendLog, so the display text and the line count are updated by
                // hand here.
                if (Singleton<StageManager>.Instance.CurrStage)
                {
                    Singleton<StageManager>.Instance.CurrStage.transform.FindChildrenNameRecursivelyLimit(LogContent, 2);
                    LogText.text = LogContent.ToString();
                    _loggedLineCount += LogText.text.LineCountToShow();
                    UpdateLogAreaHeight();
                }
                else
                {
                    AppendLog("没有场景!");
                }
                break;
            case "instance":
                {
                    // For each instance config in turn, SetEventValue is called with the current
                    // character's prefix constant and that config's PageId. For any other
                    // character no event is set, but the unlock message is still logged.
                    var instanceIterator = ConfigManager.InstanceConfigs.ConfigDict.GetEnumerator();
                    switch (Singleton<SaveDataManager>.Instance.CurrGameData.CharaData.CharacterEnum)
                    {
                        case EProtagnist.LuYunChuan:
                            while (instanceIterator.MoveNext())
                            {
                                Singleton<SaveDataManager>.Instance.SetEventValue(XUtil.EVENT_LYC_InstancePrefix, instanceIterator.Current.Value.PageId);
                            }
                            break;
                        case EProtagnist.XiaHouXue:
                            while (instanceIterator.MoveNext())
                            {
                                Singleton<SaveDataManager>.Instance.SetEventValue(XUtil.EVENT_XHX_InstancePrefix, instanceIterator.Current.Value.PageId);
                            }
                            break;
                    }
                    AppendLog("解锁所有副本!");
                }
                break;
            case "clear_stats_ach":
                // Resets platform stats and achievements and writes no log line.
                Singleton<PlatformManager>.Instance.ResetAllStatsAndAchievements();
                break;
            default:
                LogUnvalidCommand();
                break;
        }
    }

    /// <summary>
    /// word2 is parsed once before the switch. value stays 0 when parsing fails, so each numeric
    /// subcommand checks isNum itself. int.TryParse accepts "-5" but rejects "12a".
    /// </summary>
    void HandleTwoWordCmd(string word1, string word2)
    {
        int value = 0;
        bool isNum = int.TryParse(word2, out value);

        switch (word1)
        {
            // Only "del save" is recognised. It removes the save data of the current slot.
            case "del":
                switch (word2)
                {
                    case "save":
                        Singleton<SaveDataManager>.Instance.RemoveCurrSlotSaveData();
                        AppendLog("已删除当前存档");
                        break;
                    default:
                        LogUnvalidCommand();
                        break;
                }
                break;
            // Each fill target calls a different system. Only ep writes any feedback, through the
            // HUD flash.
            case "fill":
                switch (word2)
                {
                    case "skills":
                        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.FillAllSkills();
                        break;
                    case "mana":
                        Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeEquipedArtifactManaByPercent(1);
                        break;
                    case "ep":
                        {
                            CapacityProp epProp = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties.GetCapacityProp(ECharPropType.EP);
                            float oldEp = epProp.PropValue;
                            Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.ChangeEp(999);
                            // The HUD flash is shown only when EP actually rose, and flashes the
                            // raw difference.
                            if (epProp.PropValue > oldEp)
                            {
                                ProtagnistHUDCtrl playerHUD = Singleton<UIManager>.Instance.GetUI<ProtagnistHUDCtrl>(EMenuType.ProtagnistHUD);
                                if (playerHUD)
                                {
                                    playerHUD.RecoverFlash(ECharPropType.EP, epProp.PropValue - oldEp);
                                }
                            }
                        }
                        break;
                    case "potion":
                        Singleton<SaveDataManager>.Instance.CurrProtagData.AddPotion(10);
                        break;
                    default:
                        LogUnvalidCommand();
                        break;
                }
                break;
            // Only "kill all" acts. Any other second word is ignored without the invalid-command
            // message.
            case "kill":
                if (word2 == "all")
                {
                    Singleton<BattleManager2D>.Instance.KillAllEnemies();
                }
                break;
            // Page-only form. It needs a numeric page id and refuses during battle. The three-word
            // form also passes a port.
            case "teleport":
                if (isNum)
                {
                    if (!Singleton<BattleManager2D>.Instance.IsInBattle)
                    {
                        Singleton<StageManager>.Instance.TransferToPage(value);
                    }
                    else
                    {
                        AppendLog("<color=#ff2828>战斗中不能传送！</color>");
                    }
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            // FindChildrenRecursively collects matching transforms under the current stage into a
            // HashSet, so each object is reported once. Every match logs two lines, plus two more
            // when it has a SpriteRenderer.
            case "findstg":
                if (Singleton<StageManager>.Instance.CurrStage)
                {
                    HashSet<Transform> findGOs = new HashSet<Transform>();
                    Singleton<StageManager>.Instance.CurrStage.transform.FindChildrenRecursively(word2, findGOs);
                    if (findGOs.Count > 0)
                    {
                        foreach (var go in findGOs)
                        {
                            GameObject goTarget = go.gameObject;
                            AppendLog($"{goTarget.name}: active self = {goTarget.activeSelf}, active in hierarchy = {goTarget.activeInHierarchy}\tLayer: {goTarget.layer}");
                            AppendLog($"pos: {goTarget.transform.position}\trot: {goTarget.transform.eulerAngles}\tscale: {goTarget.transform.localScale}");
                            var renderer = goTarget.GetComponent<SpriteRenderer>();
                            if (renderer)
                            {
                                AppendLog($"enabled: {renderer.enabled}  |order: {renderer.sortingOrder}  |sort layer: {renderer.sortingLayerName}  |mask: {renderer.maskInteraction}");
                                AppendLog($"sprite: {renderer.sprite.name}    material: {renderer.material}");
                            }
                        }
                    }
                    else
                    {
                        AppendLog(word2 + " is not exist");
                    }
                }
                else
                {
                    AppendLog("没有场景!");
                }
                break;
            // Unlike findstg, this searches the loaded scenes through GameObject.Find, which
            // returns only an active object and at most one.
            case "findsce":
                GameObject findRootGo = GameObject.Find(word2);
                if (findRootGo)
                {
                    AppendLog($"{findRootGo.name}: active self = {findRootGo.activeSelf}, active in hierarchy = {findRootGo.activeInHierarchy}");
                    AppendLog($"pos: {findRootGo.transform.position}\trot: {findRootGo.transform.eulerAngles}\tscale: {findRootGo.transform.localScale}");
                }
                else
                {
                    AppendLog(word2 + " is not exist");
                }
                break;
            // Activates every stage object that FindChildrenRecursively matches for word2 and logs
            // each one by name.
            case "show":
                if (Singleton<StageManager>.Instance.CurrStage)
                {
                    HashSet<Transform> showGOs = new HashSet<Transform>();
                    Singleton<StageManager>.Instance.CurrStage.transform.FindChildrenRecursively(word2, showGOs);
                    if (showGOs.Count > 0)
                    {
                        foreach (var go in showGOs)
                        {
                            GameObject showGo = go.gameObject;
                            showGo.SetActive(true);
                            AppendLog("active object: " + showGo.name);
                        }
                    }
                    else
                    {
                        AppendLog(word2 + " is not exist");
                    }
                }
                else
                {
                    AppendLog("没有场景!");
                }
                break;
            // Mirror of "show": deactivates every match under the current stage and logs each one.
            case "hide":
                if (Singleton<StageManager>.Instance.CurrStage)
                {
                    HashSet<Transform> hideGOs = new HashSet<Transform>();
                    Singleton<StageManager>.Instance.CurrStage.transform.FindChildrenRecursively(word2, hideGOs);
                    if (hideGOs.Count > 0)
                    {
                        foreach (var go in hideGOs)
                        {
                            GameObject hideGO = go.gameObject;
                            hideGO.SetActive(false);
                            AppendLog("deactive object: " + hideGO.name);
                        }
                    }
                    else
                    {
                        AppendLog(word2 + " is not exist");
                    }
                }
                else
                {
                    AppendLog("没有场景!");
                }
                break;
            // Writes the number straight into Application.targetFrameRate with no range check. In
            // Unity, -1 means the platform default.
            case "fr":
                if (isNum)
                {
                    Application.targetFrameRate = value;
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            // Stores the number in GameInfo.CompareFrame without any range check or message.
            case "compare":
                if (isNum)
                {
                    Singleton<GameInfo>.Instance.CompareFrame = value;
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            // Spawns enemy id value one unit in front of the player's feet, on the side the player
            // faces, with the powerful flag false.
            case "spawn":
                if (isNum)
                {
                    BaseAgent player = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
                    Vector2 pos = player.FeetPos + (player.IsFacingRight ? Vector2.right : Vector2.left);
                    SpawnInfo newEnemy = new SpawnInfo(value, false, pos);
                    Singleton<BattleManager2D>.Instance.EncounterWithEnemy(newEnemy);
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            // 0 turns Unity logging off, and any other number turns it on, so "log 2" enables it.
            case "log":
                if (isNum)
                {
                    Debug.unityLogger.logEnabled = value == 0 ? false : true;
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            // Same position as spawn. The scale's x is -1 when the player faces left, so the
            // effect is mirrored to match.
            case "playfx":
                if (isNum)
                {
                    BaseAgent player = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
                    Vector2 pos = player.FeetPos + (player.IsFacingRight ? Vector2.right : Vector2.left);
                    Singleton<FXManager>.Instance.PlayFx(value, pos, new Vector3(player.IsFacingRight ? 1 : -1, 1, 1));
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            // word2 is a bullet name and is passed on unchecked. The bullet starts at the player's
            // head, aimed right or left by facing, and carries the player and its SideCode.
            case "bullet":
                {
                    BaseAgent player = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
                    OrderInfo_Bullet info = new OrderInfo_Bullet(player.HeadPos
                        , Vector2.zero
                        , player.IsFacingRight ? Vector3.right : Vector3.left
                        , player
                        , player.SideCode);
                    Singleton<BattleManager2D>.Instance.SpawnBullet(word2, info);
                }
                break;
            case "sethp":
                if (isNum)
                {
                    Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties.SetHp(value);
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            // Only "list buff" is handled here. It prints each buff's key, state type and source
            // name, and other second words are ignored silently.
            case "list":
                switch(word2)
                {
                    case "buff":
                        AbilityManager abMgr = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr;
                        foreach (var buffPair in abMgr.Buffs)
                        {
                            string name = buffPair.Value.SrcData.Name;

                            AppendLog($"{buffPair.Key}: {buffPair.Value.StateType} | {name}");
                        }
                        break;
                }
                break;
            default:
                LogUnvalidCommand();
                break;
        }
    }

    /// <summary>
    /// word2 and word3 are both parsed up front. The get, add and del mission commands use only
    /// isNum2 (word3), while spawn and buff need both.
    /// </summary>
    void HandleThreeWordCmd(string word1, string word2, string word3)
    {
        int value1 = 0;
        bool isNum1 = int.TryParse(word2, out value1);
        int value2 = 0;
        bool isNum2 = int.TryParse(word3, out value2);

        switch (word1)
        {
            case "get":
                switch (word2)
                {
                    // Reads EventMarks directly, so a missing key can be told apart from a stored
                    // 0 and is reported in red.
                    case "ge":
                        {
                            int value = 0;
                            bool isMarked = Singleton<SaveDataManager>.Instance.CurrProtagData.EventMarks.TryGetValue(word3, out value);
                            if (!isMarked)
                            {
                                AppendLog($"<color=#ff5628>未记录事件\t{word3}\t(在游戏中，未记录事件的值默认返回0)</color>");
                            }
                            else
                            {
                                AppendLog($"事件值查询\t{word3}: {value}");
                            }
                        }
                        break;
                    // GetMissionName returning null doubles as the check that a config exists. A
                    // known id then reports whether the mark is held.
                    case "mission":
                        if (isNum2)
                        {
                            string missionName = GetMissionName(value2);
                            if (missionName != null)
                            {
                                bool hasMark = Singleton<SaveDataManager>.Instance.HasMissionMark(value2);
                                AppendLog((hasMark ? $"拥有" : $"没有") + $"MissionId {word3}: {missionName}");
                            }
                            else
                            {
                                AppendLog($"无效的Mission标记: {word3}");
                            }
                        }
                        else
                        {
                            LogUnvalidCommand();
                        }
                        break;
                    case "all":
                        switch (word3)
                        {
                            case "ge":
                                ListAllGameEvents();
                                break;
                            case "mission":
                                ListAllMissionMarks();
                                break;
                            default:
                                LogUnvalidCommand();
                                break;
                        }
                        break;
                    default:
                        LogUnvalidCommand();
                        break;
                }
                break;
            case "list":
                switch (word2)
                {
                    case "all":
                        switch(word3)
                        {
                            case "artifacts":
                                ListAllArtifacts();
                                break;
                            case "items":
                                ListAllItems();
                                break;
                            case "pages":
                                ListAllPages();
                                break;
                            default:
                                LogUnvalidCommand();
                                break;
                        }
                        break;
                    default:
                        LogUnvalidCommand();
                        break;
                }
                break;
            case "add":
                switch (word2)
                {
                    // Checks the mark first, so adding one twice logs a notice instead of calling
                    // AddMissionMark again.
                    case "mission":
                        if (isNum2)
                        {
                            string missionName = GetMissionName(value2);
                            if (missionName != null)
                            {
                                bool hasMark = Singleton<SaveDataManager>.Instance.HasMissionMark(value2);
                                if (hasMark)
                                {
                                    AppendLog($"已经存在Mission标记\t{word3}: {missionName}");
                                }
                                else
                                {
                                    Singleton<SaveDataManager>.Instance.AddMissionMark(value2);
                                    AppendLog($"添加Mission标记\t{word3}: {missionName}");
                                }
                            }
                            else
                            {
                                AppendLog($"无效的Mission标记: {word3}");
                            }
                        }
                        else
                        {
                            LogUnvalidCommand();
                        }
                        break;
                    case "all":
                        switch (word3)
                        {
                            // Same whitelist unlock as the "gm" command, but without the buff and
                            // without a log message.
                            case "artifacts":
                                ProtagRuntimeData playerData = Singleton<SaveDataManager>.Instance.CurrProtagData;
                                if (playerData != null)
                                {
                                    string[] skillWhiteList = null;
                                    if (playerData.CharacterEnum == EProtagnist.LuYunChuan)
                                    {
                                        skillWhiteList = XUtil.GetRealseCfg().LYCAllSkills;
                                    }
                                    else if (playerData.CharacterEnum == EProtagnist.XiaHouXue)
                                    {
                                        skillWhiteList = XUtil.GetRealseCfg().XHXAllSkills;
                                    }

                                    // 判断相关的法器是否可以解锁
                                    foreach (var pair in ConfigManager.ArtifactConfigs.DataDict.AsDictionary)
                                    {
                                        if (System.Array.IndexOf(skillWhiteList, pair.Key) > -1)
                                        {
                                            Singleton<SaveDataManager>.Instance.CurrProtagData.AddArtifact(pair.Key);
                                        }
                                    }
                                }
                                break;
                            default:
                                LogUnvalidCommand();
                                break;
                        }
                        break;
                    // TryParse accepts a sign, so "add soul -50" passes -50 unchanged to
                    // ModifySoul. The same holds for essence.
                    case "soul":
                        if (isNum2)
                        {
                            Singleton<SaveDataManager>.Instance.CurrProtagData.ModifySoul(value2);
                        }
                        else
                        {
                            LogUnvalidCommand();
                        }
                        break;
                    case "essence":
                        if (isNum2)
                        {
                            Singleton<SaveDataManager>.Instance.CurrProtagData.ModifyEssence(value2);
                        }
                        else
                        {
                            LogUnvalidCommand();
                        }
                        break;
                    // word3 goes straight to AddArtifact as a key, with no config check here.
                    case "artifact":
                        Singleton<SaveDataManager>.Instance.CurrProtagData.AddArtifact(word3);
                        break;
                    default:
                        LogUnvalidCommand();
                        break;
                }
                break;
            case "del":
                switch (word2)
                {
                    // Mirror of add mission: it removes the mark only when present and otherwise
                    // logs a notice.
                    case "mission":
                        if (isNum2)
                        {
                            string missionName = GetMissionName(value2);
                            if (missionName != null)
                            {
                                bool hasMark = Singleton<SaveDataManager>.Instance.HasMissionMark(value2);
                                if (!hasMark)
                                {
                                    AppendLog($"没有Mission标记\t{word3}: {missionName}");
                                }
                                else
                                {
                                    Singleton<SaveDataManager>.Instance.RemoveMissionMark(value2);
                                    AppendLog($"删除Mission标记\t{word3}: {missionName}");
                                }
                            }
                            else
                            {
                                AppendLog($"无效的Mission标记: {word3}");
                            }
                        }
                        else
                        {
                            LogUnvalidCommand();
                        }
                        break;
                    default:
                        LogUnvalidCommand();
                        break;
                }
                break;
            // Both the page id and the port must be numeric, and, as in the two-word form,
            // teleporting is refused during battle.
            case "teleport":
                int pageId = 0;
                bool pageIdIsNum = int.TryParse(word2, out pageId);
                if (pageIdIsNum && isNum2)
                {
                    if (!Singleton<BattleManager2D>.Instance.IsInBattle)
                    {
                        Singleton<StageManager>.Instance.TransferToPage(pageId, value2);
                    }
                    else
                    {
                        AppendLog("<color=#ff2828>战斗中不能传送！</color>");
                    }
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            // Any non-zero second number makes the enemy powerful, so "spawn 12 1" and "spawn 12
            // 5" behave alike. It spawns at the same spot as the two-word form.
            case "spawn":
                if(isNum1 && isNum2)
                {
                    BaseAgent player = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
                    bool isPowerful = value2 != 0;
                    Vector2 pos = player.FeetPos + (player.IsFacingRight ? Vector2.right : Vector2.left);
                    SpawnInfo newEnemy = new SpawnInfo(value1, isPowerful, pos);
                    Singleton<BattleManager2D>.Instance.EncounterWithEnemy(newEnemy);
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            case "resolution":
                break;
            // Adds buff value1 through the two-argument AddPreBuff, passing value2 as the second
            // argument. Both numbers must parse.
            case "buff":
                if (isNum1 && isNum2)
                {
                    Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.AddPreBuff(value1, value2);
                }
                else
                {
                    LogUnvalidCommand();
                }
                break;
            default:
                LogUnvalidCommand();
                break;
        }
    }

    /// <summary>
    /// word3 and word4 are parsed up front. "set ge" uses only the second number, while the item
    /// commands need both.
    /// </summary>
    void HandleFourWordCmd(string word1, string word2, string word3, string word4)
    {
        int value1 = 0;
        bool isNum1 = int.TryParse(word3, out value1);
        int value2 = 0;
        bool isNum2 = int.TryParse(word4, out value2);

        switch (word1)
        {
            case "set":
                switch (word2)
                {
                    // The event name in word3 can be any string. Only the value must parse, and
                    // the log echoes the raw word4 text.
                    case "ge":
                        if (isNum2)
                        {
                            Singleton<SaveDataManager>.Instance.SetEventValue(word3, value2);
                            AppendLog($"事件值修改\t{word3}: {word4}");
                        }
                        else
                        {
                            LogUnvalidCommand();
                        }
                        break;
                    default:
                        LogUnvalidCommand();
                        break;
                }
                break;
            case "add":
            case "del":
                switch (word2)
                {
                    case "item":
                        if (isNum1 && isNum2)
                        {
                            string itemName = GetItemName(value1);
                            // The item must exist in the config before the count is changed. A
                            // negative amount lowers the count (del takes the amount off), and the
                            // log adds "+" only for positive amounts.
                            if (itemName != null)
                            {
                                // Example: "del item 2001 3" passes -3 and logs " -3", "add item
                                // 2001 3" logs " +3", and "add item 2001 -2" passes -2 and logs "
                                // -2". The count shown is read from the item that
                                // ChangeStoryItemCount returns.
                                var item = Singleton<SaveDataManager>.Instance.CurrProtagData.ChangeStoryItemCount(value1, word1 == "del" ? -value2 : value2);
                                AppendLog($"道具 {itemName}{(word1 == "del" ? " -" : value2 > 0 ? " +" : " ")}{word4}\t\t当前持有数 {item.Count}");
                            }
                            else
                            {
                                AppendLog($"不存在道具 {value1}");
                            }

                        }
                        else
                        {
                            LogUnvalidCommand();
                        }
                        break;
                    default:
                        LogUnvalidCommand();
                        break;
                }
                break;
            default:
                LogUnvalidCommand();
                break;
        }
    }

    /// <summary>
    /// Builds the help table in _tempSB. BuildColumString pads each entry with tabs to a whole
    /// number of columns of the given width in tabs, explicit "\n" ends each row, and the column
    /// count it returns is ignored. The table is appended as one log entry.
    /// </summary>
    void ListAllValidCommands()
    {
        _tempSB.Length = 0;

        int columnCount = 0;
        _tempSB.Append(BuildColumString("help", "查询所有指令", 6, out columnCount));
        _tempSB.Append(BuildColumString("idrule", "id规范", 6, out columnCount));
        _tempSB.Append(BuildColumString("save", "保存游戏", 6, out columnCount));
        _tempSB.Append(BuildColumString("del save", "删除当前存档", 6, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("fill skills", "冷却所有技能", 6, out columnCount));
        _tempSB.Append(BuildColumString("fill mana", "充满法力", 6, out columnCount));
        _tempSB.Append(BuildColumString("fill ep", "补满耐力", 6, out columnCount));
        _tempSB.Append(BuildColumString("fill potion", "补满药水", 6, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("list all artifacts", "列出所有装备", 8, out columnCount));
        _tempSB.Append(BuildColumString("add all artifacts", "添加所有法器", 8, out columnCount));
        _tempSB.Append(BuildColumString("add artifact [法器名]", "添加法器", 8, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("list all items", "列出所有的道具", 8, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("add item [物品id] [数量]", "添加对应id的物品", 10, out columnCount));
        _tempSB.Append(BuildColumString("del item [物品id] [数量]", "删除对应id的物品", 10, out columnCount));
        _tempSB.Append(BuildColumString("buff [id] [时长]", "获得对应id的buff", 8, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("get all ge", "列出已有的GameEvent名称和值", 12, out columnCount));
        _tempSB.Append(BuildColumString("get ge [事件名]", "获取对应[事件名]的GameEvent值", 12, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("set ge [事件名] [事件值]", "设置对应[事件名]的GameEvent值", 16, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("get all mission", "列出已有的mission id", 12, out columnCount));
        _tempSB.Append(BuildColumString("get mission [任务id]", "检查是否拥有对应id的任务标记", 12, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("add mission [任务id]", "添加对应id的任务标记", 12, out columnCount));
        _tempSB.Append(BuildColumString("del mission [任务id]", "删除对应id的任务标记", 12, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("list all pages", "列出所有可用的page", 10, out columnCount));
        _tempSB.Append(BuildColumString("pageid", "获得当前Page的Id", 6, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("teleport [PageId] [PortId](PortId可省略)", "传送到对应Page的对应端口位置", 16, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("add soul [数量]", "添加指定数量的灵力", 8, out columnCount));
        _tempSB.Append(BuildColumString("add essence [数量]", "添加指定数量的精华", 8, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("kill all", "消除所有敌人", 6, out columnCount));
        _tempSB.Append(BuildColumString("fps", "帧率显示开关", 6, out columnCount));
        _tempSB.Append(BuildColumString("hud", "HUD显示开关", 6, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("gm", "无敌，并获得所有技能", 6, out columnCount));
        _tempSB.Append(BuildColumString("instance", "激活挑战副本", 6, out columnCount));
        _tempSB.Append(BuildColumString("mlid", "界面显示多语言ID", 6, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("list", "列出场景下2级名称", 6, out columnCount));
        _tempSB.Append(BuildColumString("show [字符]", "激活场景中名称包含字符的物件", 8, out columnCount));
        _tempSB.Append(BuildColumString("hide [字符]", "关闭场景中名称包含字符的物件", 8, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("fr [数字]", "设置帧率", 6, out columnCount));
        _tempSB.Append(BuildColumString("compare [数字]", "设置比较帧率", 8, out columnCount));
        _tempSB.Append(BuildColumString("spawn [id] [可选：0=杂兵，1=Boss]", "生成怪物", 10, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("log [0=关闭Log，1=打开Log]", "打开或关闭Debug.Log", 10, out columnCount));
        _tempSB.Append(BuildColumString("playfx [id]", "播放指定id的fx", 6, out columnCount));
        _tempSB.Append(BuildColumString("bullet [名字]", "发射指定名称的子弹", 8, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("findstg [字符]", "查找Stage中名称包含字符的物件", 10, out columnCount));
        _tempSB.Append(BuildColumString("findsce [字符]", "查找Scene中名称包含字符的物件", 10, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("resolution [width] [height]", "设置3D场景分辨率", 10, out columnCount));
        _tempSB.Append("\n");
        _tempSB.Append(BuildColumString("clear_stats_ach", "清除成就和统计数据", 10, out columnCount));
        
        AppendLog(_tempSB.ToString());
    }

    /// <summary>
    /// Appends one fixed multi-line text with colour tags, as a single log entry.
    /// </summary>
    void ListIdRules()
    {
        string contentInML = "多语言ID规则：\n<color=#56ff56>4位数id</color>\n1xxx，UI系统界面用语，例如角色属性、游戏概念、菜单选项\n2xxx，操作提示用语\n3xxx，主角名字\n4xxx，怪物名字\n5xxx，Boss名字\n6xxx，NPC名字\n<color=#56ff56>6位数id</color>\n1xxxx0，法器名称（100000 + 4位法器 Id *10）\n1xxxx1，法器描述（100001 + 4位法器 Id *10）\n2xxxx0，道具名称（200000 + 4位道具Id * 10）\n2xxxx1，道具描述（200001 + 4位道具Id * 10）\n3xxxxx，Page名称（300000 + 5位PageId）\n5xxxxx，技能描述（400000 + 5位技能 Id）\n7xxxx0，任务名称（700000 + 4位任务Id * 10）\n7xxxx1，任务描述（700001 + 4位任务Id * 10）\n<color=#56ff56>7位数id</color>\n1xxxxxx，台词";
        AppendLog(contentInML);
    }

    /// <summary>
    /// Entries are 8 tabs wide. maxColumn totals the columns used, and a newline is added when that
    /// total divided by 4 passes the row count. With one-column entries, a break follows the 4th,
    /// 8th and later entries, and a wider entry fills the row sooner.
    /// </summary>
    void ListAllGameEvents()
    {
        _tempSB.Length = 0;

        int lineCount = 0;
        int maxColumn = 0;

        foreach (var pair in Singleton<SaveDataManager>.Instance.CurrProtagData.EventMarks)
        {
            int colCount = 1;
            _tempSB.Append(BuildColumString(pair.Key, pair.Value.ToString(), 8, out colCount));

            maxColumn += colCount;
            if (maxColumn / 4 > lineCount)
            {
                lineCount++;
                _tempSB.Append("\n");
            }
        }

        if (lineCount + 1 > 0)
        {
            AppendLog(_tempSB.ToString());
        }
    }

    /// <summary>
    /// Uses the same four-per-row layout as ListAllGameEvents. Each mission id is printed with its
    /// name looked up through its language id.
    /// </summary>
    void ListAllMissionMarks()
    {
        _tempSB.Length = 0;

        int lineCount = 0;
        int maxColumn = 0;

        foreach (var pair in Singleton<SaveDataManager>.Instance.CurrProtagData.MissionMarks)
        {
            int colCount = 1;
            // 显示mission名称
            int missionNameMLId = XUtil.GetMissionNameLanguageId(pair);
            string missionName = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(missionNameMLId);
            _tempSB.Append(BuildColumString(pair.ToString(), missionName, 8, out colCount));

            maxColumn += colCount;
            if (maxColumn / 4 > lineCount)
            {
                lineCount++;
                _tempSB.Append("\n");
            }
        }

        if (lineCount + 1 > 0)
        {
            AppendLog(_tempSB.ToString());
        }
    }

    /// <summary>
    /// Tests maxColumn before adding the entry's width. With one-column entries, a newline follows
    /// the 6th, 12th and later entries, and lineCount goes up at the start of each row. Because the
    /// checks use exact remainders, an entry of two or more columns can step past them. An empty
    /// config logs nothing.
    /// </summary>
    void ListAllArtifacts()
    {
        _tempSB.Length = 0;

        int lineCount = 0;
        int maxColumn = 0;

        foreach (var pair in ConfigManager.ArtifactConfigs.DataDict.AsDictionary)
        {
            int colCount = 1;
            string value = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(pair.Value.NameMLId);
            _tempSB.Append(BuildColumString(pair.Key, value, 8, out colCount));

            if (maxColumn % 6 == 5)
            {
                _tempSB.Append("\n");
            }
            if (maxColumn % 6 == 0)
            {
                lineCount ++;
            }

            maxColumn += colCount;
        }

        if (lineCount > 0)
        {
            AppendLog(_tempSB.ToString());
        }
    }

    /// <summary>
    /// Rows of six columns, using the same running-total rule as the event list. Names come from
    /// the language table through each item's id.
    /// </summary>
    void ListAllItems()
    {
        _tempSB.Length = 0;

        int lineCount = 0;
        int maxColumn = 0;

        foreach (var pair in ConfigManager.ItemConfigs.ConfigDict)
        {
            int colCount = 1;

            // 显示item名称
            int itemNameMLId = XUtil.GetItemNameLanguageId(pair.Key);
            string itemName = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(itemNameMLId);
            _tempSB.Append(BuildColumString(pair.Key.ToString(), itemName, 8, out colCount));

            maxColumn += colCount;
            if (maxColumn / 6 > lineCount)
            {
                lineCount++;
                _tempSB.Append("\n");
            }
        }

        if (lineCount + 1 > 0)
        {
            AppendLog(_tempSB.ToString());
        }
    }

    /// <summary>
    /// Rows of six columns, using the same rule as the item list. The name comes from the page data
    /// itself, not from the language table.
    /// </summary>
    void ListAllPages()
    {
        _tempSB.Length = 0;

        int lineCount = 0;
        int maxColumn = 0;

        foreach (var pair in ConfigManager.PageDatas.EditorAPI_GetDataDict())
        {
            int colCount = 1;
            _tempSB.Append(BuildColumString(pair.Key.ToString(), pair.Value.Name, 8, out colCount));

            maxColumn += colCount;
            if (maxColumn / 6 > lineCount)
            {
                lineCount++;
                _tempSB.Append("\n");
            }
        }

        if (lineCount + 1 > 0)
        {
            AppendLog(_tempSB.ToString());
        }
    }
    
    /// <summary>
    /// Estimates width from title and description only, without the colour tags: 4 per Chinese
    /// character, 1.05 otherwise, plus 2 for ": ". Example: "fps" with a 6-character Chinese
    /// description gives 3.15 + 24 + 2 = 29.15. A 6-tab column is 60, so that is 1 column, the
    /// leftover is 30.85, and ceil gives 4 tabs. An exact fit leaves 0 and adds no tab.
    /// </summary>
    string BuildColumString(string title, string descript, int columLenInTab, out int columCount)
    {
        string command = $"<color=#ffff56>{title}</color>: {descript}";

        float columnRealLen = columLenInTab * _tabLen;
        
        float thisCmdRealLen = 0;
        foreach (var chr in title)
        {
            thisCmdRealLen += XUtil.IsChineseCharacter(chr) ? 4 : 1.05f;
        }
        foreach (var chr in descript)
        {
            thisCmdRealLen += XUtil.IsChineseCharacter(chr) ? 4 : 1.05f;
        }
        thisCmdRealLen += 2;

        columCount = Mathf.CeilToInt(thisCmdRealLen / columnRealLen);
        float leftLen = columCount * columnRealLen - thisCmdRealLen;
        int compensateTab = Mathf.CeilToInt(leftLen / _tabLen);
        if (compensateTab > 0)
        {
            command += new string('\t', compensateTab);
        }

        return command;
    }

    /// <summary>
    /// Returns null when the mission has no config, and the mission commands use that as their
    /// existence check. Otherwise it returns the localised name.
    /// </summary>
    string GetMissionName(int missionId)
    {
        var missionCfg = AbsSingleton<ConfigManager>.Instance.GetMissionConfig(missionId);
        if (missionCfg != null)
        {
            int missionNameMLId = XUtil.GetMissionNameLanguageId(missionId);
            string missionName = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(missionNameMLId);
            return missionName;
        }

        return null;
    }

    /// <summary>
    /// Same pattern for equipment: TryGetValue on EquipConfigs, then a name through the language
    /// table, or null when unconfigured.
    /// </summary>
    string GetEquipName(int equipId)
    {
        EquipmentConfigure equipCfg = null;
        ConfigManager.EquipConfigs.ConfigDict.TryGetValue(equipId, out equipCfg);
        if (equipCfg != null)
        {
            int nameMLId = XUtil.GetEquipmentNameLanguageId(equipId);
            string name = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(nameMLId);
            return name;
        }

        return null;
    }

    /// <summary>
    /// Returns null when the item id is not in ItemConfigs, which add and del item use to reject
    /// unknown ids before changing any count.
    /// </summary>
    string GetItemName(int itemId)
    {
        StoryItemConfigure itemCfg = null;
        ConfigManager.ItemConfigs.ConfigDict.TryGetValue(itemId, out itemCfg);
        if (itemCfg != null)
        {
            int nameMLId = XUtil.GetItemNameLanguageId(itemId);
            string name = Singleton<UIManager>.Instance.UIMultipleLanguage.GetValueOfId(nameMLId);
            return name;
        }

        return null;
    }
    #endregion
}
