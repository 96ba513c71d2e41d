/// <summary>
/// Six comparison operators, numbered 0 to 5 starting from Less.
/// </summary>
public enum ECompMode
{
    Less,
    LessOrEqual,
    Equal,
    GreaterOrEqual,
    Greater,
    NotEqual
}
