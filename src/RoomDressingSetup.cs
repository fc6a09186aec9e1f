/*
 * Component with no fields or methods; only its presence on an object carries meaning.
 */
using UnityEngine;

public class RoomDressingSetup : MonoBehaviour
{
}
