/// <summary>
/// Set-or-adjust parameter operations and parameter kinds; Scalar (0) is the default kind.
/// </summary>
public enum EParamOperate
{
    SetToValue,
    AdjustValue
}

public enum EParamType
{
    Scalar,
    Integer,
    Bool,
    Trigger
}
