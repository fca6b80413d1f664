using System;
using UnityEngine;

namespace Assets.Scripts.Domain.Database
{
    /// <summary>
    /// One card icon (spell, item or equipment) of a card icon database.
    /// </summary>
    [Serializable]
    public class GameCardDbItem
    {
        /// <summary>
        /// The image file name (no path) the cards refer to.
        /// </summary>
        public string ImageName;

        /// <summary>
        /// The icon.
        /// </summary>
        public Sprite Icon;
    }
}
