using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]

public class ActiveRange : MonoBehaviour {

	private Transform targetTransform;
	private Transform thisT;

	// Use this for initialization
	void Awake () {
		thisT = transform;
		// Turns off this layer's collisions with every layer and then turns them back on for Tower
		// alone, so the range sphere only fires for towers. The setting applies to the whole
		// layer, not only to this object.
		for (int i=0; i<32; i++)
		{
			Physics.IgnoreLayerCollision(gameObject.layer, i, true);
		}
		Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Tower"), false);
	}

	public void Initialize(Transform targetT, float range)
	{
		targetTransform = targetT;
		GetComponent<SphereCollider>().radius = range;
	}
	
	// Update is called once per frame
	void Update () {
		if (targetTransform != null)
		{
			// Follows the target every frame so the range stays centred on it.
			thisT.position = targetTransform.position;
		}
	}

	/// <summary>
	/// This method push the event that put the tower gameobject to active
	/// when the tower gameObject enters the range
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerEnter(Collider other)
	{
		Tower activeUnit = other.GetComponent<Tower>();
		if (activeUnit != null)
		{
			// Each tower's update joins the GameManager delegate while the tower is inside the
			// range, so it runs only when near the target.
			GameManager.instance.activeUnits += activeUnit.ActiveUnit;
		}
	}

	/// <summary>
	/// This method removes the event that put the tower gameobject to active
	/// when the tower gameObject exits the range
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerExit(Collider other)
	{
		Tower activeUnit = other.GetComponent<Tower>();
		if (activeUnit != null)
		{
			GameManager.instance.activeUnits -= activeUnit.ActiveUnit;
		}
	}
}
