/*
 * Drives an NPC's visible body: CheckLOD picks a mesh and skinning quality from the given
 * distance, scaled by QualitySettings.lodBias, and entering or leaving the culled level fades the
 * model in or out. Fades are chained coroutines that step a shader transparency value through a
 * MaterialPropertyBlock, and an attached prop receives the same block and render state. Init must
 * run before anything else, and while the model is shown OnUpdate copies the parent transform's
 * local pose onto this one.
 */
using System.Collections;
using UnityEngine;

public class NPCModel : MonoBehaviour {
    public enum LOD{
        LOD0,
        LOD1,
        LOD2,
        Culled,
    }
    
    public Animator animator;

    private Transform parentTransform;
    private SkinnedMeshRenderer skinMeshRenderer;

    [SerializeField]
    private Mesh MeshLOD0;
    [SerializeField]
    private Mesh MeshLOD1;
    [SerializeField]
    private Mesh MeshLOD2;

    bool update = false;

    /// <summary>
    /// Starts culled, so the first CheckLOD call is always a change and, when visible, fades the
    /// model in.
    /// </summary>
    private LOD currentLOD = LOD.Culled;

    const float Level0Limit = 58.0f;
	const float Level1Limit = 400.0f;
	const float Level2Limit = 1770.0f;

    Coroutine fadeCorutine;
    bool visible = true;
    float transparency;
    MaterialPropertyBlock block;
    public static int transparencyID = Shader.PropertyToID("_Transparency");

    private NPCPropsBehavior attachment;

    WaitForSeconds loadModelDelay = new WaitForSeconds(0.05f);
    WaitForSeconds fadingDelay = new WaitForSeconds(0.03f);

    public NPCPropsBehavior Attachment
    {
        get {
            return attachment;
        }
        set{
            // Clearing destroys the prop component, whose OnDestroy also removes its spawned
            // object; a new prop adopts the renderer's current enabled state, so Init must already
            // have run.
            if(value == null)
            {
                if(attachment != null)
                {
                    Destroy(attachment);
                }
                attachment = null;
            }
            else{
                attachment = value;
                attachment.SetRender(skinMeshRenderer.enabled);
            }
        }
    }

    public void Init(Transform parentTransform)
    {
        // Only the server instance starts visible; elsewhere SetVisibility(true) is needed before
        // the model fades in.
        if(!Steamworks.SteamP2PManager.isServer)
        {
            visible = false;
        }
        skinMeshRenderer = base.GetComponentInChildren<SkinnedMeshRenderer>();
        skinMeshRenderer.rootBone = skinMeshRenderer.transform;
        skinMeshRenderer.enabled = false;
        skinMeshRenderer.skinnedMotionVectors = false;
        block = new MaterialPropertyBlock();
        this.parentTransform = parentTransform;

        // LOD0 comes from the renderer's current mesh, replacing the serialized field; LOD1 and
        // LOD2 must be assigned in the inspector.
        MeshLOD0 = skinMeshRenderer.sharedMesh;
    }

    public void OnUpdate()
    {
        if(update)
        {
            transform.localPosition = parentTransform.localPosition;
            transform.localRotation = parentTransform.localRotation;
        }
    }

    public void CheckLOD(float distanceToPlayer)
    {
        float mult = QualitySettings.lodBias;
        // Thresholds scale with lodBias: at a bias of 2, distances below 116 use LOD0, below 800
        // LOD1, below 3540 LOD2, and anything further is culled.
        if(distanceToPlayer < Level0Limit * mult)
		{
			// Level 0
			if (currentLOD != LOD.LOD0)
			{
				LODChanged(LOD.LOD0);
			}
		}
		else if(distanceToPlayer < Level1Limit * mult)
		{
			// Level1
			if (currentLOD != LOD.LOD1)
			{
				LODChanged(LOD.LOD1);
			}
		}
		else if(distanceToPlayer < Level2Limit * mult)
		{
			// Level2
			if (currentLOD != LOD.LOD2)
			{
				LODChanged(LOD.LOD2);
			}
		}
		else
		{
			// Culled
			if (currentLOD != LOD.Culled)
			{
				LODChanged(LOD.Culled);
			}
		}
    }

