/*
 * Moves a kinematic platform back and forth along one axis by setting its Rigidbody2D velocity
 * directly: horizontally when Type is X, vertically otherwise. Each reversal goes through
 * LeftRightConduct or UpDownConduct. These flip the stored direction, set the velocity to plus or
 * minus Speed on that axis, and enable only the collider on the side the platform now moves
 * toward. A trigger contact from anything other than the player or a dart starts a short coroutine
 * that reverses the platform once and blocks further reversals for 0.25 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovablePlatform : MonoBehaviour
{
    public float Speed = 1f;
    public BoxCollider2D LeftCollider;
    public BoxCollider2D RightCollider;
    public BoxCollider2D UpCollider;
    public BoxCollider2D DownCollider;

    public ePlatformType Type;

    private Rigidbody2D mRigidBody;
    private eDirection mDirection = eDirection.Right;

    public delegate void PlatformEvent();
    private PlatformEvent DirectionChanged;

    private IEnumerator ChangeDirectionRoutine;

    private void Awake()
    {
        mRigidBody = GetComponent<Rigidbody2D>();
        mRigidBody.constraints = RigidbodyConstraints2D.None;
        // Kinematic, so forces and gravity do not move the body and only the velocity set by the
        // conduct methods does.
        mRigidBody.isKinematic = true;
    }

    private void OnEnable()
    {
        InitData();
    }

    private void InitData()
    {
        mRigidBody.WakeUp();
        mRigidBody = GetComponent<Rigidbody2D>();
        ChangeDirectionRoutine = null;

        // Each conduct call flips the direction, and it is called twice here (directly and again
        // through the delegate below). So an X platform seeded Right goes Left then Right, ending
        // at +Speed with RightCollider enabled, and a Y platform likewise ends moving up.
        if (Type == ePlatformType.X)
        {
            mDirection = eDirection.Right;
            DirectionChanged = new PlatformEvent(LeftRightConduct);
            LeftRightConduct();
        }

        else
        {
            mDirection = eDirection.Up;
            DirectionChanged = new PlatformEvent(UpDownConduct);
            UpDownConduct();
        }

        if (DirectionChanged != null)
        {
            DirectionChanged.Invoke();
        }
    }

    private void LeftRightConduct()
	{
		this.mRigidBody.WakeUp();
		if (this.mDirection == eDirection.Right)
		{
			this.mRigidBody.velocity = new Vector3(-this.Speed, this.mRigidBody.velocity.y);
			this.mDirection = eDirection.Left;
			this.LeftCollider.enabled = true;
			this.RightCollider.enabled = false;
		}
		else
		{
			this.mRigidBody.velocity = new Vector3(this.Speed, this.mRigidBody.velocity.y);
			this.mDirection = eDirection.Right;
			this.RightCollider.enabled = true;
			this.LeftCollider.enabled = false;
		}
	}

	private void UpDownConduct()
	{
		this.mRigidBody.WakeUp();
		if (this.mDirection == eDirection.Up)
		{
			this.mRigidBody.velocity = new Vector3(this.mRigidBody.velocity.x, -this.Speed);
			this.mDirection = eDirection.Down;
			this.DownCollider.enabled = true;
			this.UpCollider.enabled = false;
		}
		else
		{
			this.mRigidBody.velocity = new Vector3(this.mRigidBody.velocity.x, this.Speed);
			this.mDirection = eDirection.Up;
			this.UpCollider.enabled = true;
			this.DownCollider.enabled = false;
		}
	}

    private IEnumerator ChangeDirection()
    {
        if (Type == ePlatformType.X)
        {
            LeftRightConduct();
        }
        else
        {
            UpDownConduct();
        }

        yield return new WaitForSeconds(0.25f);
        ChangeDirectionRoutine = null;
    }

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (this.DirectionChanged != null && !other.CompareTag("Player") && !other.CompareTag("Dart"))
		{
			// A non-null routine means a reversal started less than 0.25 s ago, so overlapping
			// trigger hits cannot immediately flip the platform back.
			if (this.ChangeDirectionRoutine == null)
			{
				this.ChangeDirectionRoutine = this.ChangeDirection();
				StartCoroutine(this.ChangeDirectionRoutine);
			}
		}
		else
		{
			Debug.Log("WTF");
		}
	}
}
