/*
 * Reveals the text of TextMesh objects character by character at a set interval, optionally
 * playing a sound at each step. Calling OnStartTextAnimation captures the current text of each
 * mesh as its target, clears the mesh, and registers a TextAnimation for it. Each frame, Update
 * advances the registered animations by elapsed time. It also restarts any finished animation
 * whose mesh text no longer matches its target. The target is wrapped to a maximum width the first
 * time it is read, and skipAnimation speeds an animation up.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MelteLor {
    public class AnimatedText : MonoBehaviour {
        public static readonly float SKIP_SPEED_INCREASE = 10f;
        
        [System.Serializable]
        public class AnimationContainer {
            public TextMesh textContainer;
            public float timeBetweenCharacters;
            public float delay;
            public float maxWidth;
        }
        private class TextAnimation {
            public TextMesh container;
            public bool isAnimating;
            public float maxWidth;
            public float timeBetweenCharacters;
            /// <summary>
            /// Starts at timeBetweenCharacters minus delay, so the first characters appear after
            /// the delay. For example, an interval of 0.05 and a delay of 1 start the timer at
            /// -0.95, which reaches 0.05 one second later.
            /// </summary>
            public float sinceLastCharacterTime;
            [HideInInspector]
            public TextSize textSize;
            private string _fullText;
            private bool textWrapped;
            public string fullText {
                // Wraps lazily on first read. The full text is put into the mesh so that TextSize
                // can fit it, the result is read back, and the text that was on display is
                // restored.
                get {
                    if(!textWrapped) {
                        string temp = container.text;
                        container.text = _fullText;
                        textSize.FitToWidth(maxWidth);
                        // If the fitted text ends with Environment.NewLine, its final character is
                        // dropped.
                        if(container.text.EndsWith(System.Environment.NewLine)) {
                            _fullText = container.text.Substring(0, container.text.Length - 1);

                        } else {
                            _fullText = container.text;
                        }
                        container.text = temp;
                        textWrapped = true;

                    }
                    return _fullText;
                }
            }

            public TextAnimation(TextMesh container, float timeBetweenCharacters, float delay, float maxWidth, bool isAnimating) {
                this.container = container;
                this.isAnimating = isAnimating;
                this.maxWidth = maxWidth;
                _fullText = container.text;
                this.timeBetweenCharacters = timeBetweenCharacters;
                textSize = new TextSize(container);
                sinceLastCharacterTime = timeBetweenCharacters - delay;
                textWrapped = false;
            }
        }

        public bool animateOnPause;
        public List<AnimationContainer> animationsContainers;
        private Dictionary<AnimationContainer, TextAnimation> textAnimations;
        private SFXManager sfxManager;
        private string sfxName;
        /// <summary>
        /// Updated every frame in Update, even while nothing animates, so the realtime delta in
        /// animate always spans a single frame.
        /// </summary>
        private float lastFrameTime;

        private void Start() {
            lastFrameTime = Time.realtimeSinceStartup;
        }

        private void Update() {
            if(textAnimations != null) {
                foreach(AnimationContainer container in animationsContainers) {
                    // Only finished animations are checked. New text set on a mesh after its
                    // reveal completed restarts the reveal with that text.
                    if(textChanged(container)) {
                        startAnimation(container);
                    }
                    if(textAnimations.ContainsKey(container) && textAnimations[container].isAnimating) {
                        animate(textAnimations[container]);
                    }
                }
            }

            lastFrameTime = Time.realtimeSinceStartup;
        }

        public void OnStartTextAnimation() {
            // Replaces any earlier dictionary, which discards all running animations before
            // restarting every container.
            textAnimations = new Dictionary<AnimationContainer, TextAnimation>();
            foreach(AnimationContainer container in animationsContainers) {
                startAnimation(container);
            }
        }

        public void OnStartTextAnimation(TextMesh mesh) {
            // Keeps the other animations and restarts only the first container whose mesh matches.
            if(textAnimations == null) textAnimations = new Dictionary<AnimationContainer, TextAnimation>();
            foreach(AnimationContainer container in animationsContainers) {
                if(mesh == container.textContainer) {
                    startAnimation(container);
                    break;
                }
            }
        }
        
        public void OnStartTextAnimation(TextMesh mesh, SFXManager sfxManager, string sfxName) {
            this.sfxManager = sfxManager;
            this.sfxName = sfxName;
            OnStartTextAnimation(mesh);
        }

        public bool isAnimating(TextMesh mesh) {
            foreach(AnimationContainer container in animationsContainers) {
                if(container.textContainer == mesh) {
                    return textAnimations != null && textAnimations.ContainsKey(container) && textAnimations[container].isAnimating;
                }
            }
            return false;
        }

        public void skipAnimation(TextMesh mesh) {
            // Turns off sound for this and all later steps until the three-argument
            // OnStartTextAnimation supplies a manager again.
            sfxManager = null;
            foreach(AnimationContainer container in animationsContainers) {
                if(container.textContainer == mesh) {
                    if(textAnimations != null && textAnimations.ContainsKey(container) && textAnimations[container].isAnimating) {
                        // Each call divides the interval again. For example, 0.05 becomes 0.005,
                        // and a second call makes it 0.0005.
                        textAnimations[container].timeBetweenCharacters /= SKIP_SPEED_INCREASE;
                    }
                }
            }
        }

        private void animate(TextAnimation animation) {
            // With animateOnPause the real time since the last frame is used, so text keeps
            // appearing when Time.timeScale is zero.
            float deltaTime = animateOnPause ? Time.realtimeSinceStartup - lastFrameTime : Time.deltaTime;
            animation.sinceLastCharacterTime += deltaTime;
            if(animation.sinceLastCharacterTime >= animation.timeBetweenCharacters) {
                if(animation.fullText.Length > 0) {
                    if(sfxManager != null) {
                        sfxManager.playSound(sfxName, gameObject);
                    }
                    // For example, 0.12 seconds elapsed with a 0.05 interval adds 2 characters.
                    // The leftover 0.02 is lost when the timer resets below.
                    int addedChars = Mathf.FloorToInt(animation.sinceLastCharacterTime / animation.timeBetweenCharacters);
                    // Overshooting the end shows the whole text instead of taking a substring past
                    // its length.
                    if(animation.container.text.Length + addedChars > animation.fullText.Length) {
                        animation.container.text = animation.fullText;
                    } else if(addedChars > 0) {
                        animation.container.text = animation.fullText.Substring(0, animation.container.text.Length + addedChars);
                    }
                    animation.sinceLastCharacterTime = 0;
                    if(animation.container.text.Length == animation.fullText.Length) {
                        animation.isAnimating = false;
                    }
                }
            }
        }
        
        
        private bool textChanged(AnimationContainer container) {
            if(textAnimations.ContainsKey(container)) {
                TextAnimation textAnimation = textAnimations[container];
                // Reading fullText here wraps the text if it has not been wrapped yet, so the
                // comparison uses the wrapped text that the reveal ends on.
                return !textAnimation.isAnimating && container.textContainer.text != textAnimation.fullText;
            }
            return false;
        }

        private void startAnimation(AnimationContainer container) {
            container.textContainer.GetComponent<Renderer>().enabled = true;
            // Must run before the text is cleared, because the constructor captures container.text
            // as the full text.
            textAnimations[container] = new TextAnimation(container.textContainer, container.timeBetweenCharacters, container.delay, container.maxWidth, true);
            container.textContainer.text = "";
        }
    }
}
