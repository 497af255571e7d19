using UnityEngine;

//touch controls of the island scene, only used on Android
public class AndroidControls : MonoBehaviour
{
}
