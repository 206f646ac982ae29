/// <summary>
/// Plain lazy singleton: X.Instance and Singleton_Normal<X>.Instance are the same object.
/// </summary>
public class Singleton_Normal<T> where T : class, new()
{
    private static T _instance;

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
}
