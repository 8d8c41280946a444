// Stand-in for the Kino bloom image effect on the camera: a behaviour that can be enabled and disabled.
namespace Kino
{
    public class Bloom : UnityEngine.MonoBehaviour { }
}