    public void SetVisibility(bool visible)
    {
        if(this.visible != visible)
        {
            this.visible = visible;
            if(!visible)
            {
                FadeOut();
            }
            else if(currentLOD != LOD.Culled)
            {
                FadeIn();
            }
        }
    }

    private void LODChanged(LOD newLOD)
    {
        // Checked before currentLOD is overwritten, since only a move out of Culled fades in.
        if(currentLOD == LOD.Culled && visible)
        {
            FadeIn();
        }
        currentLOD = newLOD;

        switch(newLOD)
        {
            case LOD.LOD0:
                skinMeshRenderer.sharedMesh = MeshLOD0;
                skinMeshRenderer.quality = SkinQuality.Bone4;
                break;
            case LOD.LOD1:
                skinMeshRenderer.sharedMesh = MeshLOD1;
                skinMeshRenderer.quality = SkinQuality.Bone2;
                break;
            case LOD.LOD2:
                skinMeshRenderer.sharedMesh = MeshLOD2;
                skinMeshRenderer.quality = SkinQuality.Bone1;
                break;
            case LOD.Culled:
                FadeOut();
                break;
        }
    }

    private void FadeIn()
    {
        // Stopping the running fade keeps two chains from changing transparency at once; the
        // current value is pushed immediately so the new fade continues from where the last one
        // stopped.
        if(fadeCorutine != null) StopCoroutine(fadeCorutine);
        skinMeshRenderer.enabled = true;
        if(attachment != null)
        {
            attachment.SetRender(true);
        }
        // Resumes the parent-pose copy in OnUpdate; FadingOut clears it once fully transparent.
        update = true;
        block.Clear();
        block.SetFloat(transparencyID, transparency);
        skinMeshRenderer.SetPropertyBlock(block);
        fadeCorutine = StartCoroutine(FadingIn());
    }

    private void FadeOut()
    {
        if(fadeCorutine != null) StopCoroutine(fadeCorutine);
        block.Clear();
        block.SetFloat(transparencyID, transparency);
        skinMeshRenderer.SetPropertyBlock(block);
        fadeCorutine = StartCoroutine(FadingOut());
    }

    IEnumerator FadingIn()
    {
        // Each step waits 0.03 s and adds 0.1, so a full fade from 0 takes about ten steps; the
        // step that finds the value at or past 1 snaps it to exactly 1 and ends the chain.
        yield return fadingDelay;
        if(transparency >= 1.0f)
        {
            transparency = 1.0f;
            block.Clear();
            block.SetFloat(transparencyID, transparency);
            if(attachment != null)
            {
                attachment.SetVisibility(block);
            }
            skinMeshRenderer.SetPropertyBlock(block);
        }else{
            transparency += 0.1f;
            block.Clear();
            block.SetFloat(transparencyID, transparency);
            skinMeshRenderer.SetPropertyBlock(block);
            if(attachment != null)
            {
                attachment.SetVisibility(block);
            }
            // Each step starts the next as a new coroutine and stores its handle, so StopCoroutine
            // in FadeIn or FadeOut halts the chain.
            fadeCorutine = StartCoroutine(FadingIn());
        }
    }

    IEnumerator FadingOut()
    {
        yield return fadingDelay;
        if(transparency <= 0.0f)
        {
            transparency = 0.0f;
            skinMeshRenderer.enabled = false;
            if(attachment != null)
            {
                attachment.SetRender(false);
            }
            block.Clear();
            block.SetFloat(transparencyID, transparency);
            skinMeshRenderer.SetPropertyBlock(block);
            if(attachment != null)
            {
                attachment.SetVisibility(block);
            }
            update = false;
        }else{
            transparency -= 0.1f;
            block.Clear();
            block.SetFloat(transparencyID, transparency);
            skinMeshRenderer.SetPropertyBlock(block);
            if(attachment != null)
            {
                attachment.SetVisibility(block);
            }
            fadeCorutine = StartCoroutine(FadingOut());
        }
    }
}
