// Part of a plain stand-in of the NGUI plug-in: UICenterOnChild, centres a scroll view on a child.
using UnityEngine;

/// <summary>
/// Would centre its scroll view on the child nearest the middle after a drag. The stand-in does
/// not scroll by dragging (see <see cref="UIScrollView"/>), so nothing gets centred: the callbacks
/// are kept for the code that registers them and <see cref="centeredObject"/> stays null.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	/// <summary>Raised when centring on a child starts.</summary>
	public OnCenterCallback onCenter;
	/// <summary>Raised when the centring movement ends.</summary>
	public EventDelegate.Callback onFinished;

	/// <summary>The child centred last.</summary>
	public GameObject centeredObject { get; private set; }
}
