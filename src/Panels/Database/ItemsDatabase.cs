namespace UnityEngine.UI
{
    /// <summary>
    /// The item card icons.
    /// </summary>
    public class ItemsDatabase : GameCardDatabase
    {
    }
}
