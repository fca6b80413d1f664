/*
 * Drives the on-screen side of one level character: it plays Animator states, schedules delayed
 * animations, sound effects, HUD damage numbers, particles and projectiles, and finally destroys
 * its own game object. Most public calls start a coroutine or an Invoke that waits a given number
 * of seconds before acting, so the effects of one attack or death can be lined up against each
 * other's timing. Init has to run first because it finds the Animator that every PlayAnimation
 * call uses. Sounds go through the scene's shared audio sources and depend on the sound setting,
 * and exceptions inside delayed steps are caught and logged so one failing asset does not stop the
 * rest.
 */
using UnityEngine;
using Assets.Scripts.Engine;
using Zenvodor.XQuest1.Engine;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Domain.Quest;
using System.Collections;


namespace Zenvodor.XQuest1.Items
{
    public class LevelCharacterVisual : MonoBehaviour
    {
        /// <summary>
        /// Seconds of blending used only when returning to Idle; every other state switches at
        /// once.
        /// </summary>
        private const float ANIMATION_CROSS_FADE_TIME = 0.25f;

        public LevelCharacter Character;
        public GameObject Visual;
        public GameObject EquipLeftVisual;
        public string EquipLeftPrefabName;
        public GameObject EquipRightVisual;
        public string EquipRightPrefabName;

        protected Animator animator;
        /// <summary>
        /// The particle name and target position are kept here by the public CreateProjectile for
        /// the parameterless overload that Invoke runs later. A second call before the delay
        /// elapses replaces both values.
        /// </summary>
        private string tmpProjectileParticle;
        private Vector3 tmpProjectileTarget;


        public void Init()
        {
            // Parenting the model under this object means moving or destroying this object carries
            // the model with it. The Animator may sit on the model root or on a child, so the
            // children are searched when the root has none.
            Visual.transform.parent = transform;
            this.animator = Visual.GetComponent<Animator>();
            if(this.animator == null)
                this.animator = Visual.GetComponentInChildren<Animator>();
        }

        public void PlayAnimation()
        {
            PlayAnimation(null);
        }

        /// <summary>
        /// A null or empty name picks a state from the character: Walk while its status is Moving,
        /// otherwise Idle. The speed is set before the state starts, so the LevelHelper value for
        /// this character and state applies from the first frame.
        /// </summary>
        public void PlayAnimation(string animationName)
        {
            bool isIdle = false;
            if(string.IsNullOrEmpty(animationName))
            {
                if(Character.Status == XQConsts.CharStatuses.Moving)
                    animationName = "Walk";
                else
                {
                    isIdle = true;
                    animationName = "Idle";
                }
            }
            animator.speed = LevelHelper.GetCharacterAnimationSpeed(Character, animationName);
            if(isIdle)
                animator.CrossFade(animationName, ANIMATION_CROSS_FADE_TIME);
            else
                animator.Play(animationName);
        }

        public void ExitAndDestroy()
        {
            // The exit sound plays at once, and the object is destroyed after a fixed 2 seconds.
            float exitDestroyTime = 2f;
            StartCoroutine(DestroySelf(exitDestroyTime));
            PlaySfxOneShot("sfx-game-hero-exit", 0.95f);
        }

        public void KillAndDestroy(LevelCharacter killedChar, int damageAmount, float delayAttackTime)
        {
            // One call starts three timers: the death animation at delayAttackTime, the death
            // particles when that animation should end, and destruction 1.4 seconds after that.
            // For example, with delayAttackTime 0.5 and a 1.0 second death animation, the
            // animation starts at 0.5, the particles appear at 1.5 and the object is destroyed at
            // 2.9.
            float deathAnimLength = LevelHelper.GetCharacterDeathAnimationLength(killedChar);
            float delayDestroyTime = 1.4f;
            StartCoroutine(PlayDeathAnimation(damageAmount, delayAttackTime));
            StartCoroutine(CreateDeathParticles(delayAttackTime + deathAnimLength));
            StartCoroutine(DestroySelf(delayAttackTime + deathAnimLength + delayDestroyTime));
        }

