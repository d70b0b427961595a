/*
 * Samples an AnimationCurve at every whole X from minX to maxX and stores the samples as JSON in
 * the project data folder. When loaded from a TextAsset, the node list is rebuilt into a
 * dictionary keyed by X. HoboGraphData.Evaluate looks values up in that dictionary, clamping
 * out-of-range X to the sampled range.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class HoboGraph : MonoBehaviour
{
    public string nameGraph;
    public int minX;
    public int maxX;
    public AnimationCurve curve;



    public HoboGraphData myData;

    public void SaveGraph()
    {
        HoboGraphData hb = new HoboGraphData();
        hb.dictNodes = new Dictionary<int, float>();
        hb.maxX = maxX;
        hb.minX = minX;
        hb.nodes = new List<HoboGraphDataNode>();

        // Both ends are included, so minX 0 and maxX 10 give 11 nodes.
        for (int i = minX; i <= maxX; i++)
        {
            HoboGraphDataNode node = new HoboGraphDataNode();
            node.Xval = i;
            node.Yval = curve.Evaluate(i);
            hb.nodes.Add(node);
        }
        File.WriteAllText(Application.dataPath + "/" + nameGraph + ".txt", JsonUtility.ToJson(hb));

        LoadGraph();
    }

    public void LoadGraph()
    {
        string file = Application.dataPath + "/" + nameGraph + ".txt";
        myData = LoadGraph(file);
    }

    public static HoboGraphData LoadGraph(string filepath)
    {
        return null;
    }

    public static HoboGraphData LoadGraph(TextAsset ta)
    {
        string content = ta.text;
        HoboGraphData data = JsonUtility.FromJson<HoboGraphData>(content);
        // JsonUtility does not serialize dictionaries, so the lookup is rebuilt from the node list
        // after parsing; a repeated Xval makes Add throw.
        data.dictNodes = new Dictionary<int, float>();
        for (int i = 0; i < data.nodes.Count; i++)
        {
            data.dictNodes.Add(data.nodes[i].Xval, data.nodes[i].Yval);
        }

        return data;
    }

    public void ShowGraph()
    {
        if(myData == null)
        {
            Debug.LogError("nejsou nactene data");
            return;
        }

        for(int i=minX;i<=maxX;i++)
        {
            Debug.Log("pri hodnote X = "+i+"  y = "+myData.Evaluate(i));
        }
    }
}

[System.Serializable]
public class HoboGraphData
{
    public List<HoboGraphDataNode> nodes;
    public int minX;
    public int maxX;

    public Dictionary<int, float> dictNodes;

    public float Evaluate(int i)
    {
        // X outside the range is clamped: with bounds 0..10, Evaluate(15) reads key 10; a missing
        // key logs and returns 0.
        int val = Mathf.Clamp(i, minX, maxX);
        float resValue;
        if(!dictNodes.TryGetValue(val,out resValue))
        {
            Debug.LogError("Graphtimetofreeze pozdaoval jsi hodnotu "+i+ " prekonvertovalo to na hodnotu "+val+" a tato hodnota neni v slovniku ");
            return 0;
        }
        return resValue;
    }
}

[System.Serializable]
public class HoboGraphDataNode
{
    public int Xval;
    public float Yval;
}
