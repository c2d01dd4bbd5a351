// Stand-in for Unity's head-look sample script HeadLookController: keeps the point the head looks at; poses no bones.
using UnityEngine;

/// <summary>
/// This stub stores target only; unlike the sample script, it turns no head bones.
/// </summary>
public class HeadLookController : MonoBehaviour
{
	public Vector3 target;
}
