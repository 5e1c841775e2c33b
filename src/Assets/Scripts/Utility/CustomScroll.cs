/*
 * Scrolls every child of this object once per physics step, moving it by _speed in local units
 * along one direction while _start is set. If GameManager exists at Start, its start and finish
 * game events turn _start on and off. A child is put back to the matching coordinate of
 * _originalPosition when it moves more than _limitDistance from it, or when it is past the camera
 * border on the scroll side and no longer visible. This lets a few pieces loop. SlowStop lowers
 * _speed gradually until it is no longer positive.
 */
using UnityEngine;
using System.Collections;

public class CustomScroll : MonoBehaviour
{
    public enum Direction { Up = 1, Right = 2, Down = 4, Left = 8 }
    public Direction _direction;
    public float _speed;
    /// <summary>
    /// A copy of _speed taken at Start, so the starting speed can still be read after SlowStop has
    /// lowered _speed.
    /// </summary>
    public float _originalSpeed;
    public bool _start;
    public Vector2 _originalPosition;
    /// <summary>
    /// Zero or a negative value turns off the distance check.
    /// </summary>
    public float _limitDistance;

    private float _dist;

    private float _leftBorder;
    private float _rightBorder;
    private float _topBorder;
    private float _bottomBorder;
    private bool _isVisible;

    void Start()
    {
        // When no GameManager exists at Start, scrolling only begins if EnableScroll is called
        // directly.
        if (GameManager.instance != null)
        {
            GameManager.instance.StartGameEvent += EnableScroll;
            GameManager.instance.FinishGameEvent += DisableScroll;
        }
        _isVisible = true;
        _start = false;
        _originalSpeed = _speed;
        // The depth gap to the camera, used so the viewport corners below map to world points at
        // this object's depth.
        _dist = (transform.position - Camera.main.transform.position).z;

        // Define boders
        _leftBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, _dist)).x;
        _rightBorder = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, _dist)).x;
        _topBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, _dist)).y;
        _bottomBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, _dist)).y;

        // Update original position to restart position
        UpdateOriginalPosition();
    }

    public void UpdateOriginalPosition()
    {
        // The first child's local position is read only when there is more than one child; each
        // case below resets only the axis it scrolls.
        if (transform.childCount > 1)
        {
            Debug.Log("Original Position: " + transform.GetChild(0).localPosition);
            _originalPosition = transform.GetChild(0).localPosition;
        }
    }

    void FixedUpdate()
    {
        if (_start)
        {
            foreach (Transform child in transform)
            {
                // Movement is per physics step and not scaled by time. At a speed of 0.05 with the
                // default 0.02 s step, that is 2.5 units per second.
                Vector2 newPosition = child.localPosition;
                bool isVisible = child.gameObject.GetComponent<Renderer>().IsVisibleFrom(Camera.main);

                switch (_direction)
                {
                    case Direction.Up:
                        newPosition.y = (child.localPosition.y + _speed);
                        // Avoiding distance limit
                        if (_limitDistance > 0)
                        {
                            // For example, with an original y of 0 and a limit of 10, a child that
                            // reaches y 10.03 jumps back to 0.
                            if (Mathf.Abs(_originalPosition.y - newPosition.y) > _limitDistance)
                            {
                                newPosition.y = _originalPosition.y;
                            }
                        }
                        // Mover outside camera
                        if (newPosition.y > _topBorder && !isVisible)
                        {
                            newPosition.y = _originalPosition.y;
                        }
                        break;

                    case Direction.Right:
                        newPosition.x = (child.localPosition.x + _speed);
                        // Avoiding distance limit
                        if (_limitDistance > 0)
                        {
                            if (Mathf.Abs(_originalPosition.x - newPosition.x) > _limitDistance)
                            {
                                newPosition.x = _originalPosition.x;
                            }
                        }
                        // Mover outside camera
                        if (newPosition.x > _rightBorder && !isVisible)
                        {
                            newPosition.x = _originalPosition.x;
                        }
                        break;

                    case Direction.Down:
                        newPosition.y = (child.localPosition.y - _speed);
                        // Avoiding distance limit
                        if (_limitDistance > 0)
                        {
                            if (Mathf.Abs(_originalPosition.y - newPosition.y) > _limitDistance)
                            {
                                newPosition.y = _originalPosition.y;
                            }
                        }
                        // Mover outside camera
                        if (newPosition.y < _bottomBorder && !isVisible)
                        {
                            newPosition.y = _originalPosition.y;
                        }
                        break;

                    case Direction.Left:
                        newPosition.x = (child.localPosition.x - _speed);
                        // Avoiding distance limit
                        if (_limitDistance > 0)
                        {
                            if (Mathf.Abs(_originalPosition.x - newPosition.x) > _limitDistance)
                            {
                                newPosition.x = _originalPosition.x;
                            }
                        }
                        // Mover outside camera
                        if (newPosition.x < _leftBorder && !isVisible)
                        {
                            newPosition.x = _originalPosition.x;
                        }
                        break;
                }
                child.localPosition = newPosition;
            }
        }
    }

    public void EnableScroll()
    {
        _start = true;
    }

    public void DisableScroll()
    {
        _start = false;
    }

    public IEnumerator SlowStop()
    {
        // Halves the speed first, then subtracts 0.005 after each wait while the speed is above
        // 0.1, and 0.002 below that. Starting from 1, the speed becomes 0.5 and needs 80 steps to
        // reach 0.1.
        _speed = _speed / 2;
        while (_speed > 0)
        {
            yield return new WaitForSeconds(0.01f);
            if (_speed > 0.1f)
            {
                _speed -= 0.005f;
            }
            else
            {
                _speed -= 0.002f;
            }
        }
    }
}
