namespace UnityEngine.UI
{
    /// <summary>
    /// The equipment card icons.
    /// </summary>
    public class EquipmentDatabase : GameCardDatabase
    {
    }
}
