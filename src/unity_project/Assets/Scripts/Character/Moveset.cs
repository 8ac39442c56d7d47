/*
 * Runs a changing set of named "moves" every frame, each move being a list of parameterless public
 * methods on one script that are found by reflection at Start. Callers pick moves through
 * activateMove or clear them with clearMoveset; those requests are buffered and only applied at
 * the start of the next Update, after which every active move's methods are invoked once per frame
 * until a clear removes them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MelteLor {
    public class Moveset : MonoBehaviour {
        [Serializable]
        public class Move {
            public string name;
            public string[] methodsNames;
            /// <summary>
            /// Filled in Start from methodsNames, in the same order.
            /// </summary>
            public List<MethodInfo> methods;
        }

        public MonoBehaviour behaviourScript;
        public Move[] moves;

        private Dictionary<string, Move> moveset = new Dictionary<string, Move>();
        /// <summary>
        /// Moves stay here across frames until a clear; being a set, activating an active move
        /// again has no effect.
        /// </summary>
        private HashSet<Move> activeMoveset = new HashSet<Move>();
        /// <summary>
        /// Holds requests made since the last Update.
        /// </summary>
        private List<Move> bufferedMoveset = new List<Move>();

        private bool clearingMoveset;

        public void Start() {
            foreach(Move move in moves) {
                move.methods = new List<MethodInfo>();
                // Dictionary.Add throws if two moves share a name.
                moveset.Add(move.name, move);
                foreach(string methodName in move.methodsNames) {
                    move.methods.Add(behaviourScript.GetType().GetMethod(methodName));
                }
            }
        }

        public void Update() {
            // The clear is applied before the buffer is merged, so moves requested after
            // clearMoveset survive it.
            if(clearingMoveset) {
                activeMoveset.Clear();
            }
            clearingMoveset = false;

            activeMoveset.UnionWith(bufferedMoveset);
            bufferedMoveset.Clear();

            foreach(Move move in activeMoveset) {
                foreach(MethodInfo method in move.methods) {
                    method.Invoke(behaviourScript, null);
                }
            }
        }

        public void clearMoveset() {
            clearingMoveset = true;
            // Also drops moves requested earlier in the same frame, so clearAndActivateMove leaves
            // exactly one move active after the next Update.
            bufferedMoveset.Clear();
        }

        public void activateMove(string moveName) {
            // An unknown name throws KeyNotFoundException.
            bufferedMoveset.Add(moveset[moveName]);
        }

        public void activateMove(int moveIndex) {
            bufferedMoveset.Add(moves[moveIndex]);
        }

        public void clearAndActivateMove(int moveIndex) {
            clearMoveset();
            activateMove(moveIndex);
        }
    }
}