        private IEnumerator PlayDeathAnimation(int damageAmount, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            try
            {
                PlayAnimation("Death");
                // The damage is shown negated, so a hit of 7 displays as -7.
                GameUIHelper.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Damage, Visual, -damageAmount);
                PlaySfxOneShot(Character.GetDeathSfx(), 0.95f);
            }
            catch(System.Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        public void CreateParticle(string particleName, float delayTime)
        {
            StartCoroutine(CreateParticleEffect(particleName, delayTime));
        }

        private IEnumerator CreateParticleEffect(string particleName, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            try
            {
                ParticlesPrefabs.Instance.CreateParticles(particleName, Visual);
            }
            catch(System.Exception ex)
            {
                Debug.LogError("Error creating particle effect: " + ex);
            }
        }

        private IEnumerator CreateDeathParticles(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
        
            try
            {
                ParticlesPrefabs.Instance.CreateParticles("Death", this.Visual);
            }
            catch(System.Exception ex)
            {
                Debug.LogError("Error creating death particle effect: " + ex);
            }
        }

        private IEnumerator DestroySelf(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            // Unity destroys the object at the end of the frame, so the lines below still run and
            // clear the equipment references.
            Destroy(this.gameObject);
            EquipLeftVisual = null;
            EquipLeftPrefabName = null;
            EquipRightVisual = null;
            EquipRightPrefabName = null;
        }

        public void DestroyVisual(float delayTime)
        {
            // Cancels every pending coroutine on this component, such as a queued death animation,
            // particles or a longer destroy timer, so only the new delay decides when the object
            // goes. Calls scheduled with Invoke are not coroutines and are not cancelled here.
            StopAllCoroutines();
            StartCoroutine(DestroySelf(delayTime));
        }

        public void Hurt(LevelCharacter attacker, int damageAmount, float delayTime)
        {
            StartCoroutine(PlayHurtAnimation(damageAmount, delayTime));
        }

        private IEnumerator PlayHurtAnimation(int damageAmount, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            try
            {
                PlayAnimation("Hit");
                GameUIHelper.CreateHudTextEffect(GameUIHelper.HudEffectTextTypes.Damage, Visual, -damageAmount);
                PlaySfxOneShot(Character.GetHurtSfx(), 0.95f);
            }
            catch(System.Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        public void Block(LevelCharacter attacker, float delayTime)
        {
            // Invoke finds the method by its name string, so renaming PlayBlockAnimation stops the
            // block animation without any compile error.
            Invoke("PlayBlockAnimation", delayTime);
        }

        private void PlayBlockAnimation()
        {
            PlayAnimation("Block");
        }

        public void Attack(LevelCharacter attacker, LevelCharacter target, string attackerAnimation)
        {
            PlayAnimation(attackerAnimation);
            // The projectile check also picks the weapon sound, so it is worked out once and
            // passed along.
            bool hasProjectile = LevelHelper.HasProjectile(attackerAnimation);
            PlayAttackSfx(attacker, attackerAnimation, hasProjectile);
            if(hasProjectile && target != null)
            {
                string projectileParticle = attacker.GetCurrentProjectile();
                // The target position is read now, so the projectile flies to where the target
                // stood when the attack began.
                CreateProjectile(attacker, attackerAnimation, projectileParticle, target.Visual.transform.position);
            }
        }

        public void CreateProjectile(LevelCharacter caster, string casterAnimation, string particleName, Vector3 targetPosition)
        {
            // The projectile launches when the caster's animation ends. For example, a 0.9 second
            // cast launches it 0.9 seconds later, from wherever this character's model is at that
            // moment.
            float animationLength = LevelHelper.GetCharacterAnimationLength(caster, casterAnimation);
            tmpProjectileParticle = particleName;
            tmpProjectileTarget = targetPosition;
            Invoke("CreateProjectile", animationLength);
        }

        private void CreateProjectile()
        {
            Vector3 startPosition = this.Visual.transform.position;
            ParticlesPrefabs.Instance.CreateProjectileParticles(tmpProjectileParticle, startPosition, tmpProjectileTarget);
        }

        public void CreateHudTextEffect(GameUIHelper.HudEffectTextTypes textType, int amount, float displayDelay)
        {
            // A zero or negative delay is raised to 0.01 seconds, so the text is always shown from
            // the coroutine and never at once.
            if(displayDelay <= 0)
                displayDelay = 0.01f;
            StartCoroutine(ContinueCreateHudTextEffect(textType, amount, displayDelay));
        }

        private IEnumerator ContinueCreateHudTextEffect(GameUIHelper.HudEffectTextTypes textType, int amount, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            try
            {
                GameUIHelper.CreateHudTextEffect(textType, Visual, amount);
            }
            catch(System.Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        public void SpawnDelayed(float delayTime)
        {
            // The character drops 2 units right away and returns to its original position after
            // the delay, so it stays out of sight until then.
            Vector3 position = this.transform.position;
            this.transform.position = new Vector3(position.x, position.y - 2, position.z);
            StartCoroutine(SpawnCharacter(position, delayTime));
        }

        public IEnumerator SpawnCharacter(Vector3 origPos, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            this.transform.position = origPos;
        }

        public void PlaySpellSfxDelayed(string sfxName, float delayTime)
        {
            // The sound setting is checked here when the sound is scheduled and again in
            // PlaySfxOneShot when it plays, so turning sound off during the delay still silences
            // it.
            if(XQContext.Settings.IsSoundOn)
            {
                if(delayTime > 0)
                    StartCoroutine(PlaySpellSfx(sfxName, delayTime));
                else
                    PlaySfxOneShot(sfxName, 0.95f);
            }
        }

        private IEnumerator PlaySpellSfx(string sfxName, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            PlaySfxOneShot(sfxName, 0.95f);
        }

        private void PlayAttackSfx(LevelCharacter attacker, string attackerAnimation, bool hasProjectile)
        {
            if(XQContext.Settings.IsSoundOn)
            {
                string sfxName = attacker.GetWeaponSfx(hasProjectile);
                if(!string.IsNullOrEmpty(sfxName))
                {
                    // The weapon sound plays at 80% of the attack animation, for example after 0.8
                    // seconds for a 1.0 second animation.
                    float timeDelay = LevelHelper.GetCharacterAnimationLength(attacker, attackerAnimation) * 0.8f;
                    StartCoroutine(PlayAttackSfx(sfxName, timeDelay));
                }
            }
        }

        private IEnumerator PlayAttackSfx(string sfxName, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            PlaySfxOneShot(sfxName, 0.95f);
        }

        /// <summary>
        /// Every one-shot effect in this class plays through the scene's SpellsAudio source at the
        /// given volume; a name with no clip is skipped quietly.
        /// </summary>
        private void PlaySfxOneShot(string sfxName, float volume)
        {
            try
            {
                if(XQContext.Settings.IsSoundOn && !string.IsNullOrEmpty(sfxName))
                {
                    AudioClip clip = LevelPrefabs.Instance.GetSfxClip(sfxName);
                    if(clip != null)
                        GameScene.Instance.SpellsAudio.PlayOneShot(clip, volume);
                }
            }
            catch(System.Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        public void PlayStepsSfx(string sfxName)
        {
            try
            {
                if(XQContext.Settings.IsSoundOn)
                {
                    AudioClip clip = LevelPrefabs.Instance.GetSfxClip(sfxName);
                    if(clip != null)
                    {
                        // Steps use one shared StepsAudio source, so starting steps here replaces
                        // any clip already set on it, and the pitch comes from LevelHelper for
                        // that clip name.
                        GameScene.Instance.StepsAudio.clip = clip;
                        GameScene.Instance.StepsAudio.pitch = LevelHelper.GetCharStepsSfxPitch(sfxName);
                        GameScene.Instance.StepsAudio.Play();
                    }
                }
            }
            catch(System.Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        public void StopStepsSfx()
        {
            try
            {
                // Stops the shared steps source no matter which character started it.
                GameScene.Instance.StepsAudio.Stop();
            }
            catch(System.Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

    } //end LevelCharacterVisual

} //end namespace
