/*
 * A component with no members; attaching it adds no behaviour.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class RootMenuLoadAsset : MonoBehaviour
{
}
