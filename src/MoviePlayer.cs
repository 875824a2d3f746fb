/*
 * An empty Unity component class that declares no fields or methods.
 */
using UnityEngine;

public class MoviePlayer : MonoBehaviour {
}
