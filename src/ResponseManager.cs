/*
 * A single shared pool of world-space text labels that shows a short random refusal above a
 * target. OnAwake makes one slot for each TextMeshProUGUI child, and OnUpdate and StartResponse
 * fail if it has not run first. StartResponse fills the next slot in turn. Each frame, OnUpdate
 * fades active labels toward white until their display time ends, then fades them to transparent
 * and frees the slot. While a label is visible it stays 0.5 units above its target and takes the
 * local player's head rotation. The configured language picks the word list.
 */
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResponseManager
{
    /// <summary>
    /// Created when the type is first used; OnAwake must still be called before the pool can be
    /// used.
    /// </summary>
    public static ResponseManager instance = new ResponseManager();

    string[] response_cz = new string[] {"Neotravuj", "Nemám čas", "Běž pryč!", "Jdi pryč!", "Nic nemám", "Vypadni!", "Nech mě", "Nemám drobné", "Ech", "Teď ne"};
    string[] response_eng = new string[] {"Go away!", "Fuck you", "I don't have money", "No", "Stay away", "Ugh", "Leave me alone", "Get lost!", "I don't have time", "Not now", "I'm busy"};

    private class Response
    {
        public Transform target;
        public TextMeshProUGUI text;
        /// <summary>
        /// Time at which the label stops fading in and starts fading out.
        /// </summary>
        public float time;
        /// <summary>
        /// True while the slot is showing text, whether fading in or out.
        /// </summary>
        public bool dirty;
    }

    private Response[] replies;
    /// <summary>
    /// Used as a lerp rate, not a duration: at 60 fps, 5 × 0.0167 ≈ 0.083, so each frame closes
    /// about 8% of the remaining gap.
    /// </summary>
    private const float fadeTime = 5f;
    private const float displayTime = 3f;
    private int index = 0;
    /// <summary>
    /// Alpha 0, so fading toward it also moves the RGB toward white.
    /// </summary>
    private Color transparent = new Color(1, 1, 1, 0);

    public void OnAwake(Transform transform)
    {
        TextMeshProUGUI[] tmp = transform.GetComponentsInChildren<TextMeshProUGUI>();
        replies = new Response[tmp.Length];
        for (int i = 0; i < replies.Length; i++)
        {
            replies[i] = new Response();
            replies[i].text = tmp[i];
        }
    }

    public void OnUpdate()
    {
        float time = Time.time;
        float deltaTime = Time.deltaTime;
        // Needs an active Steam manager with a local player; every label is turned to face the
        // same way as the head.
        Quaternion qt = SteamP2PManager.activeManager.LocalPlayer.GetHeadTransform().rotation;
        for (int i = 0; i < replies.Length; i++)
        {
            Response response = replies[i];
            if (response.dirty)
            {
                if (response.time > time)
                {
                    response.text.color = Color.Lerp(response.text.color, Color.white, fadeTime * deltaTime);
                    response.text.rectTransform.rotation = qt;

                    //Positions
                    if (response.target != null)
                    {
                        Vector3 pos = response.target.position;
                        pos.y += 0.5f;
                        response.text.rectTransform.transform.position = pos;
                    }
                    else
                    {
                        // A destroyed or missing target compares equal to null, so this ends the
                        // display phase at once and the label fades out where it last was.
                        response.time = time;
                    }
                }
                else
                {
                    // The lerp only nears zero and never reaches it, so the slot is freed once
                    // alpha is low enough.
                    if(response.text.color.a <= 0.01f)
                    {
                        response.text.color = transparent;
                        response.dirty = false;
                    }
                    else
                    {
                        response.text.color = Color.Lerp(response.text.color, transparent, fadeTime * deltaTime);
                        response.text.rectTransform.rotation = qt;

                        //Positions
                        if (response.target != null)
                        {
                            Vector3 pos = response.target.position;
                            pos.y += 0.5f;
                            response.text.rectTransform.transform.position = pos;
                        }  
                    }
                }
            }
        }
    }

    public void StartResponse(Transform t)
    {
        for (int i = 0; i < replies.Length; i++)
        {
            // A target that already has a visible label gets no second one.
            if(replies[i].target == t && replies[i].dirty)
            {
                return;
            }
        }

        // Slots are reused in turn even while still showing. With 3 slots, the fourth call
        // overwrites slot 0. With no slots, this throws IndexOutOfRangeException.
        replies[index].time = Time.time + displayTime;
        replies[index].target = t;
        replies[index].text.text = GetResponseText();
        replies[index].dirty = true;

        index++;
        if (index >= replies.Length)
            index = 0;
    }

    private string GetResponseText()
    {
        // Any language other than English or Czech gives an empty label.
        switch (MainManager.config.language)
        {
            case StringsManager.Language.English:
                return response_eng[UnityEngine.Random.Range(0, response_eng.Length)];
            case StringsManager.Language.Czech:
                return response_cz[UnityEngine.Random.Range(0, response_cz.Length)];
            default:
                return string.Empty;
        }
    }
}
