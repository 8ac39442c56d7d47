/*
 * Plays scripted cutscenes: each Cutscene is a list of Actions that call a method on a target
 * GameObject, either with typed Arguments by reflection or with SendMessage when there are none.
 * startCutscene looks a cutscene up by name, broadcasts OnCutsceneStart, sorts its actions by
 * delay and groups them by trigger string; actions with an empty trigger are activated at once,
 * the rest when activateTrigger passes their trigger. Each frame the manager updates the current
 * cutscene, whose active actions count down their delay and fire in queue order within their
 * trigger group. Once every action has fired the cutscene is marked done, cleared on the following
 * Update, and OnCutsceneOver is broadcast.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MelteLor {
    [Serializable]
    public class Argument {
        public enum ArgumentType {
            Integer,
            Float,
            String,
            Vector2,
            Vector3,
            GameObject,
            Component,
            Boolean
        }

        public ArgumentType type;

        public bool booleanValue;
        public int integerValue;
        public float floatValue;
        public string stringValue;
        public Vector2 vector2Value;
        public Vector3 vector3Value;
        public GameObject gameObject;
        public Component componentValue;

        /// <summary>
        /// Returns only the field that matches type, boxed; value types come back boxed and an
        /// unmatched type gives null.
        /// </summary>
        public object getValue() {
            switch(type) {
                case Argument.ArgumentType.Boolean:
                return booleanValue;

                case Argument.ArgumentType.Integer:
                return integerValue;

                case Argument.ArgumentType.Float:
                return floatValue;

                case Argument.ArgumentType.String:
                return stringValue;

                case Argument.ArgumentType.Vector2:
                return vector2Value;

                case Argument.ArgumentType.Vector3:
                return vector3Value;

                case Argument.ArgumentType.GameObject:
                return gameObject;

                case Argument.ArgumentType.Component:
                return componentValue;
            }
            return null;
        }
    }

    public class CutsceneManager : MonoBehaviour {
        public const string CUTSCENE_START_BROADCAST = "OnCutsceneStart";
        public const string CUTSCENE_OVER_BROADCAST = "OnCutsceneOver";

        [Serializable]
        public class Cutscene {
            public string name;
            public List<Action> actions;
            public bool unskippable;

            private bool _done;

            public bool done {
                get { return _done; }
            }

            public void start() {
                _done = false;
                // Sorting first means each trigger's queue below is in ascending delay order.
                actions.Sort((Action a, Action b) => {
                    return a.delay.CompareTo(b.delay);
                });
                // Actions sharing a trigger share one queue, and only its head may fire, so a
                // group fires in delay order.
                Dictionary<string, Queue<Action>> actionGroups = new Dictionary<string, Queue<Action>>();
                for(int i = 0; i < actions.Count; i++) {
                    Action action = actions[i];
                    // Clears the activated and acted flags left by a previous run of this
                    // cutscene.
                    action.reset();
                    string trigger = action.trigger;
                    if(!actionGroups.ContainsKey(trigger)) {
                        actionGroups.Add(trigger, new Queue<Action>());
                    }
                    actionGroups[trigger].Enqueue(action);
                    action.actionsInSameTrigger = actionGroups[trigger];
                    //actions don't have a trigger, so we can call them at any time, in order
                    if (trigger.Length <= 0) {
                        // act only starts the delay countdown; the method itself is called later
                        // from update.
                        action.act();
                    }
                }
            }

            public void update() {
                int actedOn = 0;
                for(int i = 0; i < actions.Count; i++) {
                    // An action that fires during this loop is counted on the next call, so done
                    // is set one frame after the last action fires.
                    if(actions[i].activated && !actions[i].acted) {
                        actions[i].update();
                    } else if(actions[i].acted) {
                        actedOn++;
                    }
                }
                // An empty action list is done on the first update.
                if(actedOn >= actions.Count) {
                    _done = true;
                }
            }

            public void activateTrigger(string trigger) {
                for(int i = 0; i < actions.Count; i++) {
                    // Already activated actions are skipped, so firing the same trigger twice does
                    // not restart their delays.
                    if(!actions[i].activated && actions[i].trigger == trigger) {
                        actions[i].act();
                    }
                }
            }
        }

        [Serializable]
        public class Action {
            public string name;
            public GameObject actor;
            public string trigger;
            public float delay;
            public string method;
            public List<Argument> arguments;
            [HideInInspector]
            public Queue<Action> actionsInSameTrigger;

            private bool _activated;
            private bool _acted;
            private float wait;

            public bool activated {
                get { return _activated; }
            }
            public bool acted {
                get { return _acted; }
            }

            public void act() {
                _activated = true;
                // The countdown restarts from the configured delay each time the action is
                // activated.
                wait = delay;
            }

            public void reset() {
                _activated = _acted = false;
            }

            public void update() {
                // Example: delays 0.5 and 1.0 on trigger "door"; both count down together, the
                // first fires at about 0.5 s and leaves the queue, and the second, now at its
                // head, fires at about 1.0 s.
                if(!acted && wait <= 0 && actionsInSameTrigger.Peek() == this) {
                    actionsInSameTrigger.Dequeue();
                    callAction();
                } else if(!acted) {
                    // Keeps counting down while waiting for earlier actions in the group, so a
                    // waiting action fires as soon as it reaches the head.
                    wait -= Time.deltaTime;
                }
            }
            
            private void callAction() {
                // Marked acted before any checks, so a null actor or a method not found still
                // counts toward the cutscene finishing.
                _acted = true;
                if(actor == null) {
                    Debug.LogErrorFormat("Null actor in action. Name: {0}. Method: {1}", name, method);
                    return;
                }
                if(arguments != null && arguments.Count > 0) {
                    List<object> argumentsValues = new List<object>();
                    List<Type> argumentsTypes = new List<Type>();
                    foreach(Argument argument in arguments) {
                        argumentsValues.Add(argument.getValue());
                    }
                    foreach(Argument argument in arguments) {
                        // Parameter types are taken from the runtime values, so the target method
                        // must declare exactly these types in this order.
                        argumentsTypes.Add(argument.getValue().GetType());
                    }
                    foreach(MonoBehaviour behaviour in actor.GetComponents<MonoBehaviour>()) {
                        // Checks every MonoBehaviour on the actor and invokes the method on each
                        // one that has a matching overload.
                        MethodInfo methodInfo = behaviour.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, argumentsTypes.ToArray(), null);
                        if(methodInfo != null) {
                            methodInfo.Invoke(behaviour, argumentsValues.ToArray());
                        }
                    }
                } else {
                    actor.SendMessage(method, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        public List<Cutscene> cutscenes;
        private Cutscene currentScene;
        /// <summary>
        /// Filled in Start; Dictionary.Add throws if two cutscenes share a name.
        /// </summary>
        private Dictionary<string, Cutscene> cutscenesMap = new Dictionary<string, Cutscene>();

		// Use this for initialization
		void Start () {
            foreach(Cutscene cutscene in cutscenes) {
                cutscenesMap.Add(cutscene.name, cutscene);
            }
        }
        
        // Update is called once per frame
        void Update () {
            if(currentScene != null && !currentScene.done) {
                currentScene.update();
            } else if(currentScene != null && currentScene.done) {
                currentScene = null;
                BroadcastMessage(CUTSCENE_OVER_BROADCAST, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Becomes true at startCutscene and false in the Update after the cutscene finishes.
        /// </summary>
        public bool playing {
            get { return currentScene != null; }
        }

        public Cutscene currentCutscene {
            get { return currentScene; }
        }

        public void startCutscene(string scene) {
            // An unknown name throws KeyNotFoundException; a cutscene already playing is replaced
            // without an over broadcast.
            currentScene = cutscenesMap[scene];
            // Receivers get the Cutscene as the message argument before start runs.
            BroadcastMessage(CUTSCENE_START_BROADCAST, currentScene, SendMessageOptions.DontRequireReceiver);

            currentScene.start();
        }

        /// <summary>
        /// Ignored when no cutscene is playing.
        /// </summary>
        public void activateTrigger(string trigger) {
            if(currentScene != null) {
                currentScene.activateTrigger(trigger);
            }
        }
    }
}
