/// <summary>
/// Base of the game's managers: Init runs InitExecute once, and while IsUpdating holds DoUpdate and
/// DoLateUpdate run every frame with the GameManager's update listeners.
/// </summary>
public abstract class ManagerSingleton<T> : Singleton<T> where T : class, new()
{
    private bool _initExecuted;

    /// <summary>
    /// The result of InitExecute; false until Init has run.
    /// </summary>
    public bool IsInited { get; private set; }

    /// <summary>
    /// Set by the manager; DoUpdate and DoLateUpdate are skipped while it is false.
    /// </summary>
    public bool IsUpdating { get; protected set; }

    /// <summary>
    /// Runs InitExecute the first time only. A manager that inits joins the GameManager's update
    /// and late update, which are raised in every phase but Launching.
    /// </summary>
    public void Init()
    {
        if (_initExecuted)
        {
            return;
        }
        _initExecuted = true;
        IsInited = InitExecute();
        if (IsInited)
        {
            GameManager gm = Singleton<ManagerRoot>.Instance.GM;
            gm.AddUpdateListoner(OnGameUpdate);
            gm.AddLateUpdateListoner(OnGameLateUpdate);
        }
    }

    /// <summary>
    /// Per-frame work of the manager.
    /// </summary>
    public virtual void DoUpdate()
    {
    }

    /// <summary>
    /// Per-frame work of the manager after every Update.
    /// </summary>
    public virtual void DoLateUpdate()
    {
    }

    /// <summary>
    /// Sets the manager up; returns whether it succeeded.
    /// </summary>
    protected abstract bool InitExecute();

    private void OnGameUpdate()
    {
        if (IsUpdating)
        {
            DoUpdate();
        }
    }

    private void OnGameLateUpdate()
    {
        if (IsUpdating)
        {
            DoLateUpdate();
        }
    }
}
