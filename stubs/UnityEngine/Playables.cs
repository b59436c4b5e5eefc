// Stand-in for Unity's UnityEngine.Playables: PlayableDirector (a timeline's length, from the prefab).
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public double duration;
    }
}
