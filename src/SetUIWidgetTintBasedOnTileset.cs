/*
 * On Awake, tints this widget with the current tileset's text color.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class SetUIWidgetTintBasedOnTileset : MonoBehaviour
{
	private UIWidget widget;

	private void Awake ()
	{
		this.widget = GetComponent<UIWidget>();
		this.widget.color = GameManager.Instance.fieldSettings.tileSet.textColor;
	}
}
