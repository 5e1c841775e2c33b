// Stand-in for 2D Toolkit's tk2dCamera (not 2D Toolkit's code): the game only keeps a reference to one.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
}
