/*
 * Plays a splash sprite animation, then shows a fixed final logo frame, starts music and loads the
 * main scene. Start hooks ShowLogo to the animation's completion and enables the sprite after a
 * short wait. ShowLogo hides the sprite and starts LoadGame, which waits again before the level
 * loads.
 */
using System.Collections;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    [SerializeField]
    private UISprite logoSprite;
    [SerializeField]
    private UISpriteAnimation spriteAnimation;

    IEnumerator LoadGame()
    {
        yield return StartCoroutine(Extensions.WaitForRealSeconds(0.25f));
        AudioClipManager.Instance.PlayMusic("Nasty Goats alt version v1", 0.3f);
        AudioClipManager.Instance.SaveWhenStoppingAllMusic("Nasty Goats alt version v1");
        logoSprite.spriteName = spriteAnimation.namePrefix + "055";
        logoSprite.enabled = true;
        yield return StartCoroutine(Extensions.WaitForRealSeconds(0.25f));
        Application.LoadLevelAsync("main");
    }

    void ShowLogo() 
    {
        spriteAnimation.enabled = false;
        logoSprite.enabled = false;
        StartCoroutine(LoadGame());
    }

    IEnumerator Start()
    {
        spriteAnimation.onComplete = ShowLogo;
        yield return StartCoroutine(Extensions.WaitForRealSeconds(0.05f));
        logoSprite.enabled = true;
        spriteAnimation.enabled = true;
    }

    void Awake()
    {
        // Caps rendering at 60 frames per second.
        Application.targetFrameRate = 60;
    }
}
