/// <summary>
/// Counts enemies killed in the current combo; Reset sets the count back to zero.
/// </summary>
public class ComboController : Singleton<ComboController> 
{

    public int EnemiesKilled
    {
        get;
        private set;
    }
    public void Reset()
    {
        EnemiesKilled = 0;
    }
    public void AddToCombo()
    {
        EnemiesKilled++;
    }
}
