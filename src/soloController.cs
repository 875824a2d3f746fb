/*
 * Holds the parts parameters, root menu and star objects, and gives a fixed image offset for each
 * parts shape.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class soloController : MonoBehaviour {

	public SO_PartsBaseParam so_partsParam;
	public GameObject rootMenu;
	public List<GameObject> m_starList = new List<GameObject>();
	protected bool isInit;
	private Vector3 vs = Vector3.zero;

	/// <summary>
	/// Shapes 1 to 4 all give (-47, -45, 0), and any other ID gives zero. The same vs field is
	/// filled in and returned on every call.
	/// </summary>
	public Vector3 getPartsImageOffset(int shapeID){
		float _offsetX = 0f;
		float _offsetY = 0f;
		if (shapeID == 1) {
			_offsetX = -47f;
			_offsetY = -45f;
		}
		if( shapeID == 2 ){
			_offsetX = -47f;
			_offsetY = -45f;
		}
		if( shapeID == 3 ){
			_offsetX = -47f;
			_offsetY = -45f;
		}
		if( shapeID == 4 ){
			_offsetX = -47f;
			_offsetY = -45f;
		}
		vs.x = _offsetX;
		vs.y = _offsetY;
		vs.z = 0f;
		return vs;
	}
}
