// Stand-in for Unity's ParticleSystem: playing state and settings kept (the shape module writes through to its system); no particles.
namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Cone = 4, Box = 5, Mesh = 6 }

    public class ParticleSystem : Component
    {
        public float startSpeed = 5f;
        public int maxParticles = 1000;

        internal bool shapeEnabled = true;
        internal ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        internal Mesh shapeMesh;
        bool playing;

        public bool isPlaying { get { return playing; } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        /// <summary>
        /// Only the flag changes: no particles are emitted or cleared.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.shapeEnabled; } set { system.shapeEnabled = value; } }
            public ParticleSystemShapeType shapeType { get { return system.shapeType; } set { system.shapeType = value; } }
            public Mesh mesh { get { return system.shapeMesh; } set { system.shapeMesh = value; } }
        }
    }
}
