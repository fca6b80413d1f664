/*
 * Scene component on each Normal square's object that points back to its LevelSquare and plays
 * particles there after a delay. Row and Col read through Square, so Square must be set first,
 * which LevelSquare.Init does right after creating the object.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Quest;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Items;
using System.Collections;


namespace Zenvodor.XQuest1
{
    public class LevelSquareVisual : MonoBehaviour
    { 
        public LevelSquare Square;

        public int Row { get {return Square.Row; } }
        public int Col { get {return Square.Col; } }

        public void CreateParticle(string particleName, float delayTime)
        {
            StartCoroutine(CreateParticleEffect(particleName, delayTime));
        }

        private IEnumerator CreateParticleEffect(string particleName, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            try
            {
                // The particles attach to this square's object, not to a character.
                ParticlesPrefabs.Instance.CreateParticles(particleName, this.gameObject);
            }
            catch(System.Exception ex)
            {
                Debug.LogError("Error creating particle effect: " + ex);
            }
        }

    } //end LevelSquareVisual

} //end namespace
