/*
 * Forwards this object's trigger enter, exit and stay events to its parent GameObject through
 * SendMessage, so a parent must exist to receive them.
 */
using UnityEngine;

public class Trigger : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter(Collider other) 
    { 
        this.gameObject.transform.parent.gameObject.SendMessage("OnChildTriggerEnter", other);
    }
    void OnTriggerExit(Collider other) 
    {
        this.gameObject.transform.parent.gameObject.SendMessage("OnChildTriggerExit", other);
    }
    void OnTriggerStay(Collider other) 
    {
        this.gameObject.transform.parent.gameObject.SendMessage("OnChildTriggerStay", other);
    }
}
