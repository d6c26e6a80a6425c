/*
 * Loads the game's sound effects and looping music and plays them on request. Movement sounds
 * (walk, climb, slide, fall) go through one tracked current instance, so starting one stops the
 * previous one, and Stop silences whichever is active. One-shot sounds such as dig, fish, freeze
 * and de-ice play without touching that tracking. Win and fail stop the movement sound first.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;

namespace LodeRunner.Managers
{
    public class SoundManager
    {
        private static SoundManager _instance = new SoundManager();

        public static SoundEffectInstance snowFlakeSound;
        public static SoundEffect digSound;
        public static SoundEffectInstance slideSound;
        public static SoundEffectInstance walkSound;
        public static SoundEffectInstance successSound;
        public static SoundEffectInstance failSound;
        public static SoundEffect fishSound;
        public static SoundEffectInstance climbSound; 
        public static SoundEffectInstance freezeSound; 
        public static SoundEffectInstance deIceSound; 
        public static SoundEffectInstance fallSound; 
        public static Song Music;

        /// <summary>
        /// The movement sound now playing, or null. Slide, Fall, Walk and PlayClimb replace it, and
        /// Stop clears it.
        /// </summary>
        SoundEffectInstance _currentSound;

        public static SoundManager Instance
        { get { return _instance; } }

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager contentManager)
        {

            successSound = contentManager.Load<SoundEffect>("Audio\\success").CreateInstance();
            failSound = contentManager.Load<SoundEffect>("Audio\\fail").CreateInstance();
            snowFlakeSound = contentManager.Load<SoundEffect>("Audio\\click").CreateInstance();
            // Dig and fish stay as SoundEffect, so each Play starts a separate playback that can
            // overlap. The others are single instances controlled through one reference each.
            digSound = contentManager.Load<SoundEffect>("Audio\\dig");
            fishSound = contentManager.Load<SoundEffect>("Audio\\fish");
            slideSound = contentManager.Load<SoundEffect>("Audio\\slide").CreateInstance();
            walkSound = contentManager.Load<SoundEffect>("Audio\\steps").CreateInstance();
            // A separate instance of the steps effect, so _currentSound compares unequal to
            // walkSound and switching between walk and climb stops one before playing the other.
            climbSound = contentManager.Load<SoundEffect>("Audio\\steps").CreateInstance();
            freezeSound = contentManager.Load<SoundEffect>("Audio\\Ice").CreateInstance();
            deIceSound = contentManager.Load<SoundEffect>("Audio\\deice").CreateInstance();
            fallSound = contentManager.Load<SoundEffect>("Audio\\fly").CreateInstance();
            Music = contentManager.Load<Song>("Audio\\music");
            // Music starts as soon as content loads and repeats until the media player is told
            // otherwise.
            MediaPlayer.Play(Music);
            MediaPlayer.IsRepeating = true;
        }

        internal void Freeze()
        {
            freezeSound.Play();
        }

        internal void Slide()
        {
            // Skips when sliding is already current, so calling this every frame does not restart
            // the sound.
            if (_currentSound != slideSound)
            {
                if (_currentSound != null)
                    _currentSound.Stop();

                _currentSound = slideSound;
                _currentSound.Play();
            }
        }

        internal void Fall()
        {
            if (_currentSound != fallSound)
            {
                if (_currentSound != null)
                    _currentSound.Stop();

                _currentSound = fallSound;
                _currentSound.Play();
            }
        }

        /// <summary>
        /// Stops the previous movement sound and tracks the climb.
        /// </summary>
        internal void PlayClimb()
        {
            // Unlike Slide, this calls Play even when climbing is already current; only a
            // different previous sound is stopped.
            if (_currentSound != null && _currentSound != climbSound)
                _currentSound.Stop();
            climbSound.Play();
            _currentSound = climbSound;
        }

        internal void DeIce()
        {
            deIceSound.Play();
        }

        /// <summary>
        /// Stops only the win and fail sounds; the movement sound is left alone.
        /// </summary>
        internal void Reset()
        {
            failSound.Stop();
            successSound.Stop();
        }

        internal void Dig()
        {
            digSound.Play();
        }

        internal void Fail()
        {
            if (_currentSound != null)
            _currentSound.Stop();
            failSound.Play();
        }

        internal void CollectFish()
        {
            fishSound.Play();
        }
                   
        internal void BombTile()
        {
            snowFlakeSound.Play();
        }

        internal void Win()
        {
            if (_currentSound != null)
            _currentSound.Stop();
            successSound.Play();
        }

        internal void Walk()
        {
            if (_currentSound != null && _currentSound != walkSound)
                _currentSound.Stop();
            walkSound.Play();
            _currentSound = walkSound;
        }

        internal void Stop()
        {
            // Clearing the reference lets the next Slide or Fall play again, since their equality
            // check would otherwise skip it.
            if (_currentSound != null)
            {
                _currentSound.Stop();
                _currentSound = null;
            }
        }
    }
}
