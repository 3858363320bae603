/*
 * Loads a per-language texture from Resources into the required UITexture on Awake. The folder is
 * picked from AtlasManager's resolution tier, with English as a fallback. The image is optionally
 * sized pixel-perfect, scaled by the tier's ratio, and nudged by a per-language position offset.
 * OnDestroy unloads whatever texture ended up assigned.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class LocalizeImage : MonoBehaviour
{
    /// <summary>
    /// A per-language position offset, matched by exact language name against the language that was
    /// actually loaded.
    /// </summary>
    [Serializable]
    public struct LanguageOptions
    {
        public string language;
        public Vector3 localPositionOffset;
    }

    /// <summary>
    /// Size multipliers applied after MakePixelPerfect, one per resolution tier.
    /// </summary>
    [Serializable]
    public struct PixelRatio 
    {
        public float SD;
        public float HD;
        public float SHD;
    }

    public LanguageOptions[] languageOptions;
    public string imageName;
    public string resourcePath;
    public bool makePixelPerfect = true;
    public PixelRatio pixelRatios;

    private UITexture mTexture;
    private LanguageOptions mOptions;

    void Awake()
    {
        string ResolutionFolderName = string.Empty;
        float pixelMultiplier = 1f;

        // Checks SHD before HD, so if both flags are true, SHD wins.
        if (AtlasManager.IsSHD)
        {
            ResolutionFolderName = "SHD";
            pixelMultiplier = pixelRatios.SHD;
        }
        else if (AtlasManager.IsHD)
        {
            ResolutionFolderName = "HD";
            pixelMultiplier = pixelRatios.HD;
        }
        else
        {
            ResolutionFolderName = "SD";
            pixelMultiplier = pixelRatios.SD;
        }

        // The path is tier/resourcePath/language/imageName. For example, HD, "UI/Title", "French"
        // and "logo" give "HD/UI/Title/French/logo".
        string TexturePath = string.Format("{0}/{1}/{2}/{3}", ResolutionFolderName, resourcePath, Localization.language, imageName);
        string currentLanguage = Localization.language;

        mTexture = GetComponent<UITexture>();
        
        Texture newTex = Resources.Load<Texture2D>(TexturePath);

        if (newTex == null)
        {
            //Fall back on English assets
            newTex = Resources.Load<Texture2D>(string.Format("{0}/{1}/{2}/{3}", ResolutionFolderName, resourcePath, "English", imageName));
            // Records the fallback so the English position offset is applied, not the requested
            // language's.
            currentLanguage = "English";

            if (newTex == null)
            {
                Debug.LogError("Could not load a localization for image: " + imageName);
                // With no texture at all, sizing and offsets are skipped. mTexture is already set,
                // so OnDestroy can still run.
                return;
            }
        }

        this.mTexture.mainTexture = newTex;

        if (this.makePixelPerfect)
        {
            // The absolute anchor offsets are saved before resizing and restored afterwards, so
            // the widget keeps its authored anchoring after the size changes.
            int oldLeft = mTexture.leftAnchor.absolute;
            int oldRight = mTexture.rightAnchor.absolute;
            int oldTop = mTexture.topAnchor.absolute;
            int oldBottom = mTexture.bottomAnchor.absolute;

            mTexture.MakePixelPerfect();

            // A 200x100 texture with an HD ratio of 0.5 ends up 100x50.
            mTexture.width = Mathf.RoundToInt(mTexture.width * pixelMultiplier);
            mTexture.height = Mathf.RoundToInt(mTexture.height * pixelMultiplier);

            mTexture.leftAnchor.absolute = oldLeft;
            mTexture.rightAnchor.absolute = oldRight;
            mTexture.topAnchor.absolute = oldTop;
            mTexture.bottomAnchor.absolute = oldBottom;

            mTexture.UpdateAnchors();
        }

        // Only the first matching entry is applied. Its offset is added to the current
        // localPosition.
        for (int i = 0; i < languageOptions.Length; i++)
        {
            if (languageOptions[i].language.Equals(currentLanguage))
            {
                mOptions = languageOptions[i];
                transform.localPosition += mOptions.localPositionOffset;
                break;
            }
        }
    }

    /// <summary>
    /// Releases the loaded texture asset and clears the reference from the widget.
    /// </summary>
    void OnDestroy()
    {
        Resources.UnloadAsset(mTexture.mainTexture);
        mTexture.mainTexture = null;
    }
}
