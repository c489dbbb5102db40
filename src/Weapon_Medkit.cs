/*
 * Heals the owning Agent_Human. Each use spends one round from Clip and either restores up to
 * BaseDamage health, capped at BaseHealth, or adds 20 above the cap when health is already full.
 * Reloading plays no animation and moves one round from Ammo into Clip at once.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Класс модели Аптечки.
/// </summary>
public class Weapon_Medkit : Weapon
{
    /// <summary>
    /// Связь с метком игрока.
    /// </summary>
    private Agent_Human Player=null;

    protected override void Init()
    {
        // Keeps a Player that was already found; otherwise takes the first Agent_Human found on
        // this object or its parents. BaseDamage is reused as the heal amount.
        Player = this.Player ?? GetComponentInParent<Agent_Human>();
        BaseDamage = 100;
    }

    public override void CalculateWeaponParameters()
    {
    }

    protected override void ReloadAnimation()
    {
        LoadAmmoIntoClip(1, 1);
        ReloadEnd();
    }

    protected override void FireNow()
    {
        AnimateStatAmmo();
        EndFire();
    }

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
        Clip += count;
        Ammo -= AmmoDecrement;
    }

    protected override void ReloadIfEmpty()
    {
        if (Clip == 0 && !Reloading)
        {
            Reload();
        }
    }

    protected override void AnimateStatAmmo()
    {
        Debug.Log("Medkit used");
        Clip--;

        // Player is still unset if Init has not run yet, so Init is called here to give the heal
        // below a target.
        if (Player == null) Init();

        Camera.main.SendMessage("PlaySound", "Medkit_use");

        // With BaseHealth 100, Health 40 becomes min(140, 100) = 100; Health 100 becomes 120, and
        // a later use at 120 gives 140.
        if (Player.Health >= Player.BaseHealth)
        {
            Player.Health += 20;

            SingletonTemporary<MessageBox>.GetInstance().ShowMessage("Overheal", 2f);
        }
        else
        {
            Player.Health = Mathf.Clamp(Player.Health + BaseDamage, 0, Player.BaseHealth);
        }
    }
}
