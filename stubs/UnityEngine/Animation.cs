// Stand-in for Unity's animation: Animator (keeps the state played and its parameters), Animation, AnimationClip, RuntimeAnimatorController. Nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<int, string> statePlayed = new Dictionary<int, string>();
        internal bool playing = true;

        // Stand-in only: the state last played on the layer (its name, or "#hash" when played by hash).
        public string LastState(int layer = 0) => statePlayed.TryGetValue(layer, out var s) ? s : null;

        /// <summary>
        /// Uses the .NET string hash, not Unity's, so IDs stored from Unity won't match, and .NET
        /// can give different values from one run to the next.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { statePlayed[layer < 0 ? 0 : layer] = stateName; playing = true; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play("#" + stateNameHash, layer, normalizedTime);
        public void StopPlayback() => playing = false;
        public void Rebind() { parameters.Clear(); statePlayed.Clear(); }

        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => parameters[id] = true;
        /// <summary>
        /// Setting a name the controller lacks just stores it here, whereas Unity warns that the
        /// parameter does not exist and ignores the call.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => parameters.TryGetValue(id, out var v) && v is int i ? i : 0;

        public void SetLayerWeight(int layer, float weight) => layerWeights[layer] = weight;
        public float GetLayerWeight(int layer) => layerWeights.TryGetValue(layer, out var w) ? w : layer == 0 ? 1f : 0f;

        // The clip of the state last played on the layer (matched by name), else the controller's first clip.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
        {
            var clips = runtimeAnimatorController == null ? new AnimationClip[0] : runtimeAnimatorController.animationClips;
            statePlayed.TryGetValue(layer, out var state);
            foreach (var c in clips) if (c != null && c.name == state) return new[] { new AnimatorClipInfo { clip = c } };
            return clips.Length > 0 ? new[] { new AnimatorClipInfo { clip = clips[0] } } : new AnimatorClipInfo[0];
        }

        /// <summary>
        /// These IK and look-at setters do nothing here.
        /// </summary>
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikPositions[goal] = goalPosition;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => ikPositions.TryGetValue(goal, out var p) ? p : Vector3.zero;
        readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
    }
}
