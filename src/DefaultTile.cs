/*
 * Board tile that plays circle and square animator states and, on reset, gives its first child
 * sprite a half-transparent white tint.
 */
using UnityEngine;

public class DefaultTile : Tile
{
    [SerializeField]
    public Animator circle;

    [SerializeField]
    public Animator square;

    public override void Reset()
    {
        base.Reset();
        GetComponentInChildren<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.49019608f);
    }
     
    public void OnStop() { circle.Play("idle"); }
    public void OnGuideDot() { circle.Play("play"); }
    public void OnSquare() { square.Play("play"); }
    public void OnLoop() { circle.Play("tuto"); }   
}
