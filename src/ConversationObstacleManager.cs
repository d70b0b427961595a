/*
 * Static registry of conversation obstacles keyed by obstacleKey. OnAwake must set Instance, and
 * possibleKeys must be filled, before AfterLoadKeys builds the dictionary. Change, Check and
 * FillDefaultObstacles use that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConversationObstacleManager : MonoBehaviour
{
    public static Dictionary<string, bool> possibleKeys;

	public ConversationObstacle[] obstacleArray;
    public static Dictionary<string, ConversationObstacle> obstacleDictionary;


    public static ConversationObstacleManager Instance;

	/// <summary>
	/// Unity calls Reset in the editor, and it fills the array with the active ConversationObstacle
	/// objects it finds.
	/// </summary>
	private void Reset()
	{
		obstacleArray = FindObjectsOfType<ConversationObstacle> ();
	}
    public void OnAwake()
    {
        Instance = this;
    }
    internal static void AfterLoadKeys()
    {
        obstacleDictionary = new Dictionary<string, ConversationObstacle>();
        
        for (int i = 0; i < Instance.obstacleArray.Length; i++)
        {
            // Only keys listed in possibleKeys are registered, and each takes its default activity
            // from that table. Other obstacles are logged and left out, so Change or Check with
            // their keys throws KeyNotFoundException. Two obstacles sharing a key make Add throw.
            if (possibleKeys.ContainsKey(Instance.obstacleArray[i].obstacleKey))
            {
                obstacleDictionary.Add(Instance.obstacleArray[i].obstacleKey, Instance.obstacleArray[i]);
                Instance.obstacleArray[i].defaultActivity = possibleKeys[Instance.obstacleArray[i].obstacleKey];
            }
            else
            {
                Debug.LogError("scena obsahuje objekt, ale Keys.txt neobsahuje OBSTACLE klic " + Instance.obstacleArray[i].obstacleKey);
            }
        }
    }

    internal static void Change(string _type, bool _value)
    {
        obstacleDictionary[_type].ChangeObstacle(_value);
    }
    public static bool Check(string _type)
    {
        return obstacleDictionary[_type].isActiveObstacle;
    }
    public static void FillDefaultObstacles()
    {
        foreach(KeyValuePair<string, ConversationObstacle> obst in obstacleDictionary)
        {
            obstacleDictionary[obst.Key].ResetObstacle();
        }
    }
}
