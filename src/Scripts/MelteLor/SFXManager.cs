/*
 * Plays each sound on an AudioSource added to this object and keeps a Sound record for it, marked
 * as music or not and as paused. Public calls only stop, pause or retarget volumes. Update alone
 * removes records, once their source has stopped and is not paused, so the foreach loops elsewhere
 * never see the list change. Fades move the volume toward targetVolume at fadeSpeed per real
 * second. newSoundsAllowed gates playSound only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelteLor {
    // Plays each sound on an AudioSource of its own, added to this object, and frees it when it stops.
    public class SFXManager : MonoBehaviour {

        private class Sound {
            public AudioSource source;
            public GameObject emitter;
            public bool music;
            public bool paused;
            public float targetVolume = 1;
            public float fadeSpeed;
        }

        public static readonly float FADE_OUT_ALL_SOUND_TIME = 1f;

        private List<Sound> sounds = new List<Sound>();
        private bool newSoundsAllowed = true;

        // Fades run in real time, so they also end while the game is paused.
        private void Update() {
            // The loop runs backwards so RemoveAt does not skip the entry that slides into the
            // freed index.
            for (int i = sounds.Count - 1; i >= 0; i--) {
                Sound sound = sounds[i];
                if (sound.source.volume != sound.targetVolume) {
                    sound.source.volume = Mathf.MoveTowards(sound.source.volume, sound.targetVolume, sound.fadeSpeed * Time.unscaledDeltaTime);
                    // A fade that reaches zero stops the source, which lets the check below free
                    // it in the same frame.
                    if (sound.source.volume == 0) {
                        sound.source.Stop();
                    }
                }
                // Paused music is not playing but must be kept so resumeLastMusicPlaying can
                // unpause it.
                if (!sound.source.isPlaying && !sound.paused) {
                    Destroy(sound.source);
                    sounds.RemoveAt(i);
                }
            }
        }

        public void playSound(string name, GameObject emitter, bool loop = false) {
            if (newSoundsAllowed) {
                play(name, emitter, loop);
            }
        }

        public void playSoundForced(string name, GameObject emitter) {
            play(name, emitter, false);
        }

        public void playUniqueSound(string name, GameObject emitter) {
            // Stops every copy of the name from any emitter, and the new copy is still refused
            // while new sounds are not allowed.
            stopSFX(name);
            playSound(name, emitter);
        }

        public void stopSFX(string name, GameObject emitter = null) {
            foreach (Sound sound in find(name, emitter)) {
                stop(sound);
            }
        }

        public void setSFXVol(string name, float volume, float seconds) {
            setSFXVol(name, null, volume, seconds);
        }

        public void setSFXVol(string name, GameObject emitter, float volume, float seconds) {
            foreach (Sound sound in find(name, emitter)) {
                // The volume is given as a percent: 50 over 2 seconds from a source at 1.0 gives
                // target 0.5 and fadeSpeed 0.25 per second. With seconds 0 the step is infinite,
                // so the volume jumps at once.
                sound.targetVolume = volume / 100f;
                sound.fadeSpeed = Mathf.Abs(sound.targetVolume - sound.source.volume) / seconds;
            }
        }

        // Music replaces the music playing; ambience plays beside it and stops with the sound effects.
        public void playMusic(string name, bool ambience, bool loop = false) {
            if (!ambience) {
                foreach (Sound sound in sounds) {
                    // Paused music is left alone so it can still be resumed.
                    if (sound.music && !sound.paused) {
                        stop(sound);
                    }
                }
            }
            // Ambience is played with music false, so music calls ignore it and
            // stopAllSFXandAmbience stops it.
            play(name, null, loop).music = !ambience;
        }

        public void pauseAllMusic() {
            foreach (Sound sound in sounds) {
                if (sound.music && sound.source.isPlaying) {
                    sound.source.Pause();
                    sound.paused = true;
                }
            }
        }

        public void resumeLastMusicPlaying() {
            foreach (Sound sound in sounds) {
                // Music that was paused resumes, and any music playing now is stopped in its
                // favour.
                if (sound.music && sound.paused) {
                    sound.source.UnPause();
                    sound.paused = false;
                } else if (sound.music) {
                    stop(sound);
                }
            }
        }

        public void changeAllMusicPitch(float pitch) {
            foreach (Sound sound in sounds) {
                if (sound.music) {
                    sound.source.pitch = pitch;
                }
            }
        }

        public void stopAllMusic() {
            foreach (Sound sound in sounds) {
                if (sound.music) {
                    stop(sound);
                }
            }
        }

        // Sent before a scene change: the music fades out over that time, then stops.
        public void stopAllMusic(float time) {
            foreach (Sound sound in sounds) {
                if (sound.music) {
                    fadeOut(sound, time);
                }
            }
        }

        public void fadeOutAllSound() {
            foreach (Sound sound in sounds) {
                fadeOut(sound, FADE_OUT_ALL_SOUND_TIME);
            }
        }

        // New sounds stay refused until allowNewSounds, except forced ones and music.
        public void stopAllSFXandAmbience() {
            foreach (Sound sound in sounds) {
                if (!sound.music) {
                    stop(sound);
                }
            }
            newSoundsAllowed = false;
        }

        public void allowNewSounds() {
            newSoundsAllowed = true;
        }

        private Sound play(string name, GameObject emitter, bool loop) {
            Sound sound = new Sound();
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = new AudioClip { name = name };
            sound.source.loop = loop;
            sound.emitter = emitter;
            sound.source.Play();
            sounds.Add(sound);
            return sound;
        }

        private List<Sound> find(string name, GameObject emitter) {
            // A null emitter matches sounds from every emitter.
            return sounds.FindAll(sound => sound.source.clip.name == name && (emitter == null || sound.emitter == emitter));
        }

        private void stop(Sound sound) {
            sound.source.Stop();
            // Clearing paused lets Update free the source on its next pass.
            sound.paused = false;
        }

        private void fadeOut(Sound sound, float time) {
            // A paused source is stopped outright. Fading it would stop it at zero with paused
            // still set, and Update would then never free it.
            if (sound.paused) {
                stop(sound);
            } else {
                sound.targetVolume = 0;
                sound.fadeSpeed = sound.source.volume / time;
            }
        }
    }
}
