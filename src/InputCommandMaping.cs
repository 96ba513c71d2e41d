/*
 * Binds game commands to lists of keyboard codes and gamepad button codes, both stored as ints
 * keyed by the command's int value. On Awake the maps come from saved game settings. They come
 * instead from a fresh copy of the built-in defaults in NormalCommandMaping when the saved maps
 * are empty or the keyboard map's size differs from the default's. After any change,
 * UpdateCommandItem refreshes a fixed array of InputCommandItem so each item holds its command's
 * current lists. The TryGet methods do the reverse lookup: they scan every binding and report each
 * command whose list holds a given code.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Awake, and so the load from saved settings, run in the editor as well.
/// </summary>
[ExecuteInEditMode]
public class InputCommandMaping : MonoBehaviour
{
    /// <summary>
    /// Key is (int)EInGameCommand; value is the list of (int)KeyCode values bound to it.
    /// </summary>
    public Dictionary<int, List<int>> KeyboardMaps = new Dictionary<int, List<int>>();
    /// <summary>
    /// Key is (int)EInGameCommand; value is the list of (int)EXBoxName values bound to it.
    /// </summary>
    public Dictionary<int, List<int>> KeyXBoxMaping = new Dictionary<int, List<int>>();
    public InputCommandItem[] ArrayCommandItem
    {
        get { return m_ArrayCommandItem; }
    }

    #region Get

    /// <summary>
    /// Returns null when the command has no keyboard binding.
    /// </summary>
    public List<int> GetKeyboards(EInGameCommand eCommand)
    {
        List<int> listKC = null;
        KeyboardMaps.TryGetValue((int)eCommand, out listKC);
        return listKC;
    }

    public List<int> GetXBoxs(EInGameCommand eCommand)
    {
        List<int> listXB = null;
        KeyXBoxMaping.TryGetValue((int)eCommand, out listXB);
        return listXB;
    }
    #endregion

    #region Reset
    /// <summary>
    /// Only replaces the list of a command already in the map; an unknown command adds nothing, but
    /// the item array is still refreshed. The list passed in is stored by reference, not copied.
    /// </summary>
    public void ResetKeyboardMaping(EInGameCommand eCommand, List<int> listKeycode)
    {
        if (KeyboardMaps.ContainsKey((int)eCommand))
        {
            KeyboardMaps[(int)eCommand] = listKeycode;
        }
        UpdateCommandItem();
    }

    public void ResetXboxMaping(EInGameCommand eCommand, List<int> listXBox)
    {
        if (KeyXBoxMaping.ContainsKey((int)eCommand))
        {
            KeyXBoxMaping[(int)eCommand] = listXBox;
        }
        UpdateCommandItem();
    }
    #endregion

    #region TryGet
    /// <summary>
    /// Adds every command whose keyboard list holds the frame's key, so one key can yield several
    /// commands. By default Escape yields Game_Pause, UI_Cancel and UI_Escape, and a package keeps
    /// only its first four commands.
    /// </summary>
    public void TryGetCommand(InputKeyboard.FrameKeyboard fKeyboard, ref PackageCmd pCmd)
    {
        if(pCmd!=null)
        {
            foreach (var item in KeyboardMaps)
            {
                if(item.Value.Contains((int)fKeyboard.keycode))
                {
                    pCmd.AddCommand((EInGameCommand)item.Key);
                }
            }
        }
    }

    /// <summary>
    /// Appends to the caller's list without clearing it, so the list passed in must not be null.
    /// </summary>
    public void TryGetCommandKeycoard(int keyboard, ref List<EInGameCommand> commands)
    {
        foreach (var item in KeyboardMaps)
        {
            if (item.Value.Contains(keyboard))
            {
                commands.Add((EInGameCommand)item.Key);
            }
        }
    }

    public void TryGetCommand(InputXBox.FrameXBox fXBox, ref PackageCmd pCmd)
    {
        if (pCmd != null)
        {
            // Both trigger directions collapse to the plain trigger name so they match the LT and
            // RT bindings. FrameXBox is a reference type (the caller assigns it null), so this
            // rewrite stays on the caller's frame.
            if (fXBox.xbox == EXBoxName.LT_P || fXBox.xbox == EXBoxName.LT_N)
            {
                fXBox.xbox = EXBoxName.LT;
            }
            if (fXBox.xbox == EXBoxName.RT_P || fXBox.xbox == EXBoxName.RT_N)
            {
                fXBox.xbox = EXBoxName.RT;
            }

            foreach (var item in KeyXBoxMaping)
            {
                if (item.Value.Contains((int)fXBox.xbox))
                {
                    EInGameCommand cmd = (EInGameCommand)item.Key;
                    // On a non-EN platform with DualShock4 as the current device, UI_Confirm and
                    // UI_Cancel swap. The A binding then yields UI_Cancel, and B yields
                    // UI_Confirm.
                    if (!StaticPlatform.IsEN && Singleton<UserInputManager>.Instance.currentInput == EInputDevice.DualShock4)
                    {
                        if (cmd == EInGameCommand.UI_Confirm)
                        {
                            cmd = EInGameCommand.UI_Cancel;
                        }
                        else if(cmd == EInGameCommand.UI_Cancel)
                        {
                            cmd = EInGameCommand.UI_Confirm;
                        }
                    }
                    pCmd.AddCommand(cmd);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same trigger folding and reverse lookup as the gamepad TryGetCommand, but without
    /// the confirm/cancel swap, and appends to a caller-supplied list.
    /// </summary>
    public void TryGetCommandGamePad(EXBoxName xbox, ref List<EInGameCommand> commands)
    {
        if (xbox == EXBoxName.LT_P || xbox == EXBoxName.LT_N)
        {
            xbox = EXBoxName.LT;
        }
        if (xbox == EXBoxName.RT_P || xbox == EXBoxName.RT_N)
        {
            xbox = EXBoxName.RT;
        }

        foreach (var item in KeyXBoxMaping)
        {
            if (item.Value.Contains((int)xbox))
            {
                commands.Add((EInGameCommand)item.Key);
            }
        }

    }
    #endregion

    /// <summary>
    /// Rebuilds both maps from the defaults, copying each list so the copies can be changed without
    /// touching NormalMaping's lists.
    /// </summary>
    public void Restore()
    {
        KeyboardMaps.Clear();
        KeyXBoxMaping.Clear();

        foreach (var item in CommandMapingUtil.NormalMaping.KeyboardMaps)
        {
            var copyLst = new List<int>();
            item.Value.ForEach(v => { copyLst.Add(v); });
            KeyboardMaps.Add(item.Key, copyLst);
        }

        foreach (var item in CommandMapingUtil.NormalMaping.KeyXBoxMaping)
        {
            var copyLst = new List<int>();
            item.Value.ForEach(v => { copyLst.Add(v); });
            KeyXBoxMaping.Add(item.Key, copyLst);
        }
        UpdateCommandItem();
    }

    #region  Private Area
    /// <summary>
    /// The 17 commands exposed as ArrayCommandItem, in this order; other mapped commands, such as
    /// Game_Pause and the UI ones, get no item.
    /// </summary>
    private EInGameCommand[] m_ArrayCommand = new[]
     {
        EInGameCommand.Agent_Right,  EInGameCommand.Agent_Left,  EInGameCommand.Agent_Up,
        EInGameCommand.Agent_Down,	EInGameCommand.Agent_Jump,	EInGameCommand.Agent_Dodge,
        EInGameCommand.Agent_Attack_Interact, EInGameCommand.Agent_UsePotion,EInGameCommand.Agent_Defence,
        EInGameCommand.Agent_Block, EInGameCommand.Agent_ReleaseBlade,	EInGameCommand.Agent_Dispel,		
        EInGameCommand.Game_UseSkill1, EInGameCommand.Game_UseSkill2, EInGameCommand.Game_UseSkill3,
        EInGameCommand.Game_UseSkill4,      EInGameCommand.Game_Map, };

    private InputCommandItem[] m_ArrayCommandItem;

    private void Awake()
    {
        InitializeData();
    }

    /// <summary>
    /// Items are built first because both Restore and UpdateCommandItem write into them.
    /// </summary>
    private void InitializeData()
    {
        InitializeCommandItem();

        KeyboardMaps = Singleton<SaveDataManager>.Instance.GameSettings.KeyboardMaps;
        KeyXBoxMaping = Singleton<SaveDataManager>.Instance.GameSettings.KeyXBoxMaping;

        // A count mismatch is the only staleness test: a saved keyboard map with the same number
        // of commands but different keys is kept.
        if (KeyboardMaps.Count == 0 && KeyXBoxMaping.Count == 0)
        {
            Restore();
        }
        else if(KeyboardMaps.Count != CommandMapingUtil.NormalMaping.KeyboardMaps.Count)
        {
            Restore();
        }
        else
        {            
            UpdateCommandItem();
        }
    }

    private void InitializeCommandItem()
    {
        m_ArrayCommandItem = new InputCommandItem[m_ArrayCommand.Length];
        for (int i = 0; i < m_ArrayCommand.Length; i++)
        {
            m_ArrayCommandItem[i] = new InputCommandItem(m_ArrayCommand[i]);
        }
    }

    /// <summary>
    /// Each item's lists refer to the map's own lists, or are null when the command has no binding
    /// on that device.
    /// </summary>
    private void UpdateCommandItem()
    {
        for (int i = 0; i < m_ArrayCommandItem.Length; i++)
        {
            var eCmd = m_ArrayCommandItem[i].eCommannd;

            List<int> listK = null;
            KeyboardMaps.TryGetValue((int)eCmd, out listK);
            m_ArrayCommandItem[i].listKeycode = listK;

            List<int> listXB = null;
            KeyXBoxMaping.TryGetValue((int)eCmd, out listXB);
            m_ArrayCommandItem[i].listXbox = listXB;
        }
    }

    #endregion
}


/// <summary>
/// Pairs one command with its current keyboard and gamepad lists, which UpdateCommandItem fills in.
/// </summary>
public class InputCommandItem
{
    public List<int> listKeycode;
    public List<int> listXbox;
    public InputCommandItem(EInGameCommand command)
    {
        this.eCommannd = command;
    }

    public EInGameCommand eCommannd { get; private set; }
    public bool isMultipleKeycode
    {
        get { return listKeycode.Count > 1; }
    }

    public bool isMultipleXBox
    {
        // Agent_Right's default gamepad list, LA_X_P and DPad_X_P, makes this true.
        get { return listXbox.Count > 1; }
    }


}

public static class CommandMapingUtil
{
    /// <summary>
    /// Built once, on first use of the class; Restore copies from it rather than sharing its lists.
    /// </summary>
    private static NormalCommandMaping m_NormalMaping = new NormalCommandMaping();
    public static NormalCommandMaping NormalMaping
    {
        get { return CommandMapingUtil.m_NormalMaping; }
    }

    /// <summary>
    /// For each item, counts how many entries of listKeycode above KeyCode.None also appear in that
    /// item's keyboard list, so a key bound in two items counts twice. For example, [D] checked
    /// against items bound to [D] and [D, A] gives 2.
    /// </summary>
    public static int GetCountKeyCode(this List<int> listKeycode, InputCommandItem[] commandItem)
    {
        int count = 0;
        for (int i = 0; i < commandItem.Length; i++)
        {
            count += listKeycode.FindAll(item => item > (int)KeyCode.None && commandItem[i].listKeycode.Contains(item)).Count;
        }

        return count;
    }

    /// <summary>
    /// Gives the same count for gamepad codes above EXBoxName.None, checked against each item's
    /// listXbox.
    /// </summary>
    public static int GetCountXboxCode(this List<int> listxbox, InputCommandItem[] commandItem)
    {
        int count = 0;
        for (int i = 0; i < commandItem.Length; i++)
        {
            count += listxbox.FindAll(item => item > (int)EXBoxName.None && commandItem[i].listXbox.Contains(item)).Count;
        }

        return count;
    }
}

public class NormalCommandMaping
{
    public Dictionary<int, List<int>> KeyboardMaps = new Dictionary<int, List<int>>();
    public Dictionary<int, List<int>> KeyXBoxMaping = new Dictionary<int, List<int>>();

    /// <summary>
    /// Appends the key and button to the command's lists, creating a list on first use; None on
    /// either side skips that device. Agent_Right called with D and LA_X_P, then with None and
    /// DPad_X_P, ends with keyboard [D] and gamepad [LA_X_P, DPad_X_P].
    /// </summary>
    void AddDictionary(EInGameCommand command, KeyCode code, EXBoxName nameI)
    {
        int evalue = (int)command;

        if (code != KeyCode.None)
        {
            List<int> listKC;
            if (!KeyboardMaps.TryGetValue(evalue, out listKC))
            {
                listKC = new List<int>();
                KeyboardMaps.Add(evalue, listKC);
            }
            listKC.Add((int)code);
        }

        if (nameI != EXBoxName.None)
        {
            List<int> listXB;
            if (!KeyXBoxMaping.TryGetValue(evalue, out listXB))
            {
                listXB = new List<int>();
                KeyXBoxMaping.Add(evalue, listXB);
            }
            listXB.Add((int)nameI);
        }
    }

    public NormalCommandMaping()
    {
        AddDictionary(EInGameCommand.Agent_Right, KeyCode.D, EXBoxName.LA_X_P);
        AddDictionary(EInGameCommand.Agent_Left, KeyCode.A, EXBoxName.LA_X_N);
        AddDictionary(EInGameCommand.Agent_Up, KeyCode.W, EXBoxName.LA_Y_P);
        AddDictionary(EInGameCommand.Agent_Down, KeyCode.S, EXBoxName.LA_Y_N);

        AddDictionary(EInGameCommand.Agent_Right, KeyCode.None, EXBoxName.DPad_X_P);
        AddDictionary(EInGameCommand.Agent_Left, KeyCode.None, EXBoxName.DPad_X_N);
        AddDictionary(EInGameCommand.Agent_Up, KeyCode.None, EXBoxName.DPad_Y_P);
        AddDictionary(EInGameCommand.Agent_Down, KeyCode.None, EXBoxName.DPad_Y_N);

        AddDictionary(EInGameCommand.Agent_Jump, KeyCode.Space, EXBoxName.A);
        AddDictionary(EInGameCommand.Agent_Dodge, KeyCode.L, EXBoxName.B);
        AddDictionary(EInGameCommand.Agent_Attack_Interact, KeyCode.J, EXBoxName.X);
        AddDictionary(EInGameCommand.Agent_UsePotion, KeyCode.O, EXBoxName.Y);
        AddDictionary(EInGameCommand.Agent_Defence, KeyCode.K, EXBoxName.LB);
        AddDictionary(EInGameCommand.Agent_Block, KeyCode.H, EXBoxName.LT);
        AddDictionary(EInGameCommand.Agent_ReleaseBlade, KeyCode.U, EXBoxName.RB);
        AddDictionary(EInGameCommand.Agent_Dispel, KeyCode.I, EXBoxName.RT);
        AddDictionary(EInGameCommand.Game_Pause, KeyCode.Escape, EXBoxName.Start);
        AddDictionary(EInGameCommand.Game_Map, KeyCode.M, EXBoxName.Back);

        AddDictionary(EInGameCommand.Game_RightArrow, KeyCode.RightArrow, EXBoxName.RA_X_P);
        AddDictionary(EInGameCommand.Game_LeftArrow, KeyCode.LeftArrow, EXBoxName.RA_X_N);
        AddDictionary(EInGameCommand.Game_UpArrow, KeyCode.UpArrow, EXBoxName.RA_Y_P);
        AddDictionary(EInGameCommand.Game_DownArrow, KeyCode.DownArrow, EXBoxName.RA_Y_N);

        // The skill bindings reuse the right-stick directions of the arrow commands, so one stick
        // push reports both; for example, RA_Y_P gives Game_UpArrow and Game_UseSkill1.
        AddDictionary(EInGameCommand.Game_UseSkill1, KeyCode.Alpha1, EXBoxName.RA_Y_P);
        AddDictionary(EInGameCommand.Game_UseSkill2, KeyCode.Alpha2, EXBoxName.RA_X_P);
        AddDictionary(EInGameCommand.Game_UseSkill3, KeyCode.Alpha3, EXBoxName.RA_Y_N);
        AddDictionary(EInGameCommand.Game_UseSkill4, KeyCode.Alpha4, EXBoxName.RA_X_N);

        AddDictionary(EInGameCommand.UI_Right, KeyCode.None, EXBoxName.LA_X_P);
        AddDictionary(EInGameCommand.UI_Left, KeyCode.None, EXBoxName.LA_X_N);
        AddDictionary(EInGameCommand.UI_Up, KeyCode.None, EXBoxName.LA_Y_P);
        AddDictionary(EInGameCommand.UI_Down, KeyCode.None, EXBoxName.LA_Y_N);

        AddDictionary(EInGameCommand.UI_Right, KeyCode.D, EXBoxName.DPad_X_P);
        AddDictionary(EInGameCommand.UI_Left, KeyCode.A, EXBoxName.DPad_X_N);
        AddDictionary(EInGameCommand.UI_Up, KeyCode.W, EXBoxName.DPad_Y_P);
        AddDictionary(EInGameCommand.UI_Down, KeyCode.S, EXBoxName.DPad_Y_N);
        // UI_Confirm ends with keyboard [Space, Return] and gamepad [A].
        AddDictionary(EInGameCommand.UI_Confirm, KeyCode.Space, EXBoxName.None);
        AddDictionary(EInGameCommand.UI_Confirm, KeyCode.Return, EXBoxName.A);
        AddDictionary(EInGameCommand.UI_Cancel, KeyCode.Escape, EXBoxName.B);
        AddDictionary(EInGameCommand.UI_Escape, KeyCode.Escape, EXBoxName.Start);
        AddDictionary(EInGameCommand.UI_PrevTab, KeyCode.Q, EXBoxName.LB);
        AddDictionary(EInGameCommand.UI_NextTab, KeyCode.E, EXBoxName.RB);
        AddDictionary(EInGameCommand.UI_Operator1, KeyCode.J, EXBoxName.X);
        AddDictionary(EInGameCommand.UI_Operator2, KeyCode.I, EXBoxName.Y);
    }
}
