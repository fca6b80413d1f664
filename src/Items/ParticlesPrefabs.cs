using UnityEngine;
using Zenvodor.XQuest1.Items.Particles;

namespace Zenvodor.XQuest1.Items
{
    /// <summary>
    /// Creates the particle effects of the dungeon (one per game scene): effects played on an
    /// object ("Death", "ExitLevel", "EffectRitualHeal"...) and projectiles flying between two
    /// points ("ProjectileArrow", "ProjectileFire"...). The effects are loaded from Resources by name.
    /// </summary>
    public class ParticlesPrefabs : MonoBehaviour
    {
        /// <summary>
        /// The particles of the running game scene (set in Awake, cleared in OnDestroy).
        /// </summary>
        public static ParticlesPrefabs Instance;

        private const string PARTICLES_FOLDER = "Particles/";

        /// <summary>
        /// Seconds an effect lives before it is removed.
        /// </summary>
        private const float EFFECT_LIFE_SEC = 3f;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Plays the named effect on the object (it follows the object and ends after a few
        /// seconds). A missing object or effect does nothing.
        /// </summary>
        public void CreateParticles(string particleName, GameObject target)
        {
            if (target == null || string.IsNullOrEmpty(particleName))
            {
                return;
            }

            GameObject prefab = Resources.Load<GameObject>(PARTICLES_FOLDER + particleName);
            if (prefab != null)
            {
                GameObject particles = Instantiate(prefab, target.transform.position, target.transform.rotation);
                particles.transform.SetParent(target.transform, true);
                Destroy(particles, EFFECT_LIFE_SEC);
            }
        }

        /// <summary>
        /// Shoots the named projectile from one point to another; it removes itself on arrival.
        /// </summary>
        public void CreateProjectileParticles(string particleName, Vector3 from, Vector3 to)
        {
            if (string.IsNullOrEmpty(particleName))
            {
                return;
            }

            GameObject prefab = Resources.Load<GameObject>(PARTICLES_FOLDER + particleName);
            if (prefab != null)
            {
                GameObject projectile = Instantiate(prefab, from, Quaternion.identity);
                ParticleProjectile flight = projectile.GetComponent<ParticleProjectile>();
                if (flight != null)
                {
                    flight.Init(from, to, ParticleProjectile.SPEED_MEDIUM);
                }
                else
                {
                    Destroy(projectile, EFFECT_LIFE_SEC);
                }
            }
        }
    }
}
