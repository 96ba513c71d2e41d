/*
 * Turns gamepad codes from the EXBoxName enum into display names and sprite tags. A static
 * dictionary, filled lazily, gives the enum name for each value, and numeric range checks group
 * codes into left stick, right stick and D-pad families. GetXBoxNameWithCommand collects the pad
 * codes bound to in-game commands and folds all stick codes into one icon per stick. When asked,
 * it also merges D-pad codes into one combined D-pad icon, then appends one sprite tag per
 * remaining code into a shared static StringBuilder that is cleared at the start of each build.
 */
using System.Collections.Generic;
using System;
using System.Text;
using Rewired;

public class XBoxUtil
{
    /// <summary>
    /// Maps each value to its name; InitData builds it once. When several names share a value, the
    /// first one Enum.GetNames returns is kept.
    /// </summary>
    static Dictionary<int, string> mXBoxNameMaping = new Dictionary<int, string>();
    static StringBuilder XboxBuilder = new StringBuilder();

    private static void InitData()
    {
        // Filled only while empty, so the enum is scanned on the first call only.
        if (mXBoxNameMaping.Count == 0)
        {
            string[] names = Enum.GetNames(typeof(EXBoxName));
            for (int i = 0; i < names.Length; i++)
            {
                int num = (int)Enum.Parse(typeof(EXBoxName), names[i]);
                if (!mXBoxNameMaping.ContainsKey(num))
                {
                    mXBoxNameMaping.Add(num, names[i]);
                }
            }
        }
    }


    public static string GetXBoxName(EXBoxName eXbox)
    {
        InitData();
        // An unknown value gives an empty string instead of throwing.
        return mXBoxNameMaping.ContainsKey((int)eXbox) ? mXBoxNameMaping[(int)eXbox] : String.Empty;
    }

    public static EXBoxName GetXBoxNamePN(EXBoxName eXbox, bool isPositive)
    {
        var isAxis = IsAxis(eXbox);
        // For axis codes the positive variant is the base value plus 1 and the negative variant
        // the base plus 2, so an axis at 1 yields 2 or 3. Non-axis codes come back unchanged.
        if (isAxis)
            return (EXBoxName)(isPositive ? (int)eXbox + 1 : (int)eXbox + 2); //正负值先间隔
        return eXbox;
    }


    public static string GetXBoxNameWithCommand(List<int> xboxS, bool combindDpad)
    {
        // Setting Length to 0 clears the shared builder for reuse.
        XboxBuilder.Length = 0;
        var dpads = new List<int>();
        bool hasLA = false, hasRA = false, hasDpad = false;
        EXBoxName xCode = EXBoxName.None;
        List<int> normals = new List<int>();
        for (int i = 0; i < xboxS.Count; i++)
        {
            xCode = (EXBoxName) xboxS[i];
            // A code in a stick range only sets a flag, so several directions of one stick
            // collapse into a single X_LA or X_RA tag. D-pad codes go to their own list only when
            // combindDpad is true; otherwise they count as normal codes.
            if (IsLARange(xCode))
            {
                hasLA = true;
            }
            else if (IsRARange(xCode))
            {
                hasRA = true;
            }
            else if (combindDpad && IsDPadRange(xCode))
            {
                hasDpad = true;
                dpads.Add(xboxS[i]);
            }
            else
            {
                normals.Add(xboxS[i]);
            }
        }

        // The output order is fixed: left stick, right stick, combined D-pad, then the remaining
        // codes in input order.
        if (hasLA)
        {
            XboxBuilder.Append(XUtil.GetTeshMeshSpriteName("X_LA"));
        }

        if (hasRA)
        {
            XboxBuilder.Append(XUtil.GetTeshMeshSpriteName("X_RA"));
        }

        if (combindDpad && hasDpad)
        {
            XboxBuilder.Append(XUtil.GetTeshMeshSpriteName("X_" + GetCombineDpad(dpads)));
        }

        // Each remaining code becomes one sprite tag: X_ followed by the enum name, or by the
        // number if no name is defined.
        normals.ForEach((xboxCode) => { XboxBuilder.Append(XUtil.GetTeshMeshSpriteName("X_" + (EXBoxName) xboxCode)); });

        return XboxBuilder.ToString();
    }

    public static string GetXBoxNameWithCommand(List<EInGameCommand> commands)
    {
        List<int> xboxS = new List<int>();
        commands.ForEach((EInGameCommand command) =>
        {
			// The bound pad codes of each command are filtered by KeyboardUtil.RemoveValidKey and
			// pooled, then built once with D-pad merging on.
			var allBtns = Singleton<UIManager>.Instance.UIInputCommand.InputMaping.GetXBoxs(command);
			xboxS.AddRange(KeyboardUtil.RemoveValidKey(allBtns));
			
        });
        return GetXBoxNameWithCommand(xboxS, true);
    }

