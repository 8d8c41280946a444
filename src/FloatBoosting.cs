using UnityEngine;

public class FloatBoosting : MonoBehaviour
{
}
