/*
 * Makes this object trail a target each frame, removing itself once the target is gone.
 */
using UnityEngine;

[System.Serializable]
public class shadowfollower : MonoBehaviour
{
	public GameObject followobj;
	public GameObject shadowhight;
	
	// Use this for initialization
	public virtual void Start ()
	{
		shadowhight = GameObject.Find("shadowhight");
		
	}

	public virtual void Update ()
	{
		// A destroyed target tests as null in Unity; otherwise copy its position, 0.21 units
		// lower.
		if (followobj!=null)
		this.transform.position=new Vector3(followobj.transform.position.x, followobj.transform.position.y-0.21f, followobj.transform.position.z);
		else
		Destroy(this.gameObject);
	}
}
