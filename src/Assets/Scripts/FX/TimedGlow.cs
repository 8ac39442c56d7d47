/*
 * Swaps renderers' materials for tinted glow materials and restores them over time, all from one
 * lazily created component that is reached through the static instance property. The glow methods
 * save a renderer's current material and a countdown, and Update puts the saved material back once
 * the countdown runs out. The repeatGlow methods register entries that Update uses to fire a new
 * timed glow at a fixed interval while the renderer has none running. The pulsingGlow methods
 * install a material whose alpha Update moves up and down each frame until the matching kill call
 * restores the saved material. All state lives in lists and dictionaries keyed by Renderer.
 */
using System.Collections.Generic;
using UnityEngine;


namespace MelteLor.FX {
    public class TimedGlow : MonoBehaviour {
        /// <summary>
        /// Holds the material a renderer had before its current timed glow, and only the first one,
        /// so overlapping glows still restore the real original.
        /// </summary>
        private Dictionary<Renderer, Material> originalMaterials = new Dictionary<Renderer, Material>();
        private Dictionary<Renderer, float> fxDurations = new Dictionary<Renderer, float>();
        private List<RepeatingGlow> repeatingFX = new List<RepeatingGlow>();
        private List<PulsingGlow> pulsingFX = new List<PulsingGlow>();
        /// <summary>
        /// Holds one material per renderer with a repeating glow, reused by every flash of that
        /// renderer.
        /// </summary>
        private Dictionary<Renderer, Material> fxRepeatingMaterial = new Dictionary<Renderer, Material>();
        /// <summary>
        /// Holds the material a renderer had before pulsing began, which is what killPulsingGlow
        /// restores.
        /// </summary>
        private Dictionary<Renderer, Material> fxPulsingMaterial = new Dictionary<Renderer, Material>();
        /// <summary>
        /// Collects expired renderers so they are removed after the loop, because removing from a
        /// dictionary while enumerating its keys throws InvalidOperationException.
        /// </summary>
        private List<Renderer> finishedFX = new List<Renderer>();
        private static Shader shader; 
        private static TimedGlow _instance;

        private void Update() {
            // TimedGlow fx
            foreach (Renderer obj in originalMaterials.Keys) {
                // A renderer with no countdown is treated as already expired and ends on this
                // frame.
                if (!fxDurations.ContainsKey(obj)) fxDurations[obj] = 0;
                fxDurations[obj] -= Time.deltaTime;
                if (fxDurations[obj] <= 0) {
                    // A destroyed renderer compares equal to null, so it is not touched but its
                    // entries are still removed.
                    if (obj != null) obj.material = originalMaterials[obj];
                    finishedFX.Add(obj);
                }
            }

            foreach (Renderer obj in finishedFX) {
                fxDurations.Remove(obj);
                originalMaterials.Remove(obj);
            }

            finishedFX.Clear();

            // RepeatGlow fx
            foreach (RepeatingGlow fx in repeatingFX)
                if (!fxDurations.ContainsKey(fx.renderer) && fx.renderer != null) {
                    // The interval counts down only while no timed glow is running, so it is
                    // measured from the end of the last flash. For example, with a duration of 0.5
                    // and an interval of 2, the renderer glows for 0.5 s, then stays normal for 2
                    // s, then glows again.
                    fx.elapsedInterval -= Time.deltaTime;
                    if (fx.elapsedInterval <= 0) {
                        fx.elapsedInterval = fx.interval;
                        // This overload passes false for changeColorOnly, but because the renderer
                        // has an entry in fxRepeatingMaterial, glow reuses that material and the
                        // flag has no effect.
                        glow(fx.renderer, fx.color, fx.duration);
                    }
                }

            repeatingFX.RemoveAll(fx => fx.renderer == null);

            // PulseGlow fx
            foreach (PulsingGlow fx in pulsingFX)
                if (!fxDurations.ContainsKey(fx.renderer) && fx.renderer != null) {
                    // The direction of the alpha change flips every duration seconds. The pulse is
                    // paused while a timed glow runs on the same renderer.
                    fx.timeElapsed += Time.deltaTime;
                    if (fx.timeElapsed >= fx.duration) {
                        fx.timeElapsed = 0;
                        fx.step *= -1;
                    }

                    Color normalColor = fx.renderer.material.color;
                    fx.renderer.material.color =
                        new Color(normalColor.r, normalColor.g, normalColor.b, normalColor.a + fx.step * Time.deltaTime);
                }
        }

        public static void loadShader() {
            shader = Shader.Find("Custom/ShiningSprite");
            Shader.WarmupAllShaders();
        }

        /// <summary>
        /// Loads the shader before creating the container, so that materials built afterwards by
        /// the glow methods use the custom glow shader.
        /// </summary>
        public static TimedGlow instance {
            get {
                if (_instance == null) {
                    loadShader();
                    _instance = new GameObject("TimedGlowContainer").AddComponent<TimedGlow>();
                }
                return _instance;
            }
        }

        public void killRepeatGlow(List<Renderer> objs) {
            foreach (Renderer obj in objs) killRepeatGlow(obj);
        }

        public void killRepeatGlow(Renderer obj) {
            // A flash already showing is not cut short and still ends through the countdown in
            // Update.
            repeatingFX.RemoveAll(fx => fx.renderer == obj);
            fxRepeatingMaterial.Remove(obj);
        }

        public void killPulsingGlow(List<Renderer> objs) {
            foreach (Renderer obj in objs) killPulsingGlow(obj);
        }

