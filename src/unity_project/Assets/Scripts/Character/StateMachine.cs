/*
 * Runs a parameter-driven state machine on a GameObject and announces each state change by calling
 * the method "On" plus the state name through SendMessage. Start builds name lookups for states
 * and parameters and binds each condition to its parameter object by index. Other scripts change
 * parameters by index or by name, and every change re-evaluates the transitions out of the current
 * state. Update also evaluates them every frame. The first evaluation only enters the first state
 * in the array. A transition fires when all of its conditions hold, and triggers are cleared after
 * every evaluation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
namespace MelteLor {
    [Serializable]
    public class Parameter {
        /// <summary>
        /// Selects which value field is used: booleanValue, integerValue, floatValue, or, for
        /// Trigger, the triggered flag.
        /// </summary>
        public enum ParameterType {
            Boolean,
            Trigger,
            Integer,
            Float
        };

        public string name;
        public ParameterType type;
        public bool booleanValue;
        public int integerValue;
        public float floatValue;
        /// <summary>
        /// Set by setTrigger and cleared after the next evaluation in checkTransitions, whether or
        /// not a transition fired.
        /// </summary>
        public bool triggered;
    }

    [Serializable]
    public class State {
        public string name;
        /// <summary>
        /// Checked in array order, and the first transition whose conditions all hold wins.
        /// </summary>
        public Transition[] transitions;
    }

    [Serializable]
    public class Transition {
        /// <summary>
        /// Name of the target state, looked up in stateByName when the transition fires.
        /// </summary>
        public string name;
        public Condition[] conditions;
    }

    [Serializable]
    public class Condition {
        public enum NumericalComparison {
            Equal, Greater, Lesser, NotEqual
        }
        public enum BooleanComparison {
            Equal, NotEqual
        }
        public string name;
        /// <summary>
        /// Index into StateMachine.parameters, resolved into parameter by Start. The serialized
        /// parameter reference is overwritten there.
        /// </summary>
        public int parameterIndex;
        public Parameter parameter;

        /// <summary>
        /// Only the field that matches the parameter's type is compared. nComparison applies to
        /// Integer and Float, and bComparison applies to Boolean.
        /// </summary>
        public int integerValue;
        public float floatValue;
        public bool booleanValue;

        public NumericalComparison nComparison;
        public BooleanComparison bComparison;
    }

    public class StateMachine : MonoBehaviour {
        public Parameter[] parameters;
        public State[] states;
        /// <summary>
        /// Stays null until the first checkTransitions call, which sets it to states[0].
        /// </summary>
        private State currentState;
        private Hashtable stateByName = new Hashtable();
        private Hashtable parametersByName = new Hashtable();
        // Use this for initialization
        void Start() {
            // Hashtable.Add throws on a duplicate name, so state names and parameter names must be
            // unique. The by-name accessors below return nothing useful until this has run.
            foreach(State state in states) {
                stateByName.Add(state.name, state);
                foreach(Transition transition in state.transitions) {
                    foreach(Condition condition in transition.conditions) {
                        // Conditions share the Parameter objects in the parameters array, so
                        // setters on the machine are seen by every condition at once.
                        condition.parameter = parameters[condition.parameterIndex];
                    }
                }
            }

            foreach(Parameter parameter in parameters) {
                parametersByName.Add(parameter.name, parameter);
            }
        }

        // Update is called once per frame
        void Update() {
            // Re-evaluates every frame, so conditions can pass without any setter being called.
            checkTransitions();
        }

        public void switchState(string stateName) {
            // Unknown names are ignored. The switch skips transition logic and leaves pending
            // triggers untouched.
            if(stateByName.Contains(stateName)) {
                currentState = (State)stateByName[stateName];
                SendMessage("On" + stateName);
            }
        }

        public State getCurrentState() {
            return currentState;
        }

        public float getFloat(int index) {
            return parameters[index].floatValue;
        }

        public int getInteger(int index) {
            return parameters[index].integerValue;
        }

        public bool getBoolean(int index) {
            return parameters[index].booleanValue;
        }

        public void setTrigger(int index) {
            parameters[index].triggered = true;
            // Each setter evaluates at once, so one call can move at most one state. A trigger
            // that no transition from the current state uses is still cleared here.
            checkTransitions();
        }

        public void setFloat(int index, float value) {
            parameters[index].floatValue = value;
            checkTransitions();
        }

        public void setInteger(int index, int value) {
            parameters[index].integerValue = value;
            checkTransitions();
        }

        public void setBoolean(int index, bool value) {
            parameters[index].booleanValue = value;
            checkTransitions();
        }

        public void addFloat(int index, float value) {
            parameters[index].floatValue += value;
            checkTransitions();
        }

        public void addInteger(int index, int value) {
            parameters[index].integerValue += value;
            checkTransitions();
        }

        public float getFloat(string name) {
            // Relies on the lookup built in Start. An unknown name makes the cast yield null, and
            // reading the field then throws.
            return (parametersByName[name] as Parameter).floatValue;
        }

        public int getInteger(string name) {
            return (parametersByName[name] as Parameter).integerValue;
        }

        public bool getBoolean(string name) {
            return (parametersByName[name] as Parameter).booleanValue;
        }

        public void setTrigger(string name) {
            (parametersByName[name] as Parameter).triggered = true;
            checkTransitions();
        }

        public void setFloat(string name, float value) {
            (parametersByName[name] as Parameter).floatValue = value;
            checkTransitions();
        }

        public void setInteger(string name, int value) {
            (parametersByName[name] as Parameter).integerValue = value;
            checkTransitions();
        }

        public void setBoolean(string name, bool value) {
            (parametersByName[name] as Parameter).booleanValue = value;
            checkTransitions();
        }

        public void addFloat(string name, float value) {
            (parametersByName[name] as Parameter).floatValue += value;
            checkTransitions();
        }

        public void addInteger(string name, int value) {
            (parametersByName[name] as Parameter).integerValue += value;
            checkTransitions();
        }

        void checkTransitions() {
            // The first evaluation only enters the initial state and returns early. It does not
            // clear triggers, so a trigger set by that call stays pending until the next
            // evaluation.
            if(currentState == null) {
                currentState = states[0];
                SendMessage("On" + currentState.name);
                return;
            }
            foreach(Transition transition in currentState.transitions) {
                bool activateTransition = true;
                foreach(Condition condition in transition.conditions) {
                    if(!metCondition(condition)) {
                        activateTransition = false;
                        break;
                    }
                }
                // The break inside the loop above stops at the first failing condition. A
                // transition with no conditions therefore fires on every evaluation.
                if(activateTransition) {
                    foreach(Condition condition in transition.conditions) {
                        // Consumes the triggers this transition used. clearTriggers then resets
                        // all other triggers as well.
                        if(condition.parameter.type == Parameter.ParameterType.Trigger) {
                            condition.parameter.triggered = false;
                        }
                    }
                    // Hashtable returns null for a missing key, which the check below turns into
                    // an exception.
                    currentState = (State)stateByName[transition.name];
                    if(currentState == null) {
                        throw new KeyNotFoundException(transition.name + " does not exist in States list");
                    }
                    SendMessage("On" + currentState.name);
                    // Only one transition per evaluation, so the new state's transitions wait for
                    // the next evaluation.
                    break;
                }
            }
            clearTriggers();
        }

        void clearTriggers() {
            foreach(Parameter parameter in parameters) {
                if(parameter.type == Parameter.ParameterType.Trigger) {
                    parameter.triggered = false;
                }
            }
        }

        bool metCondition(Condition condition) {
            switch(condition.parameter.type) {
                case Parameter.ParameterType.Boolean:
                if(condition.bComparison == Condition.BooleanComparison.Equal) {
                    return condition.booleanValue == condition.parameter.booleanValue;
                } else {
                    return !(condition.booleanValue == condition.parameter.booleanValue);
                }

                case Parameter.ParameterType.Float:
                return metFloatCondition(condition);

                case Parameter.ParameterType.Integer:
                return metIntCondition(condition);

                // A trigger condition holds only while the flag is set, from the setTrigger call
                // until the end of that same evaluation.
                case Parameter.ParameterType.Trigger:
                if(condition.parameter.triggered) {
                    return true;
                }
                break;
            }
            return false;
        }

        bool metIntCondition(Condition condition) {
            switch(condition.nComparison) {
                case Condition.NumericalComparison.Equal:
                return condition.integerValue == condition.parameter.integerValue;

                case Condition.NumericalComparison.NotEqual:
                return !(condition.integerValue == condition.parameter.integerValue);

                // Lesser means the parameter is below the condition value. For example, condition
                // 5 against parameter 3 gives 5 > 3, which is true.
                case Condition.NumericalComparison.Lesser:
                return condition.integerValue > condition.parameter.integerValue;

                // Greater means the parameter is above the condition value. For example, condition
                // 5 against parameter 8 gives 5 < 8, which is true.
                case Condition.NumericalComparison.Greater:
                return condition.integerValue < condition.parameter.integerValue;
            }
            return false;
        }

        bool metFloatCondition(Condition condition) {
            switch(condition.nComparison) {
                case Condition.NumericalComparison.Equal:
                // Exact float equality, so Equal only holds when the values match bit for bit.
                return condition.floatValue == condition.parameter.floatValue;

                case Condition.NumericalComparison.NotEqual:
                return !(condition.floatValue == condition.parameter.floatValue);

                case Condition.NumericalComparison.Lesser:
                return condition.floatValue > condition.parameter.floatValue;

                case Condition.NumericalComparison.Greater:
                return condition.floatValue < condition.parameter.floatValue;
            }
            return false;
        }
    }
}
