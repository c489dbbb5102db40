/*
 * Base class for enemy hit zones. Awake finds the AI_Agent_Enemy above the parent, the collider
 * and the starting scale. Each enable restores that scale, looks up the player on the main camera
 * and waits for the agent's AI id. Subclasses handle hits and explosions and call GetShootOff to
 * decide whether a part is torn off.
 */
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract class Zombie_Damager : MonoBehaviour
{
    /// <summary>
    /// This is the tiny scale used to hide torn-off parts.
    /// </summary>
    protected Vector3 Epsilon = new Vector3(0.00001f, 0.00001f, 0.00001f);
    protected  AI_Agent_Enemy Agent;
    protected  Agent_Human Player;
    protected int AIUnitId;
    protected Collider Coll;
    protected Vector3 ScaleCache;

    void Awake()
    {
        // The search starts at the parent, so components on this object are skipped.
        Agent = this.transform.parent.GetComponentInParent<AI_Agent_Enemy>();
        Coll = GetComponent<Collider>();
        ScaleCache = transform.localScale;
    }

    void OnEnable()
    {
        if (Camera.main != null)
        {
            Player = Camera.main.GetComponent<Agent_Human>();
        }
        // This undoes an earlier shrink to Epsilon when the object is enabled again.
        transform.localScale = ScaleCache;
        StartCoroutine(GetAIid());
    }

    IEnumerator GetAIid()
    {
        // Polls once per frame until the agent has a non-negative id.
        while (Agent.NewAIid < 0)
        {
            yield return null;
        }
        AIUnitId = Agent.NewAIid;
    }

    protected bool GetShootOff(int damage, int ShootOffChanse)
    {
        // Overkill always succeeds: with Health 10, the check is damage − 30 > 10, so any damage
        // above 40 returns true.
        if (damage - Agent.Health * 3 > Agent.Health)
        {
            return true;
        }

        // Without a player the base chance is used unchanged. With one, the weapon class scales
        // the chance. Halving truncates, so 30 becomes 15. A sniper rifle always succeeds.
        if (Player != null)
        {
            switch (Player.CurrentWeapon.WeaponClass)
            {
                case Weapon.WeaponClassType.AssaultRifle:
                    ShootOffChanse *= 1;
                    break;
                case Weapon.WeaponClassType.Shotgun:
                    ShootOffChanse *= 2;
                    break;
                case Weapon.WeaponClassType.Mashinegun:
                    ShootOffChanse *= 3;
                    break;
                case Weapon.WeaponClassType.SMG:
                    ShootOffChanse = (int)(ShootOffChanse * 0.5f);
                    break;
                case Weapon.WeaponClassType.Pistol:
                    ShootOffChanse = (int)(ShootOffChanse * 0.5f);
                    break;
                case Weapon.WeaponClassType.SniperRifle:
                    return true;
            }
        }

        return Utils.RandomRange(0, 100) < ShootOffChanse;
    }
    public abstract void Hit(int damage);
    public abstract void Explosion(Vector3 position);

}
