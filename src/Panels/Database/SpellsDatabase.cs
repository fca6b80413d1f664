namespace UnityEngine.UI
{
    /// <summary>
    /// The spell card icons.
    /// </summary>
    public class SpellsDatabase : GameCardDatabase
    {
    }
}
