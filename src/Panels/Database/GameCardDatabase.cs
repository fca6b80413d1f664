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
            if (Items == null)
            {
                Items = new List<GameCardDbItem>();
            }

            foreach (GameCardDbItem item in Items)
            {
                if (item != null && item.ImageName == imageName)
                {
                    return item;
                }
            }

            GameCardDbItem newItem = new GameCardDbItem();
            newItem.ImageName = imageName;
            newItem.Icon = Resources.Load<Sprite>(imageName ?? string.Empty);
            Items.Add(newItem);
            return newItem;
        }
    }
}
