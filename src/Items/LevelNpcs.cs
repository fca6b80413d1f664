/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Zenvodor.XQuest1.Items
{
    public class LevelNpcs : MonoBehaviour
    {
    }
}
