/*
 * Builds the shared array of string parameters that fill placeholders in localized texts. Each Get
 * call first clears the array to empty strings, then writes its values into the leading slots by
 * type and returns that same static array. A languageId value becomes text via StaticPlatform, a
 * Number becomes its ToString text, and an Image becomes a sprite name. Since every call reuses
 * one array, a result must be used before the next call.
 */
using UnityEngine;


public class MultipleLanguageParam
{
    /// <summary>
    /// Count is read only when the array is created, so changing it later does not resize the
    /// array.
    /// </summary>
    public static int Count = 32;
    private static string[] m_ArrayVo = new string[Count];

    public static string[] GetMultipLanguage(params int[] idParams)
    {
        Reset();
        for (int i = 0; i < idParams.Length; i++)
        {
            // Values beyond the array length are dropped without error.
            if (i < m_ArrayVo.Length)
            {
                SetParame(i, idParams[i], ELanguageParamType.languageId);
            }
        }
        return m_ArrayVo;
    }

    public static string[] GetNumber(params float[] numberParams)
    {
        Reset();
        for (int i = 0; i < numberParams.Length; i++)
        {
            if (i < m_ArrayVo.Length)
            {
                SetParame(i, numberParams[i], ELanguageParamType.Number);
            }
        }
        return m_ArrayVo;
    }

    public static string[] GetNumber(params int[] numberParams)
    {
        Reset();
        for (int i = 0; i < numberParams.Length; i++)
        {
            if (i < m_ArrayVo.Length)
            {
                SetParame(i, numberParams[i], ELanguageParamType.Number);
            }
        }
        return m_ArrayVo;
    }

    public static void SetParameSprite(int index, string name)
    {
        if (index < m_ArrayVo.Length)
        {
            m_ArrayVo[index] = XUtil.GetTeshMeshSpriteName(name);
        }
    }

    public static string[] GetParame(float parame1, ELanguageParamType paramType1)
    {
        Reset();
        SetParame(0,parame1, paramType1);
        return m_ArrayVo;
    }

    public static string[] GetParame(float parame1, ELanguageParamType paramType1, float parame2, ELanguageParamType paramType2)
    {
        // Each longer overload calls the next shorter one, which resets the array and fills the
        // earlier slots, then writes its own slot; three pairs fill slots 0, 1 and 2.
        GetParame(parame1, paramType1);
        SetParame(1, parame2, paramType2);
        return m_ArrayVo;
    }

    public static string[] GetParame(float parame1, ELanguageParamType paramType1, float parame2, ELanguageParamType paramType2, float parame3, ELanguageParamType paramType3)
    {
        GetParame(parame1, paramType1,parame2,paramType2);
        SetParame(2, parame3, paramType3);
        return m_ArrayVo;
    }

    public static string[] GetParame(float parame1, ELanguageParamType paramType1, float parame2, ELanguageParamType paramType2, float parame3, ELanguageParamType paramType3, float parame4, ELanguageParamType paramType4)
    {
        GetParame(parame1, paramType1, parame2, paramType2, parame3, paramType3);
        SetParame(3, parame4, paramType4);
        return m_ArrayVo;
    }

    public static string[] GetParame(float parame1, ELanguageParamType paramType1, float parame2, ELanguageParamType paramType2, float parame3, ELanguageParamType paramType3, float parame4, ELanguageParamType paramType4,float parame5, ELanguageParamType paramType5)
    {
        GetParame(parame1, paramType1, parame2, paramType2, parame3, paramType3, parame4, paramType4);
        SetParame(4, parame5, paramType5);
        return m_ArrayVo;
    }

    static void SetParame(int index,int parame, ELanguageParamType paramType1)
    {
        if (index < m_ArrayVo.Length)
        {
            // A type not listed leaves the slot as the empty string set by Reset.
            switch (paramType1)
            {
                case ELanguageParamType.Image:
                    // For an image, the number's text is turned into a sprite name by
                    // XUtil.GetTeshMeshSpriteName.
                    SetParameSprite(index, parame.ToString());
                    break;
                case ELanguageParamType.languageId:
                    m_ArrayVo[index] = StaticPlatform.GetLanguageContent(parame);
                    break;
                case ELanguageParamType.Number:
                    m_ArrayVo[index] = parame.ToString();
                    break;
            }
        }
    }

    static void SetParame(int index, float parame, ELanguageParamType paramType1)
    {
        if (index < m_ArrayVo.Length)
        {
            switch (paramType1)
            {
                case ELanguageParamType.Image:
                    SetParameSprite(index, parame.ToString());
                    break;
                case ELanguageParamType.languageId:
                    m_ArrayVo[index] = StaticPlatform.GetLanguageContent(parame);
                    break;
                // Integer callers such as ItemCount * num reach this float overload through the
                // GetParame signatures, and float.ToString turns a whole value like 12 into "12".
                case ELanguageParamType.Number:
                    m_ArrayVo[index] = parame.ToString();
                    break;
            }
        }
    }

    static void Reset()
    {
        for (int i = 0; i < m_ArrayVo.Length; i++)
        {
            m_ArrayVo[i] = string.Empty;
        }
    }
}