        public void killPulsingGlow(Renderer obj) {
            // The renderer must have been passed to pulsingGlow first, or the dictionary indexer
            // throws KeyNotFoundException.
            obj.material = fxPulsingMaterial[obj];
            fxPulsingMaterial.Remove(obj);
            pulsingFX.RemoveAll(fx => fx.renderer == obj);
        }

        public void repeatGlow(
            List<Renderer> objs,
            Color color,
            float duration,
            float interval
        ) {
            foreach (Renderer obj in objs) repeatGlow(obj, color, duration, interval);
        }

        public void repeatGlow(
            Renderer obj,
            Color color,
            float duration,
            float interval
        ) {
            repeatGlow(obj, color, duration, interval, false);
        }

        public void repeatGlow(
            List<Renderer> objs,
            Color color,
            float duration,
            float interval,
            bool changeColorOnly
        ) {
            foreach (Renderer obj in objs) repeatGlow(obj, color, duration, interval, changeColorOnly);
        }

        public void repeatGlow(
            Renderer obj,
            Color color,
            float duration,
            float interval,
            bool changeColorOnly
        ) {
            RepeatingGlow repeatingGlow = new RepeatingGlow();
            repeatingGlow.interval = interval;
            // The countdown starts full because the first flash is fired right away at the end of
            // this method.
            repeatingGlow.elapsedInterval = interval;
            repeatingGlow.renderer = obj;
            repeatingGlow.duration = duration;
            repeatingGlow.color = color;

            // With changeColorOnly the renderer keeps its current shader and only the color
            // changes. Otherwise the shared glow shader is used.
            Material mat = changeColorOnly ? new Material(obj.material.shader) : new Material(shader);
            mat.color = color;

            repeatingFX.Add(repeatingGlow);
            fxRepeatingMaterial[obj] = mat;

            glow(obj, color, duration, changeColorOnly);
        }

        public void glow(Renderer obj, Color color, float duration, bool changeColorOnly) {
            if (!originalMaterials.ContainsKey(obj)) originalMaterials[obj] = obj.material;

            // A glow started while another is running does not reset or extend the countdown.
            if (!fxDurations.ContainsKey(obj)) fxDurations[obj] = duration;

            Material mat;
            // A renderer with a repeating glow always gets its saved material, and the color and
            // changeColorOnly arguments are ignored.
            if (!fxRepeatingMaterial.ContainsKey(obj)) {
                mat = changeColorOnly ? new Material(obj.material.shader) : new Material(shader);
                mat.color = color;
            } else
                mat = fxRepeatingMaterial[obj];

            obj.material = mat;
        }

        public void glow(Renderer obj, Color color, float duration) {
            glow(obj, color, duration, false);
        }

        public void glow(
            List<Renderer> objs,
            Color color,
            float duration
        ) {
            foreach (Renderer obj in objs) glow(obj, color, duration, false);
        }

        public void glow(
            List<Renderer> objs,
            Color color,
            float duration,
            bool changeColorOnly
        ) {
            foreach (Renderer obj in objs) glow(obj, color, duration, changeColorOnly);
        }


        public void pulsingGlow(
            Renderer obj,
            Color color,
            float maxAlpha,
            float minAlpha,
            bool startAscending,
            float duration,
            bool changeColorOnly
        ) {
            PulsingGlow pulsingGlow = new PulsingGlow();
            pulsingGlow.renderer = obj;
            pulsingGlow.duration = duration;
            pulsingGlow.maxAlpha = maxAlpha;
            pulsingGlow.minAlpha = minAlpha;
            // Step is the alpha change per second over one half-cycle. For example, maxAlpha 1,
            // minAlpha 0.2 and duration 2 give 0.4 per second, which covers 0.8 of alpha before
            // the direction flips.
            pulsingGlow.step = (startAscending ? 1 : -1) * (maxAlpha - minAlpha) / duration;

            if (!fxPulsingMaterial.ContainsKey(obj)) fxPulsingMaterial[obj] = obj.material;

            // Starting a new pulse replaces any pulse already running on this renderer.
            pulsingFX.RemoveAll(fx => fx.renderer == obj);
            pulsingFX.Add(pulsingGlow);

            // Alpha starts at the end that the first half-cycle moves away from.
            color.a = startAscending ? minAlpha : maxAlpha;

            Material mat = changeColorOnly ? new Material(obj.material.shader) : new Material(shader);
            mat.color = color;
            obj.material = mat;
        }

        public void pulsingGlow(
            List<Renderer> objs,
            Color color,
            float maxAlpha,
            float minAlpha,
            bool startAscending,
            float duration,
            bool changeColorOnly
        ) {
            foreach (Renderer obj in objs)
                pulsingGlow(obj, color, maxAlpha, minAlpha, startAscending, duration, changeColorOnly);
        }

        /// <summary>
        /// Holds the per-renderer pulse state that Update advances each frame.
        /// </summary>
        private class PulsingGlow {
            public Renderer renderer;
            public float duration;
            public float maxAlpha;
            public float minAlpha;
            public float step;
            public float timeElapsed;
        }

        /// <summary>
        /// Holds the per-renderer repeat settings, with elapsedInterval as the live countdown to
        /// the next flash.
        /// </summary>
        private class RepeatingGlow {
            public Renderer renderer;
            public float duration;
            public float interval;
            public float elapsedInterval;
            public Color color;
        }
    }
}
