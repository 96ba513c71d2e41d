/// <summary>
/// One lazily made instance per type, reached as Singleton&lt;T&gt;.Instance or, inherited, as
/// T.Instance.
/// </summary>
public abstract class Singleton<T> where T : class, new()
{
    private static T _instance;

    /// <summary>
    /// Made on first use. The constructor registers the instance before its body runs, so code it
    /// reaches (ManagerRoot's Init) gets the same object instead of making a second one.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }

    protected Singleton()
    {
        _instance = this as T;
    }
}
