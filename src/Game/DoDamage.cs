using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The striking part of a fighter (a fist, a weapon): while an attack is open the trigger
    /// collider of this object deals the damage to every HitHandler it touches, once each, coming
    /// from the direction the fighter faces. Its own fighter is never hit. An object without a
    /// collider gets a box.
    /// </summary>
    public class DoDamage : MonoBehaviour
    {
        Collider damageCollider;

        float damage;
        int attackType;
        bool isOpen;
        readonly List<HitHandler> alreadyHit = new List<HitHandler>();

        /// <summary>
        /// The kind of the attack that is open (the animation's attack type).
        /// </summary>
        public int AttackType
        {
            get { return attackType; }
        }

        void Awake()
        {
            damageCollider = GetComponent<Collider>();
            if (damageCollider == null)
            {
                damageCollider = gameObject.AddComponent<BoxCollider>();
            }
            damageCollider.isTrigger = true;
            damageCollider.enabled = false;
        }

        public void OpenDamageCollider(float _damage, int _attackType)
        {
            damage = _damage;
            attackType = _attackType;
            alreadyHit.Clear();
            isOpen = true;
            damageCollider.enabled = true;
        }

        public void CloseDamageCollider()
        {
            isOpen = false;
            damageCollider.enabled = false;
        }

        void OnTriggerEnter(Collider other)
        {
            if (!isOpen)
            {
                return;
            }
            HitHandler target = other.GetComponentInParent<HitHandler>();
            if (target == null || target.transform.root == transform.root || alreadyHit.Contains(target))
            {
                return;
            }
            alreadyHit.Add(target);
            target.Hit(damage, transform.root.forward);
        }
    }
}
