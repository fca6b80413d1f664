/*
 * Scene component on an item's holder that links back to its LevelItem and owns the loaded image
 * model and an optional shadow object.
 */
using UnityEngine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Domain.Quest;

namespace Zenvodor.XQuest1.Items
{
    public class LevelItemVisual : MonoBehaviour
    {
        public LevelItem Item;
        public GameObject Visual;
        public GameObject Shadow;

        public void Init()
        {
            // As a child, the model is destroyed along with the holder.
            Visual.transform.parent = transform;
        }

        public void RemoveShadow()
        {
            GameObject.Destroy(Shadow);
            Shadow = null;
        }

    } //end LevelItemVisual

} //end namespace