    public static string GetCombineDpad(List<int> DPabs)
    {
        // Direction flags come from the codes, and an opposite pair implies the whole axis. For
        // example, left plus right becomes DPad_X, and both axes give DPad. A lone direction is
        // chosen in the order left, right, bottom, top, and an empty list also falls through to
        // DPad_Y_P.
        bool isLeft = false, isRight = false, isTop = false, isBottom = false;
        bool isH = false, isV = false;
        DPabs.ForEach((int xboxC) =>
        {
            switch (xboxC)
            {
                case (int) EXBoxName.DPad_X:
                    isH = true;
                    break;
                case (int) EXBoxName.DPad_X_N:
                    isLeft = true;
                    break;
                case (int) EXBoxName.DPad_X_P:
                    isRight = true;
                    break;
                case (int) EXBoxName.DPad_Y:
                    isV = true;
                    break;
                case (int) EXBoxName.DPad_Y_N:
                    isBottom = true;
                    break;
                case (int) EXBoxName.DPad_Y_P:
                    isTop = true;
                    break;
            }
        });

        //以下判断是默认列表已经过滤了重复值
        if (isLeft && isRight)
        {
            isH = true;
        }

        if (isTop && isBottom)
        {
            isV = true;
        }

        if (isH && isV)
            return "DPad";
        if (isH)
            return EXBoxName.DPad_X.ToString();
        if (isV)
            return EXBoxName.DPad_Y.ToString();
        if (isLeft)
            return EXBoxName.DPad_X_N.ToString();
        if (isRight)
            return EXBoxName.DPad_X_P.ToString();
        if (isBottom)
            return EXBoxName.DPad_Y_N.ToString();
        return EXBoxName.DPad_Y_P.ToString();
    }

    public static bool IsAxis(EXBoxName eXbox)
    {
        // Values 1 through 24 count as axis codes; both stick ranges below lie inside this span.
        return (int) eXbox > 0 && (int) eXbox < 25;
    }

    public static bool IsJoystick(EXBoxName eXBox)
    {
        return IsLAX(eXBox) || IsLAY(eXBox) || IsRAX(eXBox) || IsRAY(eXBox);
    }
    
    public static bool IsSame(EXBoxName lname, EXBoxName rname)
    {
        // None never matches, not even itself.
        if (lname == EXBoxName.None || rname == EXBoxName.None) return false;
        // True when both codes fall in the same axis family, for example both between 1 and 3 for
        // the left stick's horizontal axis.
        return IsLAX(lname) && IsLAX(rname) ||
               IsLAY(lname) && IsLAY(rname) ||
               IsRAX(lname) && IsRAX(rname) ||
               IsRAY(lname) && IsRAY(rname) ||
               IsDPadX(lname) && IsDPadX(rname) ||
               IsDPadY(lname) && IsDPadY(rname);
    }

    
    public static bool IsUpLT(EXBoxName eXBox)
    {
        return (int) eXBox >= 19;
    }

    public static bool IsLAX(EXBoxName eXBox)
    {
        return (int) eXBox <= 3 && (int) eXBox >= 1;
    }

    public static bool IsLAY(EXBoxName eXBox)
    {
        return (int) eXBox <= 6 && (int) eXBox >= 4;
    }

    public static bool IsRAX(EXBoxName eXBox)
    {
        return (int) eXBox <= 15 && (int) eXBox >= 13;
    }

    public static bool IsRAY(EXBoxName eXBox)
    {
        return (int) eXBox <= 18 && (int) eXBox >= 16;
    }

    public static bool IsDPadX(EXBoxName eXBox)
    {
        return (int) eXBox <= (int) EXBoxName.DPad_X_N && (int) eXBox >= (int) EXBoxName.DPad_X;
    }

    public static bool IsDPadY(EXBoxName eXBox)
    {
        return (int) eXBox <= (int) EXBoxName.DPad_Y_N && (int) eXBox >= (int) EXBoxName.DPad_Y;
    }


    public static bool IsLARange(EXBoxName eXBox)
    {
        // The union of the LAX and LAY ranges, 1 to 6.
        return (int) eXBox <= 6 && (int) eXBox >= 1;
    }

    public static bool IsRARange(EXBoxName eXBox)
    {
        // The union of the RAX and RAY ranges, 13 to 18.
        return (int) eXBox <= 18 && (int) eXBox >= 13;
    }

    public static bool IsDPadRange(EXBoxName eXBox)
    {
        // Covers every value from DPad_X up to DPad_Y_N inclusive, which includes both D-pad axes.
        return (int) eXBox <= (int) EXBoxName.DPad_Y_N && (int) eXBox >= (int) EXBoxName.DPad_X;
    }

    /// <summary>
    /// A static, mutable list of the four movement commands and the four skill commands.
    /// </summary>
    public static List<EInGameCommand> NoChangeCommandGamePad = new List<EInGameCommand>()
    {
        EInGameCommand.Agent_Right,
        EInGameCommand.Agent_Left,
        EInGameCommand.Agent_Up,
        EInGameCommand.Agent_Down,
        //技能也不可以修改
        EInGameCommand.Game_UseSkill1,
        EInGameCommand.Game_UseSkill2,
        EInGameCommand.Game_UseSkill3,
        EInGameCommand.Game_UseSkill4
    };
}
