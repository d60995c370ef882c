/*
 * Switches collision between this shell object and its parent. On enable only the shell's capsule
 * collider is on and HP is full. When HP reaches 0 the shell's collider turns off and the parent's
 * turns on. If the shell collider is later re-enabled while broken, HP refills and the shell
 * counts as intact again.
 */
using UnityEngine;

public class TurtleShell : Enemie
{
    private CapsuleCollider2D capsuleCollider;
    private CapsuleCollider2D parentCapsuleCollider;
    private bool isBroken;
    private void OnEnable()
    {
        capsuleCollider = GetComponent<CapsuleCollider2D>();
        parentCapsuleCollider = transform.parent.GetComponent<CapsuleCollider2D>();
        capsuleCollider.enabled = true;
        parentCapsuleCollider.enabled = false;
        HP = maxHp;
        isBroken = false;
    }
    private void Update()
    {
        // The break triggers only when HP is exactly 0.
        if (!isBroken && capsuleCollider.enabled && HP == 0)
        {
            capsuleCollider.enabled = false;
            parentCapsuleCollider.enabled = true;
            isBroken = true;
        }else if (isBroken && capsuleCollider.enabled)
        {
            HP = maxHp;
            isBroken = false;
        }
        
    }
}
