// Stand-in for the UnityCapture movie-capture plug-in (third-party): a component that would record the
// frames to a movie; nothing is rendered here, so it records nothing.
using UnityEngine;

public class UnityCapture : MonoBehaviour
{
}
