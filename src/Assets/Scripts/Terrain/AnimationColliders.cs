/*
 * Runs on directional trigger children of the player and turns their contacts into animator
 * parameters on the parent. While a contact with anything not tagged Coin, Spikes, Waterfall or
 * Prop lasts, the parent gets a Hit trigger plus x and y direction values. The Down child also
 * schedules a bounce and counts quick successive bounces toward an achievement. Entering such a
 * contact reports the child's position to PlayerController.WallHit. Leaving any contact clears the
 * direction values 0.15 seconds later, and a Waterfall contact sets Splash until then.
 */
using UnityEngine;
using System.Collections;

public class AnimationColliders : MonoBehaviour {

    private Animator parentAnimator;
    private PlayerController player;
    /// <summary>
    /// Pending bounce coroutine. It is non-null while a bounce is scheduled, so repeated Down
    /// contacts do not stack bounces.
    /// </summary>
    private IEnumerator ForceAction = null;
    /// <summary>
    /// Number of bounces in the current chain, read together with LastJump, the level time of the
    /// most recent bounce.
    /// </summary>
    private int Jumps = 0;
    private float LastJump = 0;

    // Use this for initialization
    void Start () {
        parentAnimator = transform.parent.GetComponent<Animator>();
        player = transform.parent.GetComponent<PlayerController>();
    }

    private IEnumerator ForceWithDelay(Vector2 Velocity, float delay)
    {
        yield return new WaitForSeconds(delay);

        // Vertical velocity is zeroed before the force is added, so each bounce gets the same push
        // whatever the fall speed.
        player.GetComponent<Rigidbody2D>().velocity = new Vector3(player.GetComponent<Rigidbody2D>().velocity.x, 0, 0);
        player.GetComponent<Rigidbody2D>().AddForce(Velocity);

        // Bounces more than 0.8 s apart start a new chain at 1, and closer ones extend it.
        // Example: bounces at 1.0, 1.6, 2.2, 2.9 and 3.5 s give counts 1 to 5, and the fifth
        // triggers the ZZZ achievement check.
        if(Time.timeSinceLevelLoad - LastJump > 0.8f)
        {
            Jumps = 1;

            Debug.Log("LastJump: " + LastJump + "ActualTime: " + Time.timeSinceLevelLoad);
            LastJump = Time.timeSinceLevelLoad;
        }
        else
        {
            Jumps++;

            Debug.Log("LastJump: " + LastJump + "ActualTime: " + Time.timeSinceLevelLoad);
            LastJump = Time.timeSinceLevelLoad;

            if(Jumps > 4)
            {
                AchievementHandler.instance.CheckAchiev(eAchievements.ZZZ);
            }
        }

        Debug.Log("Jumps: "+ Jumps);
        // Cleared last so the next Down contact can schedule another bounce.
        ForceAction = null;
    }

    void OnTriggerStay2D(Collider2D other)
    {   
        // This runs every physics step while the contact lasts, so the direction values are set
        // again even after WaitToClear has reset them.
        if( !other.CompareTag("Coin") && 
            !other.CompareTag("Spikes") && 
            !other.CompareTag("Waterfall") &&
            !other.CompareTag("Prop") )
        {
            parentAnimator.SetTrigger("Hit");

            // The child's own GameObject name picks the direction. x and y are each -1, 0 or 1;
            // for example, TopLeft gives (-1, 1).
            if (name == "Right") {

                parentAnimator.SetFloat ("x", 1);
                parentAnimator.SetFloat ("y", 0);

            } else if (name == "Left") {

                parentAnimator.SetFloat ("x", -1);
                parentAnimator.SetFloat ("y", 0);

            } else if (name == "Up") {

                parentAnimator.SetFloat ("x", 0);
                parentAnimator.SetFloat ("y", 1);

            } else if (name == "Down") {

                parentAnimator.SetFloat ("x", 0);
                parentAnimator.SetFloat ("y", -1);

                if(ForceAction == null)
                {
                     // The upward force of 150 is applied 0.15 s after the contact.
                     ForceAction = ForceWithDelay(new Vector2(0, 150), 0.15f);
                     StartCoroutine(ForceAction);
                }

            } else if (name == "TopRight") {

                parentAnimator.SetFloat ("x", 1);
                parentAnimator.SetFloat ("y", 1);

            } else if (name == "TopLeft") {

                parentAnimator.SetFloat ("x", -1);
                parentAnimator.SetFloat ("y", 1);

            } else if (name == "BottomLeft") {

                parentAnimator.SetFloat ("x", -1);
                parentAnimator.SetFloat ("y", -1);

            } else if (name == "BottomRight") {

                parentAnimator.SetFloat ("x", 1);
                parentAnimator.SetFloat ("y", -1);

            } else {

                // Any other child name resets the parameters instead.
                ClearAnimations();
            }
        }
        else if (other.CompareTag("Waterfall"))
        {
            // Splash stays set until ClearAnimations runs after the contact ends.
            parentAnimator.SetBool("Splash", true);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if( !other.CompareTag("Coin") && 
           !other.CompareTag("Spikes") && 
           !other.CompareTag("Waterfall") &&
           !other.CompareTag("Prop") )
        {
            player.WallHit(transform.position);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Runs for any tag, including Coin and Waterfall, so leaving a coin also clears the
        // direction values 0.15 s later.
        StartCoroutine(WaitToClear(0.15f));
    }

    void OnDrawGizmos()
    {
        BoxCollider2D b = GetComponent<BoxCollider2D>();
        CircleCollider2D c = GetComponent<CircleCollider2D>();

        Gizmos.color = Color.magenta;

        if (b != null)
        {
            Gizmos.DrawWireCube(b.bounds.center, b.bounds.size);
        }
        if (c != null)
        {
            // The sphere radius is scaled by the largest axis of the local scale; for example,
            // radius 0.5 with scale (2, 3, 1) draws a radius of 1.5.
            Gizmos.DrawWireSphere(c.bounds.center, c.radius * Mathf.Max(gameObject.transform.localScale.x, Mathf.Max(gameObject.transform.localScale.y, gameObject.transform.localScale.z)));
        }
    }

    private void ClearAnimations()
    {
        parentAnimator.SetFloat ("x", 0);
        parentAnimator.SetFloat ("y", 0);
        parentAnimator.SetBool("Splash", false);
    }

    private IEnumerator WaitToClear(float delay)
    {
        yield return new WaitForSeconds(delay);

        ClearAnimations();
    }
}
