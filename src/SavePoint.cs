/*
 * Marks a save spot: puts the object on the configured trigger layer, makes its box collider a
 * trigger and reports its 2D position.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class SavePoint : MonoBehaviour {

    private BoxCollider2D _collider;

    /// <summary>
    /// Drops the z coordinate of the world position.
    /// </summary>
    public Vector2 SavePointPosition { get { return transform.position; } }

	// Use this for initialization
	void Awake () {
        gameObject.layer = Singleton<ManagerRoot>.Instance.GlobalCfg.TriggerLayerId;

        _collider = GetComponent<BoxCollider2D>();
        _collider.isTrigger = true;
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
    }
}
