/*
 * Language parameter kinds: language id, number or image, with None as the default.
 */
using UnityEngine;

public enum ELanguageParamType
{
    None,
    languageId,
    Number,
    Image
}
