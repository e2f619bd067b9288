/*
 * Coin pickup that lasts ten seconds and is collected by a tap. In Stay it counts down its life
 * and destroys itself at expiry, and on a press it raycasts against the Bg_Layer layer and
 * switches to Over if the hit point lies inside its own collider bounds. Over plays an optional
 * effect, adds m_coinNum gold and destroys the object. Init resets the amount, the life and the
 * state.
 */
using UnityEngine;

public class CoinDropAi : MonoBehaviour{
    public enum State
    {
        Stay,
        Over,
    }
    public GameObject m_shrinkEffectPrefab = null;
	int m_coinNum = 0;
	
    float m_lifeTime = 10f;

    State m_state = State.Stay;
	/// <summary>
	/// Use this for initialization
	/// </summary>
	private void Start()
	{
	}
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
        switch (m_state)
        {
            case State.Stay:
                processStop();
                break;
            case State.Over:
                processOver();
                break;
        }	
	}
	
	public void Init(int coinNum)
	{
        m_coinNum = coinNum;
        m_lifeTime = 10f;
        m_state = State.Stay;
	}
	void processStop()
	{
        m_lifeTime -= Time.deltaTime;
        if (m_lifeTime < 0)
        {
            Destroy(gameObject);
            return;
        }
        if (GameInput.OnPressed(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(GameInput.GetMousePoint(0));
            RaycastHit hit;
            // The ray hits the background layer, not the coin, so the tap counts when the
            // background hit point falls inside the coin's bounds.
            if (Physics.Raycast(ray, out hit ,1000, 1 << LayerMask.NameToLayer(Global.Bg_Layer)))
            {
                if (gameObject.collider)
                {
                    if (gameObject.collider.bounds.Contains(hit.point))
                    {
                        m_state = State.Over;
                    }
                }
            }
        }
	}
	
	void processOver()
	{
        if (m_shrinkEffectPrefab != null)
        {
            Instantiate(m_shrinkEffectPrefab, transform.position, Quaternion.identity);
        }
		
        LevelInfo.AddGainGlod(m_coinNum); //增加金币
        
        Destroy(gameObject);
	}
	
}
