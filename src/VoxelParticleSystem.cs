/*
 * Makes a burst of coloured voxel cubes. Run creates maxParticles cubes for each VoxelParticle
 * entry under a container child, scatters them within two units of the container and gives them
 * all the reversed velocity it is passed. Restart destroys those cubes and their materials and
 * zeros every count, so a later Run starts fresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VoxelParticleSystem : MonoBehaviour
{
    [Serializable]
    public class VoxelParticle
    {   
        /// <summary>
        /// How many cubes Run creates for this entry per call; count tallies the cubes created
        /// since the last Restart.
        /// </summary>
        public int maxParticles;
        public int count;
        public Color color = Color.red;
        private float scale = 0.2f;

        public void Restart()
        {
            count = 0;
        }

        public GameObject CreateGameObject()
        {
            // Needs a GameController instance with voxelParticlePrefab set; the prefab needs a
            // MeshRenderer and a Rigidbody.
            GameObject go = Instantiate(UnitySingleton<GameController>.instance.voxelParticlePrefab);
            // Reading material makes a per-cube copy, which Restart destroys along with the cube.
            go.GetComponent<MeshRenderer>().material.color = color;
            go.transform.localScale = Vector3.one * scale;
            return go;
        }
    }

    public List<VoxelParticle> particles;
    public Transform particlesContainer;
    public bool isRunning;

    private Rigidbody rigidbody;
    public Vector3 velocityBeforeCollision = Vector3.zero;
    private static readonly string PARTICLES_CONTAINER_NAME = "ParticlesContainer";

    void Awake()
    {
        // Created when none is assigned, so Run and Restart always have a parent to use.
        if (particlesContainer == null)
        {
            GameObject container = new GameObject();
            container.name = PARTICLES_CONTAINER_NAME;
            particlesContainer = container.transform;
            particlesContainer.SetParent(transform);
        }

        rigidbody = GetComponent<Rigidbody>();
    }

    public void Run(Vector3 velocity)
    {
        // Stores the reversed velocity, e.g. (0, -5, 0) becomes (0, 5, 0), and every cube made in
        // this run gets it.
        velocityBeforeCollision = velocity * -1;

        foreach (var p in particles)
        {
            for (int i = 0; i < p.maxParticles; i++)
            {
                Transform t = p.CreateGameObject().transform;
                t.SetParent(particlesContainer);

                SetParticlePosition(t);
                SetVelocity(t);
                p.count++;
            }
        }
    }

    public void Restart()
    {
        foreach (Transform t in particlesContainer)
        {
            // Destroy takes effect at the end of the frame, so removing children while iterating
            // the container does not disturb the loop.
            Destroy(t.GetComponent<MeshRenderer>().material);
            Destroy(t.gameObject);
        }

        foreach (VoxelParticle p in particles)
        {
            p.Restart();
        }
    }

    private void SetParticlePosition(Transform particle)
    {
        // Centre is the container's position, plus a random offset within radius 2.
        particle.position = particle.parent.position;
        particle.position += UnityEngine.Random.insideUnitSphere * 2;
    }

    private void SetVelocity(Transform particle)
    {
        particle.GetComponent<Rigidbody>().velocity = velocityBeforeCollision;
    }
}
