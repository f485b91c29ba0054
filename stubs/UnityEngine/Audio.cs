// Stand-in for Unity's engine: AudioSource, which sounds nothing but records what plays (EngineHost.PlayedAudio) and for how long.
namespace UnityEngine
{
    /// <summary>Play starts the clip for its length in game time (looping clips play until Stop); isPlaying follows that.</summary>
    public sealed class AudioSource : Behaviour
    {
        private double m_PlayingUntil = double.NegativeInfinity;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (double.IsNegativeInfinity(m_PlayingUntil) || m_GameObject == null || !m_GameObject.m_Live) return false;
                return loop || Time.timeAsDouble < m_PlayingUntil;
            }
        }

        public void Play()
        {
            if (clip == null || !m_Enabled || m_GameObject == null || !m_GameObject.m_Live) return;
            m_PlayingUntil = Time.timeAsDouble + clip.length;
            EngineHost.RecordAudio(clip.name);
        }

        public void Stop() => m_PlayingUntil = double.NegativeInfinity;

        /// <summary>Plays the clip once on top of what this source plays; isPlaying does not change.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !m_Enabled || m_GameObject == null || !m_GameObject.m_Live) return;
            EngineHost.RecordAudio(clip.name);
        }

        internal override void OnLiveChanged(bool live)
        {
            if (!live) Stop();
        }
    }
}
