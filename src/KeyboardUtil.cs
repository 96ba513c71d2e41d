/*
 * Builds display strings for keyboard keys. Names come from a static cache that starts with arrow
 * glyphs and Enter; any other key code is named by its KeyCode enum text and cached on first use.
 * GetKeyBoardNameWithCommand concatenates the sprite names for every key bound to each given
 * command, reusing one static StringBuilder that it empties at the start of each call.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class KeyboardUtil
{
    private static Dictionary<int, string> m_DictKeyboardName = new Dictionary<int, string>();
    private static bool m_bInitialize = false;
    private static StringBuilder keyboardBuilder = new StringBuilder();

    public static string GetkeyBoardName(int keycode)
    {
        InitializeName();
        string keyName = string.Empty;
        if (!m_DictKeyboardName.TryGetValue(keycode, out keyName))
        {
            // An uncached code falls back to its enum name and is stored; for example, KeyCode.A
            // gives A.
            keyName = ((UnityEngine.KeyCode)keycode).ToString();
            m_DictKeyboardName.Add(keycode, keyName);
        }
        return keyName;
    }

    public static string GetKeyBoardNameWithCommand(List<EInGameCommand> commands)
    {
        keyboardBuilder.Length = 0;
        commands.ForEach((EInGameCommand command) =>
        {
            var keyboards = RemoveValidKey(UIManager.Instance.UIInputCommand.InputMaping.GetKeyboards(command));
            keyboards.ForEach((keycode) =>
            {
                keyboardBuilder.Append(XUtil.GetTeshMeshSpriteName(GetkeyBoardName(keycode)));
            });
        });

        return keyboardBuilder.ToString();
    }

    //这个键包含其他使用到的健，不需要显示
    static int InValidSpace = (int)UnityEngine.KeyCode.Space;

    static List<int> ReplaceConfirm = new List<int>
    {
        (int)UnityEngine.KeyCode.Return,
    };

    public static List<int> RemoveValidKey(List<int> keys)
    {
        // When a command has several keys that include Space, the whole list is replaced by the
        // single Return key. A lone Space is kept.
        if(keys.Count > 1 && keys.Contains(InValidSpace))
        {
            return ReplaceConfirm;
        }

        return keys;
    }

    private static void InitializeName()
    {
        // The initial names are added once, on the first lookup.
        if (!m_bInitialize)
        {
            m_bInitialize = true;
            //Right,Left,Up,Down,
            AddDictionaryKeyboardName(UnityEngine.KeyCode.RightArrow, "→");
            AddDictionaryKeyboardName(UnityEngine.KeyCode.LeftArrow, "←");
            AddDictionaryKeyboardName(UnityEngine.KeyCode.UpArrow, "↑");
            AddDictionaryKeyboardName(UnityEngine.KeyCode.DownArrow, "↓");
            AddDictionaryKeyboardName(UnityEngine.KeyCode.Return, "Enter");
        }
    }

    private static void AddDictionaryKeyboardName(UnityEngine.KeyCode code, string name)
    {
        m_DictKeyboardName.Add((int)code, name);
    }
}
