/*
 * Applies a hit to a networked player. For the local player, the Character.Instance health base
 * value drops by the damage; then the animator gets a Hit trigger and a HitType chosen from the
 * angle and the inherited defense timing fields.
 */
namespace Game
{
    public class PlayerHitHandler : HitHandler
    {
        public override void DealDamage(float damage, float angle)
        {
            if (GetComponent<Steamworks.SteamNetworkPlayer>().isLocalPlayer)
            {
                Character.Instance.health.ChangeBaseValue(-damage);
            }
            else
            {
                UnityEngine.Debug.LogError("DealDamage - Neni naimplementovany damage clienta!");
            }
            // HitType stays 0 above 65 degrees. At or below 65 it is 2 while defenseEndTime is
            // null, otherwise 0 or 1 at random, since the integer Range excludes its upper bound.
            int type = 0;
            if (angle <= 65f)
            {
                if (defenseEndTime == null)
                {
                    if (defenseStartTime + 1f > UnityEngine.Time.time)
                    {
                        UnityEngine.Debug.LogError("Ma dostat bonus za dobre nacasovy kryt, ale neni to naimplementovane!");
                    }
                    type = 2;
                }
                else
                {
                    type = UnityEngine.Random.Range(0, 2);
                }
            }
            UnityEngine.Animator animator = GetComponent<UnityEngine.Animator>();
            animator.SetTrigger(AnimatorHashDatabase.Hit);
            animator.SetInteger(AnimatorHashDatabase.HitType, type);
        }
    }
}
