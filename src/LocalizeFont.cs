/*
 * On Awake, replaces the required UILabel's font with the one fontSettings gives for the current
 * language, leaving English labels untouched. ignoreTitleScreen is passed negated as the second
 * argument.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LocalizeFont : MonoBehaviour
{
    [SerializeField]
    private FontLocalizationSettings fontSettings;
    [SerializeField]
    private bool ignoreTitleScreen;

    void Awake()
    {
        if (!Localization.language.Equals("English"))
        {
            UILabel label = GetComponent<UILabel>();
            label.trueTypeFont = fontSettings.GetFontForLanguage(Localization.language, !ignoreTitleScreen);
        }
    }
}
