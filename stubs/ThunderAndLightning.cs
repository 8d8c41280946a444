// Stand-in for the ThunderAndLightning lightning renderer effect: it holds its two tint colours.
namespace DigitalRuby.ThunderAndLightning
{
    public class LightningBoltPathScript : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Color LightningTintColor, GlowTintColor;
    }
}
