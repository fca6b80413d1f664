using System.Collections.Generic;
using Assets.Scripts.Domain.Database;

namespace UnityEngine.UI
{
    /// <summary>
    /// The character portraits, looked up by image file name.
    /// </summary>
    public class CharIconDatabase : MonoBehaviour
    {
        /// <summary>
        /// The portraits set in the scene data.
        /// </summary>
        public List<CharIconDbItem> Items;

        /// <summary>
        /// The portrait of the image file name (no path). The art is missing, so a name the
        /// scene data does not list gets an entry with a blank sprite, kept for the next lookup.
        /// </summary>
        public CharIconDbItem GetByImageName(string imageName)
        {
            CharIconDbItem item = Items.Find(x => x.ImageName == imageName);
            if (item == null)
            {
                item = new CharIconDbItem();
                item.ImageName = imageName;
                item.Icon = Resources.Load<Sprite>(imageName ?? string.Empty);
                Items.Add(item);
            }
            return item;
        }
    }
}
