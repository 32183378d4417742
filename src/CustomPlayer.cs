/*
 * Shows a rider-and-bike model with a male rig and a female rig, keeping one active and the other
 * hidden. SetupPlayer picks the rig from registration flags or the stored user gender, then gives
 * both rigs the same body and bike materials, so a later ChangeGender shows parts that are already
 * dressed. The isMale field, set by SetupPlayer or ChangeGender, decides which rig SetAlpha fades.
 * SetAlpha picks a shader and passes it with the opacity to the SetFade extension, which writes
 * shader properties through the cached property IDs.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class CustomPlayer : MonoBehaviour
{
    public enum RendererMode
    {
        Normal,
        Transparent
    }

    [Header("MALE")]
    [SerializeField]
    private GameObject maleGameObject;

    [SerializeField]
    private SkinnedMeshRenderer m_bodySkinnedMeshRenderer;

    [SerializeField]
    private SkinnedMeshRenderer m_helmetSkinnedMeshRenderer;

    [SerializeField]
    private MeshRenderer m_glassesSkinnedMeshRenderer;

    [SerializeField]
    private MeshRenderer[] m_bikeMeshRenderer;

    [SerializeField]
    private MeshRenderer m_bikeFrameMeshRenderer;

    [SerializeField]
    private SkinnedMeshRenderer m_cylinderSkinnedMeshRenderer;

    [SerializeField]
    private Renderer[] m_hairMeshRenderer;

    [Header("FEMALE")]
    [SerializeField]
    private GameObject femaleGameObject;

    [SerializeField]
    private SkinnedMeshRenderer fm_bodySkinnedMeshRenderer;

    [SerializeField]
    private SkinnedMeshRenderer fm_helmetSkinnedMeshRenderer;

    [SerializeField]
    private MeshRenderer fm_glassesSkinnedMeshRenderer;

    [SerializeField]
    private MeshRenderer[] fm_bikeMeshRenderer;

    [SerializeField]
    private MeshRenderer fm_bikeFrameMeshRenderer;

    [SerializeField]
    private SkinnedMeshRenderer fm_cylinderSkinnedMeshRenderer;

    [SerializeField]
    private Renderer[] fm_hairMeshRenderer;

    [SerializeField]
    private MeshRenderer fm_faceMeshRenderer;

    private bool isMale;

    /// <summary>
    /// Property IDs are looked up once here, so SetFade does not hash property names on every call.
    /// </summary>
    public static readonly int _Opacity = Shader.PropertyToID("_Opacity");
    public static readonly int _ReduceOutlineBackFace = Shader.PropertyToID("_ReduceOutlineBackFace");
    public static readonly int _N_F_O = Shader.PropertyToID("_N_F_O");

    public void SetupPlayer(Material bodyMaterial = null, Material bikeMaterial = null, bool isRegister = false, bool isFemale = false, bool ignoreHelmet = false)
    {
        // During registration the isFemale flag decides the rig; otherwise a stored gender of 1
        // gives the male rig and any other value gives the female rig.
        isMale = isRegister ? !isFemale : RuntimeData.user.info.gender == 1;
        if (isMale)
        {
            maleGameObject.SetActive(true);
            femaleGameObject.SetActive(false);
        }
        else
        {
            maleGameObject.SetActive(false);
            femaleGameObject.SetActive(true);
        }
        // A null material leaves the current materials in place. Both rigs are assigned, including
        // the hidden one, so that switching gender later needs no reassignment.
        if (bodyMaterial != null)
        {
            m_bodySkinnedMeshRenderer.material = bodyMaterial;
            // With ignoreHelmet set, the helmet keeps whatever SetupPlayerWithHelmet or an earlier
            // call gave it.
            if (!ignoreHelmet)
            {
                m_helmetSkinnedMeshRenderer.material = bodyMaterial;
            }
            m_glassesSkinnedMeshRenderer.material = bodyMaterial;
            fm_bodySkinnedMeshRenderer.material = bodyMaterial;
            if (!ignoreHelmet)
            {
                fm_helmetSkinnedMeshRenderer.material = bodyMaterial;
            }
            fm_glassesSkinnedMeshRenderer.material = bodyMaterial;
        }
        if (bikeMaterial != null)
        {
            foreach (var bikeMesh in m_bikeMeshRenderer)
            {
                bikeMesh.material = bikeMaterial;
            }
            foreach (var bikeMesh in fm_bikeMeshRenderer)
            {
                bikeMesh.material = bikeMaterial;
            }
            m_bikeFrameMeshRenderer.material = bikeMaterial;
            m_cylinderSkinnedMeshRenderer.material = bikeMaterial;
            fm_bikeFrameMeshRenderer.material = bikeMaterial;
            fm_cylinderSkinnedMeshRenderer.material = bikeMaterial;
        }
    }

    public void SetupPlayerWithHelmet(Material helmetMaterial)
    {
        // Unity's Object bool conversion is false for null and for destroyed materials, so either
        // case leaves both helmets unchanged.
        if (helmetMaterial)
        {
            m_helmetSkinnedMeshRenderer.material = helmetMaterial;
            fm_helmetSkinnedMeshRenderer.material = helmetMaterial;
        }
    }

    public void ChangeBikeColor(Color color)
    {
        // Reading Renderer.material gives this renderer its own material instance, so the colour
        // change reaches only these two frames and not other users of the shared material. Other
        // bike parts are not recoloured.
        m_bikeFrameMeshRenderer.material.SetColor("_MainColor", color);
        fm_bikeFrameMeshRenderer.material.SetColor("_MainColor", color);
    }

    // Which rig SetupPlayer or ChangeGender chose last.
    public bool isModelMale()
    {
        return isMale;
    }

    public void ChangeGender(bool isMale)
    {
        this.isMale = isMale;
        if (isMale)
        {
            maleGameObject.SetActive(true);
            femaleGameObject.SetActive(false);
        }
        else
        {
            maleGameObject.SetActive(false);
            femaleGameObject.SetActive(true);
        }
    }

    public Color GetBikeColor()
    {
        // Reads only the male frame, even when the female rig is showing. ChangeBikeColor and
        // SetupPlayer write both frames alike, which keeps the two values in step.
        return m_bikeFrameMeshRenderer.material.GetColor("_MainColor");
    }

    /// <summary>
    /// Only the active rig is faded. Calling ChangeGender afterwards shows a rig whose materials
    /// were not touched by this call.
    /// </summary>
    public void SetAlpha(RendererMode rendererMode, float alpha = 1f)
    {
        Shader shader;
        if (rendererMode == RendererMode.Normal)
        {
            shader = Shader.Find("RealToon/Version 5/Default/Default");
        }
        else
        {
            shader = Shader.Find("RealToon/Version 5/Default/Fade Transparency");
        }
        if (isMale)
        {
            m_bodySkinnedMeshRenderer.material.SetFade(rendererMode, shader, alpha);
            // The body renderer must have at least two material slots, or this index throws.
            m_bodySkinnedMeshRenderer.materials[1].SetFade(rendererMode, shader, alpha);
            m_helmetSkinnedMeshRenderer.material.SetFade(rendererMode, shader, alpha);
            m_cylinderSkinnedMeshRenderer.material.SetFade(rendererMode, shader, alpha);
            // Fades a copy, so the shared hair asset held by AssetModels is left unchanged. Every
            // hair renderer of the rig receives that one copy.
            var hairMat = Instantiate(AssetModels.Instance.HairMaterial);
            foreach (var hair in m_hairMeshRenderer)
            {
                hair.material = hairMat;
                hair.material.SetFade(rendererMode, shader, alpha);
            }
            // The glasses get no SetFade of their own. They take the already faded body material,
            // so they fade with the body.
            m_glassesSkinnedMeshRenderer.material = m_bodySkinnedMeshRenderer.material;
            foreach (var bike in m_bikeMeshRenderer)
            {
                bike.material.SetFade(rendererMode, shader, alpha);
            }
            m_bikeFrameMeshRenderer.material.SetFade(rendererMode, shader, alpha);
        }
        else
        {
            fm_bodySkinnedMeshRenderer.material.SetFade(rendererMode, shader, alpha);
            fm_bodySkinnedMeshRenderer.materials[1].SetFade(rendererMode, shader, alpha);
            fm_helmetSkinnedMeshRenderer.material.SetFade(rendererMode, shader, alpha);
            fm_cylinderSkinnedMeshRenderer.material.SetFade(rendererMode, shader, alpha);
            var hairMat = Instantiate(AssetModels.Instance.FehairMaterial);
            foreach (var hair in fm_hairMeshRenderer)
            {
                hair.material = hairMat;
                hair.material.SetFade(rendererMode, shader, alpha);
            }
            foreach (var bike in fm_bikeMeshRenderer)
            {
                bike.material.SetFade(rendererMode, shader, alpha);
            }
            // Only the female rig has a face renderer. It gets a fresh copy of the skin material
            // on each call before being faded.
            fm_faceMeshRenderer.material = Instantiate(AssetModels.Instance.SkinMaterial);
            fm_faceMeshRenderer.material.SetFade(rendererMode, shader, alpha);
            fm_glassesSkinnedMeshRenderer.material = fm_bodySkinnedMeshRenderer.material;
            fm_bikeFrameMeshRenderer.material.SetFade(rendererMode, shader, alpha);
        }
    }
}

public static class MaterialExtension
{
    /// <summary>
    /// Transparent mode writes 0 to _N_F_O and 1 to _ReduceOutlineBackFace, and Normal mode writes
    /// the reverse. The shader is then swapped and the opacity set, in both modes.
    /// </summary>
    public static void SetFade(
        this Material material,
        CustomPlayer.RendererMode rendererMode,
        Shader shader,
        float alpha
    )
    {
        if (rendererMode == CustomPlayer.RendererMode.Transparent)
        {
            material.SetFloat(CustomPlayer._N_F_O, 0f);
            material.SetFloat(CustomPlayer._ReduceOutlineBackFace, 1f);
        }
        else
        {
            material.SetFloat(CustomPlayer._N_F_O, 1f);
            material.SetFloat(CustomPlayer._ReduceOutlineBackFace, 0f);
        }
        material.shader = shader;
        // Opacity is written even in Normal mode, where SetAlpha's default of 1 applies.
        material.SetFloat(CustomPlayer._Opacity, alpha);
    }

    public static void SetRepeatCount(this Material material, int count)
    {
        // The count is stored as a float shader property, under the ID kept by MinimapRacingPath.
        material.SetFloat(MinimapRacingPath._RepeatCount, count);
    }
}
