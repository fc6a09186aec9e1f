/*
 * Public component with an empty body; nothing is defined here.
 */
using UnityEngine;

public class ReinforcementBase : MonoBehaviour
{
}
