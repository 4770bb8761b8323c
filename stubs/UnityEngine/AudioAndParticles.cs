// Part of the .NET stand-in for Unity's UnityEngine: particle and audio data holders (nothing is emitted or heard).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private float m_emissionRate = 10f;
        private bool m_enableEmission = true;
        private bool m_isPlaying;

        public float emissionRate
        {
            get { return m_emissionRate; }
            set { m_emissionRate = value; }
        }

        public bool enableEmission
        {
            get { return m_enableEmission; }
            set { m_enableEmission = value; }
        }

        public bool isPlaying
        {
            get { return m_isPlaying; }
        }

        /// <summary>
        /// Only sets the flag, and nothing here ever clears it again; in Unity, isPlaying turns
        /// false once the system is stopped or a non-looping system finishes.
        /// </summary>
        public void Play()
        {
            m_isPlaying = true;
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
    }

    public sealed class AudioListener : Behaviour
    {
        /// <summary>The volume of all the game's sound, 0..1.</summary>
        public static float volume { get; set; } = 1f;
    }

    public enum AudioReverbPreset
    {
        Off = 0,
        Generic = 1,
        PaddedCell = 2,
        Room = 3,
        Bathroom = 4,
        Livingroom = 5,
        Stoneroom = 6,
        Auditorium = 7,
        Concerthall = 8,
        Cave = 9,
        Arena = 10,
        Hangar = 11,
        CarpetedHallway = 12,
        Hallway = 13,
        StoneCorridor = 14,
        Alley = 15,
        Forest = 16,
        City = 17,
        Mountains = 18,
        Quarry = 19,
        Plain = 20,
        ParkingLot = 21,
        SewerPipe = 22,
        Underwater = 23,
        Drugged = 24,
        Dizzy = 25,
        Psychotic = 26,
        User = 27,
    }

    public sealed class AudioReverbFilter : Behaviour
    {
        private AudioReverbPreset m_reverbPreset = AudioReverbPreset.User;

        public AudioReverbPreset reverbPreset
        {
            get { return m_reverbPreset; }
            set { m_reverbPreset = value; }
        }

        public float roomHF { get; set; }
    }
}
