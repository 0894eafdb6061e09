/// <summary>
/// Plain Singleton subclass with ShowLoading and HideLoading, created on first Instance access.
/// </summary>
class SceneManager : Singleton<SceneManager>
{
    public void ShowLoading()
    {
    }

    public void HideLoading()
    {
    }
}
