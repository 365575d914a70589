// Plain stand-in for the physics plug-in (AGXUnity): the range controller of a joint; it only stores the range.
using UnityEngine;

namespace AGXUnity
{
    public class RangeController : MonoBehaviour
    {
        public RangeReal Range { get; set; }
    }
}
