namespace UnityEngine.UI
{
    /// <summary>
    /// The dice images (referenced by the item details panel; nothing is looked up in it).
    /// </summary>
    public class DiceDatabase : MonoBehaviour
    {
    }
}
