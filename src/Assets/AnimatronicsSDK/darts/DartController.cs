/*
 * Moves a projectile each frame in one of four directions at _shootSpeed units per second, and
 * calls Recycle once its renderer is no longer visible from the main camera. A collision, or
 * reaching the computed target, disables the box collider and sets the Explode animator trigger.
 * Explode then calls Recycle on the object.
 */
using UnityEngine;

public class DartController : MonoBehaviour
{
    /// <summary>
    /// The values are like bit flags, but the switch in Update only matches a single direction.
    /// </summary>
    public enum Direction { Up = 1, Right = 2, Down = 4, Left = 8 };
    private Animator animator;

    public float _shootSpeed;
    public Direction _direction;
    /// <summary>
    /// Set by a collision so that Update stops moving the dart while its explosion plays.
    /// </summary>
    private bool explode;
    //LayerMask for projectiles
    public LayerMask filter;

	// Use this for initialization
	void OnEnable ()
	{
        // OnEnable runs each time the object is enabled, so a reused dart starts moving again with
        // its collider on.
        explode = false;
        GetComponent<BoxCollider2D>().enabled = true;
        animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update()
	{
	    BoxCollider2D col = GetComponent<BoxCollider2D>();
		// This point sits 0.15 below the collider centre, the same spot as the red gizmo drawn in
		// OnDrawGizmos.
		Vector2 raycastPos = new Vector2(col.bounds.center.x, col.bounds.center.y - 0.15f);

		if (!GetComponent<Renderer>().IsVisibleFrom(Camera.main))
        {
            gameObject.Recycle();
        }
        else
        {
            // Distance covered this frame: with speed 10 and deltaTime 0.02, the dart moves 0.2
            // units.
            float cadence = _shootSpeed * Time.deltaTime;
            Vector2 target = Vector2.zero;
            switch (_direction)
            {
                case Direction.Up:
                    // The target is recomputed 20 units ahead of the current position every frame,
                    // so MoveTowards keeps moving the dart the same way.
                    target = new Vector2(transform.position.x, transform.position.y + 20f);
                    break;
                case Direction.Right:
                    target = new Vector2(transform.position.x + 20f, transform.position.y);
                    break;
                case Direction.Down:
                    target = new Vector2(transform.position.x, transform.position.y - 20f);
                    break;
                case Direction.Left:
                    target = new Vector2(transform.position.x - 20f, transform.position.y);
                    break;
                default:
                    // For a value outside the four directions, the target is the current position,
                    // so the else branch below plays the explosion.
                    target = new Vector2(transform.position.x, transform.position.y);
                    break;
            }
            if ((Vector2)transform.position != target)
            {
                if (!explode)
                {
                    transform.position = Vector2.MoveTowards(transform.position, target, cadence);
                }
            }
            else
            {
                Debug.Log("End of dart");
                PlayExplodeAnimation();
            }
        }
	}

    void OnCollisionEnter2D(Collision2D coll)
    {
        // The flag is set before the animation starts, so Update no longer moves the dart on the
        // following frames.
        explode = true;
		PlayExplodeAnimation();
    }

    void Explode()
    {
		gameObject.Recycle();
    }

    private void PlayExplodeAnimation()
    {
        // Disabling the collider stops further collisions from triggering the explosion again.
        GetComponent<BoxCollider2D>().enabled = false;
        animator.SetTrigger("Explode");
    }

	void OnDrawGizmos(){
		// Draw a green sphere at the transform's position
		Gizmos.color = Color.green;
		BoxCollider2D col = GetComponent<BoxCollider2D>();

		if (col != null) {
			Gizmos.DrawWireSphere (transform.position, 0.1f);

			// Draw a red sphere below the collider's center
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere (new Vector2(col.bounds.center.x, col.bounds.center.y - 0.15f), 0.1f);
		}


	}
}
