/*
 * Sends OnClick to this widget's object when Escape is pressed, unless the widget's final alpha is
 * zero.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class OnClickOnEscape : MonoBehaviour
{
	private UIWidget widget;

	private void Awake ()
	{
		this.widget = GetComponent<UIWidget>();
	}

	private void Update ()
	{
		if( this.widget.finalAlpha == 0 )
			return;

		if( Input.GetKeyDown(KeyCode.Escape) )
			this.widget.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
