/*
 * Scene blocker whose flag and GameObject active state both methods set together, either to a
 * given value or back to defaultActivity.
 */
using UnityEngine;

public class ConversationObstacle : MonoBehaviour
{
    public string obstacleKey;
    public bool isActiveObstacle;
    public bool defaultActivity;
    public void ChangeObstacle(bool _value)
    {
        isActiveObstacle = _value;
        this.gameObject.SetActive(isActiveObstacle);
    }

    public void ResetObstacle()
    {
        isActiveObstacle = defaultActivity;
        this.gameObject.SetActive(isActiveObstacle);
    }
}
