using System;
using UnityEngine;

namespace Assets.Scripts.Domain.Database
{
    /// <summary>
    /// One character portrait of a CharIconDatabase.
    /// </summary>
    [Serializable]
    public class CharIconDbItem
    {
        /// <summary>
        /// The image file name (no path) the characters refer to.
        /// </summary>
        public string ImageName;

        /// <summary>
        /// The portrait.
        /// </summary>
        public Sprite Icon;
    }
}
