/*
 * Gives an animated object a random facing, then on the player's first touch starts its animation,
 * pushes it with a constant force and adds to a saved Bird_Count total that leads to an
 * achievement.
 */
using UnityEngine;

public class OnTriggerRunAnimation : MonoBehaviour
{
    Animator mAnimator;
    bool started;

    void Start()
    {
        mAnimator = GetComponent<Animator>();
        GetComponent<Animator>().SetBool("Active", false);
        SetRandomDirection();
    }

    private void SetRandomDirection()
    {
        int rnd = Random.Range(0, 10);
        // Random.Range(0, 10) returns 0 to 9, so only 6 to 9 mirror the object: four chances in
        // ten.
        if (rnd > 5)
        {
            transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y,
                transform.localScale.z);
        }
    }

  private void AddForce()
	{
		ConstantForce2D constantForce = gameObject.GetComponent<ConstantForce2D>();
		Vector2 force = Vector2.zero;
		if (constantForce != null)
		{
			// The x push takes the opposite sign to localScale.x. With scale x of 1 the force is
			// (-5..0, 5), and with -1 it is (0..5, 5).
			if (transform.localScale.x > 0f)
			{
				force = new Vector2(Random.Range(-transform.localScale.x, 0f), 1f) * 5f;
			}
			else
			{
				force = new Vector2(Random.Range(0f, -transform.localScale.x), 1f) * 5f;
			}
			constantForce.force = force;
		}
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && AchievementHandler.instance != null && !started)
        {
            if (GetComponent<Animator>() != null)
            {
                GetComponent<Animator>().SetBool("Active", true);
            }
            AddForce();
            started = true;

            if (PlayerPrefs.HasKey("Bird_Count"))
            {
                // The count stops rising at 25. After that, each first touch asks for the ShooShoo
                // achievement instead.
                if (PlayerPrefs.GetInt("Bird_Count") >= 25)
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.ShooShoo);
                }
                else
                {
                    PlayerPrefs.SetInt("Bird_Count", PlayerPrefs.GetInt("Bird_Count") + 1);
                }
            }
            else
            {
                PlayerPrefs.SetInt("Bird_Count", 1);
            }


            Debug.Log("Birds Count: " + PlayerPrefs.GetInt("Bird_Count"));
        }
    }
}
