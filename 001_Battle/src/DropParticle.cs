/*
 * Sets up a burst of drop particles. Awake stops both particle systems. PlayParticle sizes the
 * main system and its buffers for the requested count, places every particle at this object's
 * position, starts playback and enables Update, which reads the live particles back into the
 * buffer each frame. Each particle has a Drop record that starts unacquired with a random floor
 * height from -0.1 to 0.1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DropParticle : MonoBehaviour
    {
        public ParticleSystem MainParticle;
        public ParticleSystem GetParticle;
        public float GravityScale = 19.6f;

        private bool canPlay = false;

        private Drop[] drops;
        private ParticleSystem.Particle[] dropParticles;

        void Awake()
        {
            MainParticle.Stop();
            GetParticle.Stop();
        }

        public void PlayParticle(int particleNum)
        {
            Setup(particleNum);
            MainParticle.Play();
            canPlay = true;
        }

        void Setup(int particleNum)
        {
            // maxParticles matches the buffer length so that SetParticles fits; fresh arrays are
            // made on every call.
            MainParticle.maxParticles = particleNum;
            dropParticles = new ParticleSystem.Particle[particleNum];
            drops = new Drop[particleNum];
            for (int i = 0; i < drops.Length; ++i)
            {
                drops[i] = new Drop();
            }
            for (int i = 0; i < dropParticles.Length; ++i)
            {
                dropParticles[i].position = transform.position;
            }
            MainParticle.SetParticles(dropParticles, particleNum);
        }

        void Update()
        {
            if (!canPlay) return;

            // GetParticles returns how many particles were copied, never more than the buffer
            // length, so i stays within drops.
            var particleNum = MainParticle.GetParticles(dropParticles);
            for (int i = 0; i < particleNum; ++i)
            {
                if (drops[i] == null) continue;
                
            }
        }

        public class Drop
        {
            public bool IsAcquired;
            public float FloorHeight;

            public Drop()
            {
                Initialize();
            }

            public void Initialize()
            {
                IsAcquired = false;
                // Random.Range with float arguments can return either end of the range.
                FloorHeight = UnityEngine.Random.Range(-0.1f, 0.1f);
            }
        }
    }
