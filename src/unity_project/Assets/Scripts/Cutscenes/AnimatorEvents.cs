/*
 * Turns Animator state changes into SendMessage calls on this GameObject. At Start it scans every
 * MonoBehaviour here for methods named On…Animation or On…AnimationEnd, takes the state name
 * between the prefix and suffix, and maps the hash of each layer name plus "." plus that state
 * name back to the state name. Each Update compares every layer's current state hash to the one
 * stored last frame; on a change it sends On<old>AnimationEnd for the state being left and
 * On<new>Animation for the state entered, when those states are in the map.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MelteLor {
    public class AnimatorEvents : MonoBehaviour {

        private Animator animator;
        private List<string> animatorStates = new List<string>();
        /// <summary>
        /// Last seen state hash per layer, indexed by layer number.
        /// </summary>
        private List<int> currentStateByLayer = new List<int>();
        /// <summary>
        /// Hash of "Layer.State" to the bare state name, so a state is matched in every layer.
        /// </summary>
        private Dictionary<int, string> statesNames = new Dictionary<int, string>();

		// Use this for initialization
		void Start () {
            animator = GetComponent<Animator>();
            foreach(MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>()) {
                MethodInfo[] methodInfos = script.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                foreach(MethodInfo methodInfo in methodInfos) {
                    if(methodInfo.Name.EndsWith("AnimationEnd") && methodInfo.Name.StartsWith("On")) {
                        // "OnJumpAnimationEnd" yields "Jump": skip the two letters of "On" and
                        // stop where the suffix starts.
                        animatorStates.Add(methodInfo.Name.Substring(2, methodInfo.Name.LastIndexOf("AnimationEnd") - 2));
                    }
                    if(methodInfo.Name.EndsWith("Animation") && methodInfo.Name.StartsWith("On")) {
                        // A name ending in "AnimationEnd" does not end in "Animation", so each
                        // method feeds only one of these two branches.
                        animatorStates.Add(methodInfo.Name.Substring(2, methodInfo.Name.LastIndexOf("Animation") - 2));
                    }
                }
            }
            for(int i = 0; i < animator.layerCount; i++) {
                foreach(string stateName in animatorStates) {
                    statesNames[Animator.StringToHash(animator.GetLayerName(i) + "." + stateName)] = stateName;
                }
                // Seeds each layer with its current state so Update does not report the starting
                // state as a change.
                currentStateByLayer.Add(animator.GetCurrentAnimatorStateInfo(i).nameHash);
            }
            
        }
        
        // Update is called once per frame
        void Update () {
            for(int i = 0; i < animator.layerCount; i++) {
                int currentState = animator.GetCurrentAnimatorStateInfo(i).nameHash;
                if(currentStateByLayer[i] != currentState) {
                    if(statesNames.ContainsKey(currentStateByLayer[i])) {
                        // The end message for the state being left is sent before the start
                        // message for the new one.
                        SendMessage("On" + statesNames[currentStateByLayer[i]] + "AnimationEnd", SendMessageOptions.DontRequireReceiver);
                    }
                    if(statesNames.ContainsKey(currentState)) {
                        SendMessage("On" + statesNames[currentState] + "Animation", SendMessageOptions.DontRequireReceiver);
                    }
                    // Updated even when neither state is mapped, so each change is reported once.
                    currentStateByLayer[i] = currentState;
                }
            }
        }
    }
}
