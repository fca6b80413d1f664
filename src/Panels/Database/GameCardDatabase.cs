using System.Collections.Generic;
using Assets.Scripts.Domain.Database;

namespace UnityEngine.UI
{
    /// <summary>
    /// Card icons looked up by image file name; base of the spell, item and equipment icon
    /// databases.
    /// </summary>
    public class GameCardDatabase : MonoBehaviour
    {
        /// <summary>
        /// The icons set in the scene data.
        /// </summary>
        public List<GameCardDbItem> Items;

        /// <summary>
        /// The icon of the image file name (no path). The art is missing, so a name the scene data
        /// does not list gets an entry with a blank sprite, kept for the next lookup.
        /// </summary>
        public GameCardDbItem GetByImageName(string imageName)
        {
            GameCardDbItem item = Items.Find(x => x.ImageName == imageName);
            if (item == null)
            {
                item = new GameCardDbItem();
                item.ImageName = imageName;
                item.Icon = Resources.Load<Sprite>(imageName ?? string.Empty);
                Items.Add(item);
            }
            return item;
        }
    }
}
