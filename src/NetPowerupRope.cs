/*
 * Hides Rope.InitRope to build a second rope between the same head and tail as Rope.Current, then
 * hides the main line and throws away both broken-rope lines. Its own Awake sets
 * NetPowerupRope.Current to the latest instance. The pause and unpause messages freeze and release
 * its nodes by toggling isKinematic.
 */
using UnityEngine;
using Vectrosity;

public class NetPowerupRope : Rope
{
    private static NetPowerupRope _current = null;
    public static NetPowerupRope Current { get { return _current; } }

    void Awake()
    {
        _current = this;
    }

    /// <summary>
    /// Because the method hides rather than overrides, only calls made through a NetPowerupRope
    /// reference run this version; Rope.Current must already be set, since head and tail are read
    /// from it.
    /// </summary>
    public new void InitRope()
    {
        head = Rope.Current.head;
        tail = Rope.Current.tail;
        base.InitRope();
        // Destroy takes the fields by reference; the nulls that follow leave the fields empty in
        // every case, so later code must not draw a broken line on this rope.
        VectorLine.Destroy(ref mBrokenLine1);
        VectorLine.Destroy(ref mBrokenLine2);
        mLine.active = false;
        mBrokenLine1 = null;
        mBrokenLine2 = null;
    }

    void OnEnable()
    {
        Messenger.AddListener("onGamePaused", OnPause);
        Messenger.AddListener("onGameUnpaused", OnUnpause);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("onGamePaused", OnPause);
        Messenger.RemoveListener("onGameUnpaused", OnUnpause);
    }

    void OnPause()
    {
        for (int i = 0; i < mRopeNodes.Length; ++i)
        {
            mRopeNodes[i].GetComponent<Rigidbody2D>().isKinematic = true;
        }
    }

    void OnUnpause()
    {
        for (int i = 0; i < mRopeNodes.Length; ++i)
        {
            mRopeNodes[i].GetComponent<Rigidbody2D>().isKinematic = false;
        }
    }
}
