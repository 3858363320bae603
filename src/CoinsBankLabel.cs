/*
 * Shows a coin count on the attached UILabel, formatted with N0 in the current culture; the
 * parameterless overload reads GameData.coins.
 */
using UnityEngine;
using System.Globalization;

[RequireComponent(typeof(UILabel))]
public class CoinsBankLabel : MonoBehaviour
{
	private UILabel label;

    private void Awake()
    {
        label = GetComponent<UILabel>();
    }

    void Start()
    {
        UpdateValue();
    }

    public void UpdateValue()
    {
        label.text = GameData.coins.ToString("N0", CultureInfo.CurrentCultureInfo);
    }

    public void UpdateValue(int value)
    {
        label.text = value.ToString("N0", CultureInfo.CurrentCultureInfo);
    }
}
