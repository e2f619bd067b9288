/*
 * Stores an owning GameObject, set by SetOwner and returned by GetOwner.
 */
using UnityEngine;

public class FootPoint : MonoBehaviour {
    private GameObject m_myOwnerGameObject = null;
	void Start () {
	
	}
	
	void Update () {
	
	}
    public void SetOwner(GameObject Owner)
    {
        m_myOwnerGameObject = Owner;
    }
    public GameObject GetOwner()
    {
        return m_myOwnerGameObject;
    }
}
