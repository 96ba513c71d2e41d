/// <summary>
/// One lazily made instance per type whose OnInitExecute runs once, when the instance is made.
/// </summary>
public abstract class AbsSingleton<T> where T : AbsSingleton<T>, new()
{
    private static T _instance;

    /// <summary>
    /// Made on first use, which then runs OnInitExecute (ConfigManager's own Init does nothing).
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
                _instance.OnInitExecute();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Sets the instance up; runs once.
    /// </summary>
    protected abstract void OnInitExecute();
}
