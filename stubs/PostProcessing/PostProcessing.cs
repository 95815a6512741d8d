// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): a volume
// holds the profile it is given; no effect is rendered.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : ScriptableObject { }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}
