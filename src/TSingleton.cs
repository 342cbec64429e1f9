/// <summary>
/// Base class of singleton
/// </summary>
public class TSingleton<T> where T : class, new()
{
    /// <summary>
    /// Each closed generic type, such as TSingleton&lt;Foo&gt;, gets its own lock and its own
    /// instance.
    /// </summary>
    private static readonly object _syslock = new object();    //线程锁
    private static T _instance = null;

    /// <summary>
    /// singleton instance
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_syslock)
                {
                    // Checked again under the lock so that two threads which both saw null still
                    // construct only one T.
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }
            }

            return _instance;
        }
    }
}
