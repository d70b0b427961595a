/// <summary>
/// Picks a mesh and skinning quality for a character from its distance to the player, and fades it
/// in or out around culling. CheckLOD maps the distance to a level using limits scaled by
/// QualitySettings.lodBias, and calls LODChanged only when the level changes. Leaving Culled starts
/// a fade-in and entering Culled starts a fade-out. Fades step a shared transparency value through
/// a MaterialPropertyBlock under NPCModel.transparencyID, so Init must run before the first level
/// change.
/// </summary>
public class PlayerLOD : UnityEngine.MonoBehaviour
{
    public enum LOD
    {
        LOD0,
        LOD1,
        LOD2,
        Culled
    }

    [UnityEngine.SerializeField]
    private UnityEngine.SkinnedMeshRenderer skinMeshRenderer;

    [UnityEngine.SerializeField]
    private UnityEngine.Mesh MeshLOD0;

    [UnityEngine.SerializeField]
    private UnityEngine.Mesh MeshLOD1;

    [UnityEngine.SerializeField]
    private UnityEngine.Mesh MeshLOD2;

    /// <summary>
    /// Starts as Culled so the first CheckLOD within range fades the character in.
    /// </summary>
    private LOD currentLOD = LOD.Culled;
    private const float Level0Limit = 60f;
    private const float Level1Limit = 400f;
    private const float Level2Limit = 8000f;
    private UnityEngine.WaitForSeconds fadingDelay = new UnityEngine.WaitForSeconds(0.03f);
    /// <summary>
    /// Holds the latest link of a fade chain, because each step starts the next step as a new
    /// coroutine; stopping this handle cancels the whole chain.
    /// </summary>
    private UnityEngine.Coroutine fadeCorutine;
    /// <summary>
    /// Faded visibility from 0 to 1. It is kept between fades, so a reversed fade continues from
    /// the current value.
    /// </summary>
    private float transparency;
    private UnityEngine.MaterialPropertyBlock block;

    public void Init()
    {
        block = new UnityEngine.MaterialPropertyBlock();
    }

    public void CheckLOD(float distanceToPlayer)
    {
        // With lodBias 2 the bands become: below 120 for LOD0, below 400*2=800 for LOD1, below
        // 16000 for LOD2, and Culled beyond that.
        var lodBias = UnityEngine.QualitySettings.lodBias;
        if (distanceToPlayer < Level0Limit * lodBias)
        {
            if (currentLOD != LOD.LOD0)
            {
                LODChanged(LOD.LOD0);
            }
        }
        else if (distanceToPlayer < Level1Limit * lodBias)
        {
            if (currentLOD != LOD.LOD1)
            {
                LODChanged(LOD.LOD1);
            }
        }
        else if (distanceToPlayer < Level2Limit * lodBias)
        {
            if (currentLOD != LOD.LOD2)
            {
                LODChanged(LOD.LOD2);
            }
        }
        else if (currentLOD != LOD.Culled)
        {
            LODChanged(LOD.Culled);
        }
    }

    private void LODChanged(LOD newLOD)
    {
        if (currentLOD == LOD.Culled)
        {
            FadeIn();
        }

        currentLOD = newLOD;

        switch (newLOD)
        {
            case LOD.LOD0:
                skinMeshRenderer.sharedMesh = MeshLOD0;
                skinMeshRenderer.quality = UnityEngine.SkinQuality.Bone4;
                break;
            case LOD.LOD1:
                skinMeshRenderer.sharedMesh = MeshLOD1;
                skinMeshRenderer.quality = UnityEngine.SkinQuality.Bone2;
                break;
            case LOD.LOD2:
                skinMeshRenderer.sharedMesh = MeshLOD2;
                skinMeshRenderer.quality = UnityEngine.SkinQuality.Bone1;
                break;
            // Culled keeps the current mesh and only fades it out; FadingOut disables the renderer
            // once transparency reaches 0.
            case LOD.Culled:
                FadeOut();
                break;
            default:
                break;
        }
    }

    private void FadeIn()
    {
        if (fadeCorutine != null)
        {
            StopCoroutine(fadeCorutine);
        }

        skinMeshRenderer.enabled = true;
        block.Clear();
        block.SetFloat(NPCModel.transparencyID, transparency);
        skinMeshRenderer.SetPropertyBlock(block);
        fadeCorutine = StartCoroutine(FadingIn());
    }

    private void FadeOut()
    {
        if (fadeCorutine != null)
        {
            StopCoroutine(fadeCorutine);
        }

        block.Clear();
        block.SetFloat(NPCModel.transparencyID, transparency);
        skinMeshRenderer.SetPropertyBlock(block);
        fadeCorutine = StartCoroutine(FadingOut());
    }

    private System.Collections.IEnumerator FadingIn()
    {
        // Each pass waits 0.03 s and adds 0.1, so a fade from 0 to 1 takes about ten steps, or 0.3
        // s plus frame delays. The value is clamped to 1 on the pass after it reaches or passes 1.
        yield return fadingDelay;
        if (transparency >= 1f)
        {
            transparency = 1f;
            block.Clear();
            block.SetFloat(NPCModel.transparencyID, transparency);
            skinMeshRenderer.SetPropertyBlock(block);
            yield break;
        }
        else
        {
            transparency += 0.1f;
            block.Clear();
            block.SetFloat(NPCModel.transparencyID, transparency);
            skinMeshRenderer.SetPropertyBlock(block);
            fadeCorutine = StartCoroutine(FadingIn());
            yield break;
        }
    }

    private System.Collections.IEnumerator FadingOut()
    {
        yield return fadingDelay;
        if (transparency <= 0)
        {
            transparency = 0;
            skinMeshRenderer.enabled = false;
            block.Clear();
            block.SetFloat(NPCModel.transparencyID, transparency);
            skinMeshRenderer.SetPropertyBlock(block);
            yield break;
        }
        else
        {
            transparency -= 0.1f;
            block.Clear();
            block.SetFloat(NPCModel.transparencyID, transparency);
            skinMeshRenderer.SetPropertyBlock(block);
            fadeCorutine = StartCoroutine(FadingOut());
            yield break;
        }
    }
}
