/*
 * Plays the game's sounds: short effects and one looping music track at a time. Every sound is a
 * SoundEffect at content name "Sounds/<name>", loaded on first use through the game's
 * ContentManager (which keeps it loaded, so each is read once).
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
#endregion

namespace AvatarRagdollsEngine
{
    /// <summary>
    /// Sound effects and music.
    /// </summary>
    static class AudioManager
    {
        #region Fields

        const string MenuTrack = "MenuTrack";
        const string GameTrack = "GameTrack";

        static ContentManager content;
        static SoundEffectInstance music;

        #endregion

        #region Properties

        /// <summary>
        /// The music track playing ("MenuTrack" or "GameTrack"), or null.
        /// </summary>
        public static string CurrentTrack { get; private set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Sets the manager up to load sounds through the game's content.
        /// </summary>
        public static void Initialize(Game game)
        {
            content = game.Content;
        }

        #endregion

        #region Sound Effects

        /// <summary>
        /// Plays a sound effect once.
        /// </summary>
        public static void PlaySoundEffect(string name)
        {
            Load(name).Play();
        }

        /// <summary>
        /// Plays a sound effect and hands back its playing instance.
        /// </summary>
        public static void PlaySoundEffect(string name, bool looped, out SoundEffectInstance instance)
        {
            instance = Load(name).CreateInstance();
            instance.IsLooped = looped;
            instance.Play();
        }

        static SoundEffect Load(string name)
        {
            return content.Load<SoundEffect>("Sounds/" + name);
        }

        #endregion

        #region Music

        /// <summary>
        /// Plays the menu music, unless it is already playing.
        /// </summary>
        public static void PlayMenuTrack()
        {
            PlayTrack(MenuTrack);
        }

        /// <summary>
        /// Plays the gameplay music, unless it is already playing.
        /// </summary>
        public static void PlaySoundTrack()
        {
            PlayTrack(GameTrack);
        }

        /// <summary>
        /// Stops the music.
        /// </summary>
        public static void StopMusic()
        {
            if (music != null)
            {
                music.Stop();
                music.Dispose();
                music = null;
            }
            CurrentTrack = null;
        }

        /// <summary>
        /// Stops the other track and loops this one.
        /// </summary>
        static void PlayTrack(string name)
        {
            if (CurrentTrack == name)
                return;

            StopMusic();
            PlaySoundEffect(name, true, out music);
            CurrentTrack = name;
        }

        #endregion
    }
}
