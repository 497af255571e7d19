// Stand-in for CommandTerminal: the in-game developer console, a component that does nothing.
using UnityEngine;

namespace CommandTerminal
{
	public class Terminal : MonoBehaviour
	{
	}
}
