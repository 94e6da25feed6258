/*
 * An empty MonoBehaviour with no fields or methods; adding it to an object adds no behaviour.
 */
using UnityEngine;

public class GameCenterHandler : MonoBehaviour {
}
