/*
 * Caches Animator parameter and state hashes for the combat, movement and get-up logic. It also
 * provides a MonoBehaviour base that opens and closes a damage collider. StartDamage passes the
 * hit handler's damagePower and the given type to OpenDamageCollider, and EndDamage closes the
 * collider again.
 */
using UnityEngine;

/// <summary>
/// Each hash is computed once when the class loads, so callers pass ints to SetBool and compare
/// them against shortNameHash. The hashed string is what must match the Animator: FistIdle hashes
/// "Fist Idle" with a space, and Sleeping hashes "Sleep".
/// </summary>
public class AnimatorHashDatabase
{
    public static readonly int Horizontal = Animator.StringToHash("Horizontal");
    public static readonly int Vertical = Animator.StringToHash("Vertical");
    public static readonly int Jump = Animator.StringToHash("Jump");
    public static readonly int JumpLeg = Animator.StringToHash("JumpLeg");
    public static readonly int OnGround = Animator.StringToHash("OnGround");
    public static readonly int Crouch = Animator.StringToHash("Crouch");

    public static readonly int FightMode = Animator.StringToHash("FightMode");
    public static readonly int Standing = Animator.StringToHash("Standing");
    public static readonly int Defend = Animator.StringToHash("Defend");
    public static readonly int FistIdle = Animator.StringToHash("Fist Idle");
    public static readonly int Attack = Animator.StringToHash("Attack");
    public static readonly int Attacking = Animator.StringToHash("Attacking");
    public static readonly int AttackType = Animator.StringToHash("AttackType");
    public static readonly int Hit = Animator.StringToHash("Hit");
    public static readonly int HitType = Animator.StringToHash("HitType");

    public static readonly int Locomotion = Animator.StringToHash("Locomotion");

    public static readonly int GetUpFromBack = Animator.StringToHash("GetUpFromBack");
    public static readonly int GetUpFromBelly = Animator.StringToHash("GetUpFromBelly");

    public static readonly int Sleeping = Animator.StringToHash("Sleep");
}

public abstract class AnimatorListener : MonoBehaviour
{
    /// <summary>
    /// Both fields must be assigned in the Inspector. StartDamage reads hitHandler, and both damage
    /// methods call into doDamage.
    /// </summary>
    [SerializeField] Game.HitHandler hitHandler;
    [SerializeField] Game.DoDamage doDamage;

    /// <summary>
    /// Subclasses supply the sound handling for a direction value and the recovery step.
    /// </summary>
    protected abstract void AudioHandler(int dir);

    protected abstract void Recover();

    void StartDamage(int type)
    {
        doDamage.OpenDamageCollider(hitHandler.damagePower, type);
    }

    void EndDamage()
    {
        doDamage.CloseDamageCollider();
    }
}
