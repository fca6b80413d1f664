/*
 * Spins a die model for a set time, then snaps it to the rotation showing the requested face. Spin
 * stores the face, looks up its Euler angles, picks a random signed speed per axis and records the
 * wall-clock start time. Update rotates the die by that speed each frame, slowing each axis, until
 * the elapsed milliseconds exceed the spin time; it then sets the final rotation and stops.
 * DieResult is only stored here, for other code to read.
 */
using UnityEngine;
using Zenvodor.XQuest1.Domain.Common;
using System;

namespace Zenvodor.XQuest1.Items.Dice
{
    public class CombatDie : MonoBehaviour
    {
        public DieRollResult DieResult;

        private int resultFace;
        private Vector3 targetAngle;
        private Vector3 speed;
        /// <summary>
        /// Spin truncates the seconds to milliseconds; for example, 0.5 s gives 500.
        /// </summary>
        private long spinTimeMs;
        private long startTicks;
        /// <summary>
        /// Starts false, so before any Spin the first Update sees a huge elapsed time, snaps to the
        /// zero target angle and stops.
        /// </summary>
        private bool isStopped;

        void Awake()
        {
        }

        public void SetDieResult(DieRollResult dieResult)
        {
            this.DieResult = dieResult;
        }

        /// <summary>
        /// Faces outside 1 to 6 leave the previous target angle in place.
        /// </summary>
        private void LoadTargetAngle()
        {
            switch (resultFace)
            {
                case 1:
                    targetAngle = new Vector3(0, 0, 0);
                    break;
                case 2:
                    targetAngle = new Vector3(90, 270, 0);
                    break;
                case 3:
                    targetAngle = new Vector3(90, 90, 0);
                    break;
                case 4:
                    targetAngle = new Vector3(90, 180, 0);
                    break;
                case 5:
                    targetAngle = new Vector3(0, 180, 0);
                    break;
                case 6:
                    targetAngle = new Vector3(270, 180, 0);
                    break;
            }
        }

        public void Spin(int resultFace, float spinTimeSec)
        {
            this.spinTimeMs = (int) (spinTimeSec * 1000.0f);
            this.resultFace = resultFace;

            LoadTargetAngle();
            float sp = 2.3f;
            // Random.Range with ints excludes the upper bound, so the sign comes from 0 or 1 and
            // the magnitude is 9 to 11 times 2.3, i.e. 20.7 to 25.3 degrees per frame.
            float speedX = (UnityEngine.Random.Range(0, 2) != 1 ? -1 : +1) * UnityEngine.Random.Range(9, 12) * sp;
            float speedY = (UnityEngine.Random.Range(0, 2) != 1 ? -1 : +1) * UnityEngine.Random.Range(9, 12) * sp;
            float speedZ = (UnityEngine.Random.Range(0, 2) != 1 ? -1 : +1) * UnityEngine.Random.Range(9, 12) * sp;
            this.speed = new Vector3(speedX, speedY, speedZ);
            this.isStopped = false;

            // Uses wall-clock time, so Time.timeScale does not change how long the spin lasts.
            this.startTicks = DateTime.Now.Ticks;
        }

        void Update()
        {
            if (!this.isStopped)
            {
                long currTicks = DateTime.Now.Ticks;
                long diffMs = (currTicks - this.startTicks) / TimeSpan.TicksPerMillisecond;

                if (diffMs > this.spinTimeMs)
                {
                    this.transform.rotation = Quaternion.Euler(this.targetAngle.x, this.targetAngle.y, this.targetAngle.z);
                    this.isStopped = true;
                }
                else
                {
                    // Each axis slows by 7 per second of frame time, so a 0.5 s spin removes only
                    // about 3.5 from each speed.
                    float dt = Time.deltaTime * 7f;
                    this.speed.x -= (this.speed.x > 0 ? dt : -dt);
                    this.speed.y -= (this.speed.y > 0 ? dt : -dt);
                    this.speed.z -= (this.speed.z > 0 ? dt : -dt);

                    // The rotation is applied per frame, so the visible spin rate depends on the
                    // frame rate.
                    this.transform.Rotate(this.speed);
                }
            }
        }
    }
}
