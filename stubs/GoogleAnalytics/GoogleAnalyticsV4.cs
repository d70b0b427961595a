// Stand-in for the GoogleAnalyticsV4 component: analytics is an outside service, so the calls send nothing.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;

    public void OnAwake() { }

    public void LogScreen(string title) { }
}
